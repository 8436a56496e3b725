/*
 * Scrolls the level's foreground tiles as a looping parallax layer that is hidden while the player
 * is in frenzy. LoadResources must run before Update has anything to draw. It clears the old
 * layer, finds each BackgroundsN.xml sheet in the level folder that has a matching png, gives each
 * sheet its own SpriteList child, and passes every tile named foreground_tile_ to the layer.
 * Restart and Deinit pass straight through to the layer.
 */
using System;
using System.IO;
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
	public class ParallaxForeground : Node
	{
		public static ParallaxForeground Instance;
		
		public ParallaxForeground ()
		{
			m_layer = new LoopingParallaxLayer(0, 8, Game.Instance.ActualScreenSize);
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
			Visible = !Player.Instance.InFrenzy;
			if (Visible)
			{
				// Scroll speed is 150 units per second: at dt = 1/60 the layer moves 2.5.
				float dx = dt * 150;
				m_layer.Update(dx);
			}
		}

		public void LoadResources(int levelNo)
		{	
			Deinit();
			
			var xmlToTexture = new Dictionary<string, string>();
        
	        // Find the files matching our criteria
	        DirectoryInfo dir = new DirectoryInfo("/Application/Content/Levels/Level" + levelNo);
	        foreach (var file in dir.GetFiles("*.xml"))
	        {
	            // Filter out doubling up .png and .xml files
                if (XML_FILE_REGEX.IsMatch(file.FullName))
                {
                    // Check the file has a matching png
                    var pngFile = new FileInfo(file.Directory + "/" + Path.GetFileNameWithoutExtension(file.Name) + ".png");
                    // An xml sheet without a png of the same base name is skipped.
                    if (pngFile.Exists)
                    {
                        xmlToTexture[file.FullName] = pngFile.FullName;
                    }
                }
            }
			
			List<string> keys = new List<string>(xmlToTexture.Keys);
			// Sorting the paths as strings fixes the order in which sheets become children and
			// their tiles are added.
			keys.Sort();
			
			var allTiles = new Dictionary<int, Dictionary<int, Dictionary<SpriteList, List<TextureCoords>>>>();
			allTiles[0] = new Dictionary<int, Dictionary<SpriteList, List<TextureCoords>>>();
			allTiles[0][0] = new Dictionary<SpriteList, List<TextureCoords>>();
			
			foreach (var key in keys)
			{
				SpriteList spriteList = new SpriteList(GameScreen.Instance.GetBackgroundTexture(xmlToTexture[key]));
				AddChild(spriteList);
							
				foreach (var entry in GameScreen.Instance.GetBackgroundTextureCoords(key).GetAll())
				{
					if (TILE_NAME_REGEX.IsMatch(entry.Key))
					{
						TextureCoords coords = entry.Value;
						// Scales each tile so its untrimmed height fills the screen: a 480-high
						// tile on a 544-high screen is scaled by 544 / 480 ≈ 1.13.
						coords.Scale *= Game.Instance.ActualScreenSize.Y / coords.UntrimmedSize.Y;
						// All sheets share area 0, and each sprite list keeps its own tile list.
						if (!allTiles[0][0].ContainsKey(spriteList))
						{
							allTiles[0][0][spriteList] = new List<TextureCoords>();
						}
						allTiles[0][0][spriteList].Add(coords);
					}
				}
			}
			
			m_layer.Init(allTiles[0]);
        }
        
        private static Regex XML_FILE_REGEX = new Regex("Backgrounds([0-9]+).xml");
		public static Regex TILE_NAME_REGEX = new Regex("foreground_tile_([0-9a-z]+)");
		public static int TILE_NAME_GROUP = 1;
		
		private ParallaxLayer m_layer;
	}
}
