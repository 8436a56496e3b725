/*
 * Shows one floating attack-result caption: a stretched background sprite with a text label and a
 * black drop-shadow label as children. Start places and sizes it for a given text width and
 * colour. Each Update raises it and fades it, and the labels copy the sprite's alpha so all three
 * fade together.
 */
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Audio;
using Sce.PlayStation.Core.Environment;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Input;
using Sce.PlayStation.HighLevel.GameEngine2D;
using Sce.PlayStation.HighLevel.GameEngine2D.Base;

using Sce.PlayStation.Core.Imaging;

namespace SamuraiBeatdown
{
    public class AttackText : StaticSprite
    {
        private static Vector2 SHADOW_OFFSET = new Vector2(0, -2);
        private const int LEFT_PADDING = 30, RIGHT_PADDING = 60;

        private Label m_label;
        private Label m_shadow;
        private float m_fontHeight;

        public AttackText(TextureInfo texture, Sce.PlayStation.HighLevel.GameEngine2D.Base.FontMap fontMap)
            : base(texture)
        {
            m_label = new Label();
            m_label.FontMap = fontMap;
            m_shadow = new Label();
            m_shadow.FontMap = m_label.FontMap;
            m_shadow.Color = new Vector4(0, 0, 0, 1);

            AddChild(m_shadow);
            AddChild(m_label);

            m_fontHeight = fontMap.CharPixelHeight;
        }

        public void Start(Vector2 position, string text, float width, Vector4 colour)
        {
            // Shifts left by half the text width so the text is centred on the given point.
            Position = position - Vector2.UnitX * width / 2;
            // The background spans the text plus 30 units on the left and 60 on the right, e.g.
            // width 100 gives 190.
            Quad.S.X = width + LEFT_PADDING + RIGHT_PADDING;

            Color = colour;

            m_label.Text = text;
            m_label.Position = new Vector2(LEFT_PADDING, Quad.S.Y/2 - m_fontHeight/2);

            m_shadow.Text = m_label.Text;
            m_shadow.Position = m_label.Position + SHADOW_OFFSET;
        }
        public void Stop()
        {
            Color.A = 0;
            m_label.Color.A = 0;
            m_shadow.Color.A = 0;
        }

        public override void Update(float dt)
        {
            Position += Vector2.UnitY * 250 * (dt);
            // Alpha falls by 0.7 per second, so a caption started at alpha 1 fades out after about
            // 1.43 s while rising 250 units per second.
            Color.A -= 0.7f * dt;
            m_label.Color.A = Color.A;
            m_shadow.Color.A = m_label.Color.A;

            base.Update(dt);
        }

    }
}
