using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Input;

using Sce.PlayStation.HighLevel.GameEngine2D;
using Sce.PlayStation.HighLevel.GameEngine2D.Base;

namespace SamuraiBeatdown
{
    // anything that doesnt have animations should derive from this aka textures that dont have more than one frame
    public class StaticSprite : SpriteUV
    {
        private Vector2 m_screenPosition;

        // what this sprite is set to - can exist on its own
        protected TextureCoords m_currentFrame;

        public Vector2 ScreenPosition
        {
            get
            {
                return m_screenPosition;
            }

            set
            {
                // Moves Position by the change only, keeping the offsets added in SetCurrentFrame.
                // Position 110 with ScreenPosition 100, set to 150, gives 160.
                Position = Position + (value - m_screenPosition);
                m_screenPosition = value;
            }
        }

        public Vector2 SpriteCentre { get; set; }

        public StaticSprite(TextureInfo texture)
            : base(texture)
        {
        }

        public void SetCurrentFrame(TextureCoords frame)
        {
            // A null or unchanged frame is ignored, so calling this every update does not redo the
            // layout.
            if (frame != null && frame != m_currentFrame)
            {
                m_currentFrame = frame;

                // set spritesheet coords
                UV = m_currentFrame.UV;

                // make sure the texture is the correct size!
                Quad.S = m_currentFrame.TrimmedSize * Game.Instance.ProportionalScreenSizeScaling;

                // magically make sure that it faces the correct way

                // start at 0
                Quad.T = Vector2.Zero;
                // Starting again from ScreenPosition stops offsets from piling up across frame
                // changes.
                Position = this.ScreenPosition;

                // this makes the texture as expected, inset against top left
                Position += (FlipU ? m_currentFrame.Translation_TrimmedBR_to_UntrimmedBR : m_currentFrame.Translation_UntrimmedBL_to_TrimmedBL) * Game.Instance.ProportionalScreenSizeScaling;

                // correction for facing the wrong way
                Position += Vector2.UnitX * m_currentFrame.UntrimmedSize * (FlipU ? 0 : -1) * Game.Instance.ProportionalScreenSizeScaling;
            }
        }
    }
}
