/*
 * Counterpart of the foreground that is shown only during frenzy. It scrolls frenzylines_tile_
 * tiles from the general texture at the same 150 units per second. LoadResources clears the layer,
 * puts every matching tile into one SpriteList under area 0, and leaves the node hidden until
 * Update sees frenzy.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Input;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.HighLevel.GameEngine2D;
using SamuraiBeatdown;
using Sce.PlayStation.HighLevel.GameEngine2D.Base;

namespace SamuraiBeatdown
{
	public class ParallaxFrenzyBackground : Node
	{
		public static ParallaxFrenzyBackground Instance;
		
		public ParallaxFrenzyBackground ()
		{
			m_layer = new LoopingParallaxLayer(0, 20, Game.Instance.ActualScreenSize);
		}
		
		public void Restart()
		{
			m_layer.Restart();
		}
		
		public void Deinit()
		{
			m_layer.Deinit();
			RemoveAllChildren(true);
		}
		
		public override void Update (float dt)
		{
			Visible = Player.Instance.InFrenzy;
			if (Visible)
			{
				float dx = dt * 150;
				m_layer.Update(dx);
			}
		}

		public void LoadResources(int levelNo)
		{	
			Deinit();
			
			var areaTiles = new Dictionary<int, Dictionary<SpriteList, List<TextureCoords>>>();
			
			areaTiles[0] = new Dictionary<SpriteList, List<TextureCoords>>();
			var list = new SpriteList(GameScreen.Instance.GeneralTexture);
			areaTiles[0][list] = new List<TextureCoords>();
			AddChild(list);
				
			foreach (var entry in GameScreen.Instance.GeneralTextureCoords.GetAll())
			{
				if (TILE_NAME_REGEX.IsMatch(entry.Key))
				{
					TextureCoords coords = entry.Value;
					// Uses the same height fit as the foreground: the tile's scale is multiplied
					// by screen height over untrimmed height.
					coords.Scale *= Game.Instance.ActualScreenSize.Y / coords.UntrimmedSize.Y;
					areaTiles[0][list].Add(coords);
				}
			}
			
			m_layer.Init(areaTiles);
			
			// Hidden right after loading so nothing shows before the first Update checks the
			// frenzy state.
			Visible = false;
        }
        
		public static Regex TILE_NAME_REGEX = new Regex("frenzylines_tile_([0-9a-z]+)");
		public static int TILE_NAME_GROUP = 1;
		
		private ParallaxLayer m_layer;
	}
}
