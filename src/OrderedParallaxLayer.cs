/*
 * Scrolls a layer whose tiles follow a fixed sequence. Init fills a pool of inactive copies of
 * each tile plus one end tile. UpdateQueue then places the next named tile after the last active
 * one. Update moves active tiles left and recycles those past the left edge, then refills the
 * queue. It also fires area transitions on the layers from SetLayers and reports the end once the
 * end tile is on screen. SetOrdering must come before Init, which lays out the first tiles from
 * the ordering.
 */
using System.Collections.Generic;
using Sce.PlayStation.Core;
using System;
using Sce.PlayStation.HighLevel.GameEngine2D;

namespace SamuraiBeatdown
{
    public class OrderedParallaxLayer : ParallaxLayer
    {
        private int m_layerNumber;
        private int m_speed;
        private Vector2 m_screenSize;
        /// <summary>
        /// Copies made of each distinct tile; tiles named blank get 10 instead.
        /// </summary>
        private int m_numEachTile;
        /// <summary>
        /// Index into m_ordering of the next tile to place; it advances only after a copy was found
        /// and placed.
        /// </summary>
        private int m_nextInQueue;
        private string[] m_ordering;
        private ParallaxTile m_endTile;
        private List<ParallaxTile> m_activeTiles = new List<ParallaxTile>();
        private List<ParallaxTile> m_inactiveTiles = new List<ParallaxTile>();
        private ParallaxLayer[] m_allLayers;
        private bool m_ending = false;
        /// <summary>
        /// Set once a transition tile has fired, so it does not fire again every frame; cleared
        /// when a transition tile scrolls away.
        /// </summary>
        private bool m_doneTransition = false;
        /// <summary>
        /// True during Init and Restart: it silences the out-of-space warnings and stops the Deinit
        /// called from Init from dropping the layers given to SetLayers.
        /// </summary>
        private bool m_initialising = false;

        public OrderedParallaxLayer(int layerNumber, int speed, Vector2 screenSize, int numEachTile)
        {
            m_layerNumber = layerNumber;
            m_speed = speed;
            m_screenSize = screenSize;
            m_numEachTile = numEachTile;
            m_allLayers = new ParallaxLayer[0];
        }

        public void SetLayers(ParallaxLayer[] layers)
        {
            m_allLayers = layers;
        }

        public override void Update(float distance)
        {
            float differenceX = distance * m_speed;
            List<ParallaxTile> toDelete = new List<ParallaxTile>();
            foreach (ParallaxTile pTile in m_activeTiles)
            {
                pTile.Position -= Vector2.UnitX * differenceX;
                // Once the end tile's right edge is within 20 units past the screen width, the
                // layer reports its end and returns at once, leaving the other tiles unmoved and
                // nothing recycled this frame.
                if (pTile == m_endTile)
                {
                    if (pTile.MaxX() <= Game.Instance.ActualScreenSize.X + 20f)
                    {
                        Ended = true;
                        GameScreen.Instance.BackgroundsFinishedEnding();
                        return;
                    }
                }

                if (!m_doneTransition && pTile.IsTransition)
                {
                    // Fires when the tile's left edge reaches 0 or its right edge comes inside the
                    // screen, whichever is first; the array from ParallaxBackground includes this
                    // layer, whose Transition ignores the call.
                    if (pTile.MinX() <= 0 || pTile.MaxX() < Game.Instance.ActualScreenSize.X)
                    {
                        // Call transition on all other backgrounds, they will work out what tiles to choose.
                        m_doneTransition = true;
                        int area = pTile.TransitionToArea;
                        foreach (ParallaxLayer layer in m_allLayers)
                        {
                            layer.Transition(area);
                        }
                    }
                }

                // Tiles are only collected here because the active list cannot change while being
                // enumerated; a right edge below -10 means the tile is fully past the left side.
                if (pTile.MaxX() < -10)
                {
                    toDelete.Add(pTile);
                    if (pTile.IsTransition)
                    {
                        m_doneTransition = false;
                    }
                }
            }

            bool changed = false;
            foreach (ParallaxTile pTile in toDelete)
            {
                changed = true;
                m_inactiveTiles.Add(pTile);
                m_activeTiles.Remove(pTile);
            }
            if (changed)
            {
                // Freed copies return to the pool first, so the queue can reuse them when the
                // ordering repeats a tile.
                UpdateQueue();
            }
        }

        public void SetOrdering(string[] ordering)
        {
            m_ordering = ordering;
        }

        public override void Init(Dictionary<int, Dictionary<SpriteList, List<TextureCoords>>> allTiles)
        {
            m_initialising = true;
            Deinit();

            foreach (KeyValuePair<int, Dictionary<SpriteList, List<TextureCoords>>> kvp in allTiles)
            {
                Dictionary<SpriteList, List<TextureCoords>> areaTiles = kvp.Value;
                foreach (KeyValuePair<SpriteList, List<TextureCoords>> sl in areaTiles)
                {
                    SpriteList spriteList = sl.Key;
                    List<TextureCoords> textureCoordsList = sl.Value;
                    foreach (TextureCoords textureCoords in textureCoordsList)
                    {
                        // A throwaway tile is built only to parse the short name from the texture
                        // coordinates.
                        string name = new ParallaxTile(spriteList.TextureInfo, textureCoords).TileName;

                        // The single end tile joins neither list; End places it.
                        if (name == "end")
                        {
                            ParallaxTile tile = new ParallaxTile(spriteList.TextureInfo, textureCoords);
                            spriteList.AddChild(tile, m_layerNumber);
                            m_endTile = tile;
                            continue;
                        }

                        int num = (name == "blank") ? 10 : m_numEachTile;
                        for (int i = 0; i < num; i++)
                        {
                            ParallaxTile tile = new ParallaxTile(spriteList.TextureInfo, textureCoords);
                            spriteList.AddChild(tile, m_layerNumber);
                            m_inactiveTiles.Add(tile);
                        }
                    }
                }
            }
            Restart();
            m_initialising = false;
        }

        public override void Restart()
        {
            m_initialising = true;
            m_doneTransition = false;
            m_ending = false;
            Ended = false;
            // Every tile returns to the pool and is parked at a far negative x; the ordering then
            // restarts from its first entry at x = 0.
            foreach (ParallaxTile tile in m_activeTiles)
            {
                m_inactiveTiles.Add(tile);
            }
            m_activeTiles.Clear();
            foreach (ParallaxTile tile in m_inactiveTiles)
            {
                tile.SetPosition(-10000.0f);
            }
            m_nextInQueue = 0;
            UpdateQueue();
            m_initialising = false;
        }

        public override void End()
        {
            m_ending = true;
            List<ParallaxTile> newActive = new List<ParallaxTile>();
            foreach (ParallaxTile tile in m_activeTiles)
            {
                // Tiles at or beyond the right screen edge go back to the pool, and the end tile
                // is placed right after the last tile still shown, or at the screen's right edge
                // if none remain. An end tile must have been loaded, or m_endTile is null here.
                if (tile.Position.X < Game.Instance.ActualScreenSize.X)
                {
                    newActive.Add(tile);
                }
                else
                {
                    m_inactiveTiles.Add(tile);
                }
            }
            m_activeTiles = newActive;
            if (m_activeTiles.Count > 0)
            {
                m_endTile.SetPosition(m_activeTiles[m_activeTiles.Count - 1].MaxX());
            }
            else
            {
                m_endTile.SetPosition(Game.Instance.ActualScreenSize.X);
            }
            m_activeTiles.Add(m_endTile);
        }

        public override void Deinit()
        {
            m_activeTiles.Clear();
            m_inactiveTiles.Clear();
            m_endTile = null;
            if (!m_initialising)
                m_allLayers = new ParallaxLayer[0];
        }

        public override void Transition(int areaNum)
        {
            // Does nothing, as transitions for this layer are handled in Update()
        }

        private void UpdateQueue()
        {
            if (m_ending)
                return;
            // Stops early when no inactive copy of the next name exists; the next removal in
            // Update calls this again and retries the same entry.
            while (m_nextInQueue < m_ordering.Length)
            {
                string nextTileName = m_ordering[m_nextInQueue];
                ParallaxTile nextInQueue = findInactive(nextTileName);
                if (nextInQueue == null)
                {
                    return;
                }
                
                if (m_activeTiles.Count > 0)
                {
                    ParallaxTile lastTile = m_activeTiles[m_activeTiles.Count - 1];
                    // The last active tile already ends inside the screen, so the new tile appears
                    // on screen as it is placed.
                    if (!m_initialising && lastTile.MaxX() < Game.Instance.ActualScreenSize.X)
                    {
                        Console.Write("Setting {0} to begin inside the screen - may have run out of space\n", nextTileName);
                    }
                    nextInQueue.SetPosition(lastTile.MaxX());
                }
                else
                {
                    nextInQueue.SetPosition(0);
                    if (!m_initialising)
                    {
                        Console.Write("Setting {0} to begin inside the screen - may have run out of space\n", nextTileName);
                    }
                }

                m_activeTiles.Add(nextInQueue);
                m_inactiveTiles.Remove(nextInQueue);
                m_nextInQueue++;
            }
            Console.Write("Run out of backgrounds!\n");
        }

        private ParallaxTile findInactive(string name)
        {
            foreach (ParallaxTile tile in m_inactiveTiles)
            {
                // Matches the full sprite Name, not TileName, so ordering entries must use full
                // texture coordinate names.
                if (tile.Name == name)
                    return tile;
            }
            return null;
        }
    }
}
