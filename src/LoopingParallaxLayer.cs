/*
 * Scrolls an endlessly repeating background layer. Init builds, for each area, enough copies of
 * that area's tiles to span the screen plus one tile. Restart and Transition choose which area's
 * list is live and lay it out from x = 0. Update shifts the live tiles left by distance times
 * speed and wraps any tile that passes the left edge to the right end of the row.
 */
using Sce.PlayStation.Core;
using Sce.PlayStation.HighLevel.GameEngine2D;
using System.Collections.Generic;
using System;

namespace SamuraiBeatdown
{
    public class LoopingParallaxLayer : ParallaxLayer
    {
        private int m_layerNumber;
        private Vector2 m_screenSize;
        private int m_speed;
        private List<ParallaxTile> m_tiles = new List<ParallaxTile>();
        /// <summary>
        /// Area number to that area's tiles; after Restart or Transition, m_tiles refers to one of
        /// these lists itself.
        /// </summary>
        private Dictionary<int, List<ParallaxTile>> m_areaTiles = new Dictionary<int, List<ParallaxTile>>();

        public LoopingParallaxLayer(int layerNumber, int speed, Vector2 screenSize)
        {
            m_speed = speed;
            m_screenSize = screenSize;
            m_layerNumber = layerNumber;
            Ended = false;
        }

        public override void Init(Dictionary<int, Dictionary<SpriteList, List<TextureCoords>>> areaTiles)
        {
            Deinit();
            foreach (KeyValuePair<int, Dictionary<SpriteList, List<TextureCoords>>> kvp in areaTiles)
            {
                List<ParallaxTile> tiles = new List<ParallaxTile>();
                int areaNumber = kvp.Key;
                Dictionary<SpriteList, List<TextureCoords>> areaTilesForLayer = kvp.Value;
                float maxWidth = 0;
                float totWidth = 0;
                foreach (List<TextureCoords> textureCoordsInLayer in areaTilesForLayer.Values)
                {
                    foreach (TextureCoords textureCoords in textureCoordsInLayer)
                    {
                        float width = (textureCoords.UntrimmedSize * textureCoords.Scale).X;
                        maxWidth = Math.Max(maxWidth, width);
                        totWidth += width;
                    }
                }

                // An area whose tiles have no width gets an empty list, which also keeps the pass
                // loop below from never ending.
                if (totWidth > 0)
                {
                    // The set is repeated until its total width exceeds the screen width plus the
                    // widest tile, so the row still covers the screen while one tile wraps. With a
                    // 960 screen and tiles 400 and 300 wide, the limit is 1360; one pass gives 700
                    // and two give 1400, so two passes create four tiles.
                    float maxScreenWidth = Game.Instance.ActualScreenSize.X + maxWidth;
                    int numPasses = 1;
                    while (totWidth * numPasses <= maxScreenWidth) numPasses++;
                    for (int pass = 0; pass < numPasses; pass++)
                    {
                        foreach (KeyValuePair<SpriteList, List<TextureCoords>> kv in areaTilesForLayer)
                        {
                            SpriteList spriteList = kv.Key;
                            List<TextureCoords> textureCoordsInLayer = kv.Value;
                            foreach (TextureCoords textureCoords in textureCoordsInLayer)
                            {
                                ParallaxTile tile = new ParallaxTile(spriteList.TextureInfo, textureCoords);
                                spriteList.AddChild(tile, m_layerNumber);
                                tiles.Add(tile);
                            }
                        }
                    }
                    m_areaTiles[areaNumber] = tiles;
                }
                else
                {
                    m_areaTiles[areaNumber] = new List<ParallaxTile>();
                }
            }
            Restart();
        }

        public override void Restart()
        {
            // The previously live tiles are parked far from the view before area 0 becomes live;
            // area 0 must exist in m_areaTiles or the lookup throws.
            foreach (ParallaxTile tile in m_tiles)
            {
                tile.Position = new Vector2(-6000f, -6000f);
            }
            m_tiles = m_areaTiles[0];
            InitialisePositions();
        }

        public override void Deinit()
        {
            // Since m_tiles can be the same list as an entry of m_areaTiles, clearing it empties
            // that area's list too; the tiles stay attached to their sprite lists.
            m_tiles.Clear();
            m_areaTiles.Clear();
        }

        private void InitialisePositions()
        {
            float curX = 0;
            foreach (ParallaxTile tile in m_tiles)
            {
                // SetPosition returns the tile's right edge, so each tile starts where the
                // previous one ends.
                curX = tile.SetPosition(curX);
            }
        }

        public override void Update(float distance)
        {
            float differenceX = distance * m_speed;
            for (int i = 0; i < m_tiles.Count; i++)
            {
                m_tiles[i].Position -= Vector2.UnitX * differenceX;
            }
            for (int i = 0; i < m_tiles.Count; i++)
            {
                // Wrapping relies on list order being left to right: the first tile goes behind
                // the last, and every other tile behind its predecessor, which this loop has
                // already handled.
                if (m_tiles[i].MaxX() < 0)
                {
                    // If it has gone off the left side of the screen, move it to the right
                    ParallaxTile prevTile = m_tiles[(i == 0) ? (m_tiles.Count - 1) : (i - 1)];
                    m_tiles[i].SetPosition(prevTile.MaxX());
                }
            }
        }

        public override void Transition(int area)
        {
            // Move current tiles off the screen
            foreach (ParallaxTile tile in m_tiles)
            {
                tile.Position = new Vector2(-6000f, -6000f);
            }

            // The area must have an entry from Init; its tiles start at x = 0 wherever the old
            // ones were.
            m_tiles = m_areaTiles[area];
            InitialisePositions();
        }

        public override void End()
        {
            // Does nothing for background because it's a background, will just loop on and on
        }
    }
}
