/*
 * Owns a level's four background layers and drives them together. LoadResources reads the numbered
 * Backgrounds XML files that have a matching PNG and adds one sprite list per sheet. It sorts
 * every tile whose name fits the area and layer pattern into layer, area and sheet buckets, then
 * gives each layer its buckets. Update, Restart and End are passed on to every layer.
 */
using System.Text.RegularExpressions;
using System.Collections.Generic;
using Sce.PlayStation.HighLevel.GameEngine2D;
using Sce.PlayStation.HighLevel.GameEngine2D.Base;
using Sce.PlayStation.Core;
using System.IO;

namespace SamuraiBeatdown
{
    public class ParallaxBackground : Node
    {
        public static ParallaxBackground Instance = null;
        private static Regex XML_FILE_REGEX = new Regex("Backgrounds([0-9]+).xml");
        /// <summary>
        /// Regex.Split keeps captured groups in its result, so area_1_layer_3_tile_rock splits into
        /// the text before the match followed by 1, 3, tile and rock; the group constants below are
        /// those indices, which hold while a name contains a single match.
        /// </summary>
        public static Regex TILE_NAME_REGEX = new Regex("area_([0-9]+)_layer_([0-9]+)_(tile|transition)_([0-9a-z]+)");
        public static int TILE_AREA_GROUP = 1;
        public static int TILE_LAYER_GROUP = 2;
        public static int TILE_TRANSITION_GROUP = 3;
        public static int TILE_NAME_GROUP = 4;
        
        /// <summary>
        /// Static, so all instances share one set of layers.
        /// </summary>
        private static ParallaxLayer[] m_layers;
        private static int NUM_LAYERS = 4;

        public bool Ended
        {
            get
            {
                // True as soon as any one layer reports that it has ended.
                foreach (ParallaxLayer pl in m_layers)
                {
                    if (pl.Ended)
                        return true;
                }
                return false;
            }
        }

        public ParallaxBackground() : base()
        {
            m_layers = new ParallaxLayer[NUM_LAYERS];
        }

        public void Deinit()
        {
            foreach (ParallaxLayer parallax in m_layers)
            {
                if (parallax != null)
                    parallax.Deinit();
            }
            RemoveAllChildren(true);
        }

        public void Restart()
        {
            foreach (ParallaxLayer parallax in m_layers)
            {
                parallax.Restart();
            }
        }

        public void End()
        {
            foreach (ParallaxLayer parallax in m_layers)
            {
                parallax.End();
            }
        }

        public override void Update(float dt)
        {
            // The frame time is not used: each call moves layers by 2.5 times their speed, so with
            // speeds 1, 2, 4 and 4 they shift 2.5, 5, 10 and 10 units.
            float gameVelocity = 2.5f;
            foreach (ParallaxLayer parallax in m_layers)
            {
                parallax.Update(gameVelocity);
            }
        }

        public void LoadResources(int levelNo)
        {
            // Deinit also removes every child sprite list, so reloading starts from an empty node.
            Deinit();
            m_layers[0] = new LoopingParallaxLayer(0, 1, Game.Instance.ActualScreenSize);
            m_layers[1] = new LoopingParallaxLayer(1, 2, Game.Instance.ActualScreenSize);
            m_layers[2] = new LoopingParallaxLayer(2, 4, Game.Instance.ActualScreenSize);
            // Layer 3 keeps two copies of each tile on level 3 and three on other levels.
            OrderedParallaxLayer orderedParallaxLayer = new OrderedParallaxLayer(3, 4, Game.Instance.ActualScreenSize, (levelNo == 3) ? 2 : 3);
            m_layers[3] = orderedParallaxLayer;

            string[] ordering = BackgroundOrderingReader.Read(levelNo);
            orderedParallaxLayer.SetOrdering(ordering);
            // The ordered layer receives the whole array, itself included, so its transition tiles
            // reach every layer.
            orderedParallaxLayer.SetLayers(m_layers);

            Dictionary<string, string> filenames = new Dictionary<string, string>();

            DirectoryInfo dinfo = new DirectoryInfo("/Application/Content/Levels/Level" + levelNo);
            foreach (FileInfo fileInfo in dinfo.GetFiles("*.xml"))
            {
                if (XML_FILE_REGEX.IsMatch(fileInfo.FullName))
                {
                    FileInfo pngInfo = new FileInfo(fileInfo.Directory + "/" + Path.GetFileNameWithoutExtension(fileInfo.Name) + ".png");
                    if (pngInfo.Exists)
                        filenames[fileInfo.FullName] = pngInfo.FullName;
                }
            }

            List<string> xmlFiles = new List<string>(filenames.Keys);
            // Sheets are processed in string order, so Backgrounds10.xml comes before
            // Backgrounds2.xml.
            xmlFiles.Sort();
            
            Dictionary<int, Dictionary<int, Dictionary<SpriteList, List<TextureCoords>>>> allTiles = new Dictionary<int, Dictionary<int, Dictionary<SpriteList, List<TextureCoords>>>>();

            foreach (string filename in xmlFiles)
            {
                SpriteList spr = new SpriteList(GameScreen.Instance.GetBackgroundTexture(filenames[filename]));
                AddChild(spr);
                
                TextureCoordsDictionary texCoordList = GameScreen.Instance.GetBackgroundTextureCoords(filename);

                foreach (KeyValuePair<string, TextureCoords> kvp in texCoordList.GetAll())
                {
                    if (TILE_NAME_REGEX.IsMatch(kvp.Key))
                    {
                        TextureCoords tc = kvp.Value;
                        // Scales so the untrimmed height matches the screen height: a tile 512
                        // high on a 544-high screen has its scale multiplied by 1.0625.
                        tc.Scale *= Game.Instance.ActualScreenSize.Y / tc.UntrimmedSize.Y;

                        string[] groups = TILE_NAME_REGEX.Split(kvp.Key);
                        int layerNumber = System.Convert.ToInt32(groups[TILE_LAYER_GROUP]);

                        if (!allTiles.ContainsKey(layerNumber))
                        {
                            allTiles[layerNumber] = new Dictionary<int, Dictionary<SpriteList, List<TextureCoords>>>();
                        }

                        int areaNo = System.Convert.ToInt32(groups[TILE_AREA_GROUP]);

                        if (!allTiles[layerNumber].ContainsKey(areaNo))
                        {
                            allTiles[layerNumber][areaNo] = new Dictionary<SpriteList, List<TextureCoords>>();
                        }

                        if (!allTiles[layerNumber][areaNo].ContainsKey(spr))
                        {
                            allTiles[layerNumber][areaNo][spr] = new List<TextureCoords>();
                        }

                        allTiles[layerNumber][areaNo][spr].Add(tc);
                    }
                }
            }

            // Every layer from 0 to 3 needs at least one matching tile, or allTiles[i] throws.
            for (int i = 0; i < NUM_LAYERS; i++)
            {
                m_layers[i].Init(allTiles[i]);
            }
        }
    }
}
