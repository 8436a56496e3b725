/*
 * Keeps, for each enemy type name, 15 Enemy sprites and 15 matching shadow sprites that share one
 * texture and draw through two SpriteLists. AddEnemy loads new types or stops and reuses loaded
 * ones, and UnloadAllBut disposes the types not needed next. GetFirstUnused hands an inactive
 * enemy to EnemyAttack. Update advances every enemy and copies its rotation, flip, frame and
 * position onto the shadow at the same index.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Imaging;
using Sce.PlayStation.Core.Input;
using Sce.PlayStation.HighLevel.GameEngine2D;
using Sce.PlayStation.HighLevel.GameEngine2D.Base;

namespace SamuraiBeatdown
{
	public class EnemyPool : Node
	{
		/// <summary>
		/// This is the pool size per type; past this many enemies on screen, GetFirstUnused reuses
		/// index 0.
		/// </summary>
		private const int MAXOFEACHSPRITE = 15;
		
		public static EnemyPool Instance;
		
		private List<String> m_enemyNames = new List<String>();
		private Dictionary<String, SpriteList> m_enemyLists = new Dictionary<String, SpriteList>();
		private Dictionary<String, SpriteList> m_shadowLists = new Dictionary<String, SpriteList>();
		
		private Dictionary<String, List<Enemy>> m_allEnemies = new Dictionary<String, List<Enemy>>();
		/// <summary>
		/// Shadow i belongs to enemy i of the same name, and Update relies on the two lists staying
		/// index-aligned.
		/// </summary>
		private Dictionary<String, List<StaticSprite>> m_enemyShadows = new Dictionary<String, List<StaticSprite>>();
		
		private Vector4 TRANSPARENT = new Vector4(0.0f, 0.0f, 0.0f, 0.0f);
		private Vector4 WHITE = new Vector4(1.0f, 1.0f, 1.0f, 1.0f);
		private Vector4 RED = new Vector4(1.0f, 0.0f, 0.0f, 1.0f);
		
		private Dictionary<String, TextureInfo> m_textures = new Dictionary<String, TextureInfo>();
		
		public EnemyPool()
		{
		}
		
		public void UnloadAllBut(Dictionary<String, Dictionary<String, object>> enemies)
		{
			List<String> toRemove = new List<String>();
			foreach (String name in m_enemyNames)
			{
				if (!enemies.ContainsKey(name))
				{
					toRemove.Add(name);
					m_allEnemies.Remove(name);
					m_enemyShadows.Remove(name);
					
					RemoveChild(m_enemyLists[name], true);
					RemoveChild(m_shadowLists[name], true);
					m_enemyLists.Remove(name);
					m_shadowLists.Remove(name);
					
					m_textures[name].Texture.Dispose();
					m_textures[name].Dispose();
					m_textures.Remove(name);
				}
			}
			
			// Names are removed after the loop because removing from m_enemyNames while
			// enumerating it would throw.
			foreach (String name in toRemove)
			{
				m_enemyNames.Remove(name);
			}
			
			System.GC.Collect();
		}
		
		public void AddEnemy(Dictionary<String, Dictionary<String, object>> enemies)
		{
			foreach (KeyValuePair<String, Dictionary<String, object>> pair in enemies)
			{
				String name = pair.Key;
				
				// Each entry must carry pngFile, xmlFile and info; a value of the wrong type
				// becomes null through as.
				String pngFile = pair.Value["pngFile"] as string;
				String xmlFile = pair.Value["xmlFile"] as string;
				
				EnemyInfo info = pair.Value["info"] as EnemyInfo;
				
				if (!m_enemyNames.Contains(name))
				{
					m_enemyNames.Add(name);
					m_allEnemies[name] = new List<Enemy>();
					m_enemyShadows[name] = new List<StaticSprite>();
					
					TextureInfo ti = new TextureInfo(new Texture2D(pngFile, false));
					m_textures[name] = ti;
					SpriteList sl = new SpriteList(ti);
					SpriteList shadow = new SpriteList(ti);
					// The shadow list reuses the enemy texture, tinted black at 8 percent opacity.
					shadow.Color = new Vector4(0.0f, 0.0f, 0.0f, 0.08f);
					
					m_enemyLists[name] = sl;
					m_shadowLists[name] = shadow;
					
					AnimationDictionary animDict = new AnimationDictionary(PackedTextureReader.Read(xmlFile), name);

					for (int i = 0; i < MAXOFEACHSPRITE; i++)
					{
						StaticSprite shadowSprite = new StaticSprite(shadow.TextureInfo);
						shadowSprite.Name = name;
						shadowSprite.FlipV = true;
						m_enemyShadows[name].Add(shadowSprite);
						
						Enemy enemy = new Enemy(sl.TextureInfo, animDict);
						enemy.Name = name;
						enemy.SpriteCentre = info.SpriteCentre;
						enemy.ParticleColours = info.ParticleColours;
						enemy.IsRotatingProjectile = info.IsRotatingProjectile;
						enemy.IsProjectile = info.IsProjectile;
						enemy.FrameTime = 1.0f / info.FramesPerSec;
						
						m_allEnemies[name].Add(enemy);
						enemy.SpriteList = sl;
						
						enemy.ShadowSprite = shadowSprite;
						enemy.ShadowSpriteList = shadow;
					}
					
					// The shadow list is added first so that, at equal order, shadows draw beneath
					// the enemies.
					AddChild(shadow);
					AddChild(sl);
				}
				else
				{
					// A type that is already loaded keeps its texture and sprites; its enemies are
					// only stopped for the new level.
					foreach (Enemy enemy in m_allEnemies[name])
					{
						enemy.Stop();
					}
				}
			}
		}
		
		public Enemy GetRandomUnused()
		{
			// Returns element 0 of whichever list the dictionary enumerates first, or null when no
			// type is loaded.
			foreach (String name in m_allEnemies.Keys)
			{
				return m_allEnemies[name][0];
			}
			
			return null;
		}
		
		public Enemy GetFirstUnused(String name)
		{
			// An unknown name falls back to the first enemy of the first loaded type, or to null
			// if no type is loaded.
			if (!m_allEnemies.ContainsKey(name))
			{
				Console.Write("No enemy with the name " + name + " found\n");
				foreach (String n in m_allEnemies.Keys)
				{
					return m_allEnemies[n][0];
				}
				
				return null;
			}
			
			foreach (Enemy enemy in m_allEnemies[name])
			{
				if (!enemy.Active)
				{
					return enemy;
				}
			}
			
			Console.Write("No inactives sprites with name " + name + " found " +
			              " - there may be more than " + MAXOFEACHSPRITE + " sprites with than name on screen at the same time\n");
			
			return m_allEnemies[name][0];
		}
		
		public override void Update (float dt)
		{
			foreach (String name in m_allEnemies.Keys)
			{
				for (int i = 0; i < m_allEnemies[name].Count; i++)
				{
					Enemy sprite = m_allEnemies[name][i];
					sprite.Update(dt);
					StaticSprite shadow = m_enemyShadows[name][i];
					shadow.Rotation = sprite.Rotation;
					shadow.FlipU = sprite.FlipU;
					shadow.SetCurrentFrame(sprite.GetCurrentFrame());
					
					// The shadow is capped at the floor and shifted down by the sprite's height.
					// With Y 120, FLOOR_HEIGHT 50 and quad height 64, it sits at -14 and is drawn
					// flipped.
					shadow.Position = new Vector2(sprite.Position.X, System.Math.Min(sprite.Position.Y, Level.FLOOR_HEIGHT) - sprite.Quad.S.Y);
				}
			}
			
			base.Update (dt);
		}
		
		public void Deinit()
		{
			// Disposes every loaded texture, then empties all maps and children, so the next
			// AddEnemy reloads each type from file.
			foreach (TextureInfo ti in m_textures.Values)
			{
				ti.Texture.Dispose();
				ti.Dispose();
			}
			
			m_textures.Clear();
			m_enemyNames.Clear();
			m_allEnemies.Clear();
			m_enemyShadows.Clear();
			m_enemyLists.Clear();
			m_shadowLists.Clear();
			RemoveAllChildren(true);
		}
		
		
	}
}
