/*
 * A sprite for one background tile that keeps the transparent margins trimmed from its texture
 * region, so tiles can be lined up by their untrimmed edges. The constructor also parses area,
 * layer, transition flag and short name from the sprite name when it matches one of the tile name
 * patterns.
 */
using Sce.PlayStation.Core;
using Sce.PlayStation.HighLevel.GameEngine2D.Base;
using Sce.PlayStation.HighLevel.GameEngine2D;
using System;

namespace SamuraiBeatdown
{
    public class ParallaxTile : SpriteUV
    {
        public int Area { get; set; }
        public int Layer { get; set; }
        public string TileName { get; set; }
        public bool IsTransition { get; set; }
        public int TransitionToArea { get; set; }
        /// <summary>
        /// Scaled widths of the margins trimmed from the left and right of the untrimmed image.
        /// </summary>
        private float leftSpace;
        private float rightSpace;
        private Vector2 leftOffset;

        public ParallaxTile(TextureInfo texture, TextureCoords coord)
            : base(texture)
        {
            Name = coord.Name;
            UV = coord.UV;
            Quad.S = coord.TrimmedSize * coord.Scale;
            Quad.T = Vector2.Zero;
            leftOffset = coord.Translation_UntrimmedBL_to_TrimmedBL * coord.Scale.X;
            leftSpace = leftOffset.X;
            rightSpace = coord.Translation_TrimmedBR_to_UntrimmedBR.X * coord.Scale.X;
            Area = 0;
            Layer = 0;
            TileName = "";
            IsTransition = false;
            TransitionToArea = 0;
            // For a transition tile the short name is the target area number, so it must be
            // numeric or Convert throws.
            if (ParallaxBackground.TILE_NAME_REGEX.IsMatch(Name))
            {
                string[] names = ParallaxBackground.TILE_NAME_REGEX.Split(Name);
                Area = System.Convert.ToInt32(names[ParallaxBackground.TILE_AREA_GROUP]);
                Layer = System.Convert.ToInt32(names[ParallaxBackground.TILE_LAYER_GROUP]);
                IsTransition = (names[ParallaxBackground.TILE_TRANSITION_GROUP] == "transition");
                TileName = names[ParallaxBackground.TILE_NAME_GROUP];
                if (IsTransition)
                {
                    TransitionToArea = Convert.ToInt32(TileName);
                }
            }
            else if (ParallaxForeground.TILE_NAME_REGEX.IsMatch(Name))
            {
                string[] names = ParallaxForeground.TILE_NAME_REGEX.Split(Name);
                TileName = names[ParallaxForeground.TILE_NAME_GROUP];
            }
            else if (ParallaxFrenzyBackground.TILE_NAME_REGEX.IsMatch(Name))
            {
                string[] names = ParallaxFrenzyBackground.TILE_NAME_REGEX.Split(Name);
                TileName = names[ParallaxFrenzyBackground.TILE_NAME_GROUP];
            }
            // New tiles start parked away from the origin until a layer positions them.
            Position = new Vector2(-1000.0f, -1000.0f);
        }

        public float GetWidth()
        {
            return leftSpace + Quad.S.X + rightSpace;
        }

        /// <summary>
        /// Puts the untrimmed left edge at xpos and returns the untrimmed right edge. With a left
        /// margin of 10, a drawn width of 100 and a right margin of 5, SetPosition(200) sets
        /// Position.X to 210 and returns 315, where the next tile starts. The vertical offset also
        /// comes from the trim.
        /// </summary>
        public float SetPosition(float xpos)
        {
            Position = leftOffset;
            Position += (Vector2.UnitX * xpos);
            return MaxX();
        }

        public float MinX()
        {
            return Position.X - leftSpace;
        }

        public float MaxX()
        {
            return Position.X + Quad.S.X + rightSpace;
        }
    }
}
