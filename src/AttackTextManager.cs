/*
 * Pools five attack captions and hands them out round-robin, so a sixth caption restarts the
 * oldest one. Init builds the font, per-level text widths, colours, font map and captions only on
 * its first call after construction or Deinit. Later calls just stop the captions. Deinit disposes
 * the font resources and removes the children. Init must run before AddPlayerAttackText or
 * FakeText because both index the arrays it fills.
 */
using System;

using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Input;
using Sce.PlayStation.Core.Imaging;

using Sce.PlayStation.HighLevel.GameEngine2D;
using Sce.PlayStation.HighLevel.GameEngine2D.Base;

namespace SamuraiBeatdown
{
    public class AttackTextManager : Node
    {
        private const int NUM_TEXTS_AT_ONCE = 5;

        public static AttackTextManager Instance; // singleton
        private bool m_initialised;

        private int m_nextUnusedText;
        private AttackText[] m_texts;

        private Vector4[] m_colours;
        private int[] m_textWidths;

        private Sce.PlayStation.Core.Imaging.Font m_font;
        private Sce.PlayStation.HighLevel.GameEngine2D.Base.FontMap m_fontMap;

        public AttackTextManager()
        {
            m_initialised = false;
        }
        public void Init()
        {
            if (!m_initialised) 
            {
                // make fonts & get font widths
                m_font = Game.Instance.GetDefaultFont(24, FontStyle.Regular);
                TextureCoordsDictionary texCoords = GameScreen.Instance.GeneralTextureCoords;
                TextureCoords coords = texCoords.Get("attacktext");

                m_textWidths = new int[(int)PlayerAttackSuccessLevel.MAX_SUCCESS_LEVELS];
                foreach (PlayerAttackSuccessLevel level in Enum.GetValues(typeof(PlayerAttackSuccessLevel)))
                {
                    if (level != PlayerAttackSuccessLevel.MAX_SUCCESS_LEVELS) // can be stored but is not a valid success level
                    {
                        // Widths come from the same string-table entry, key "#" plus the level
                        // name, that AddPlayerAttackText later displays, so each caption
                        // background fits its text.
                        int width = m_font.GetTextWidth(Game.StringTable["#" + level.ToString()]);
                        m_textWidths[(int)level] = width;
                    }
                }

                // get colours for each level
                const float BLEND = 1;
                m_colours = new Vector4[(int)PlayerAttackSuccessLevel.MAX_SUCCESS_LEVELS];
                m_colours[(int)PlayerAttackSuccessLevel.FAILED] = new Vector4(158.0f/255.0f, 0.0f, 0.0f, BLEND);
                m_colours[(int)PlayerAttackSuccessLevel.POOR] = new Vector4(230.0f / 255.0f, 100.0f / 255.0f, 0.0f, BLEND);
                m_colours[(int)PlayerAttackSuccessLevel.PERFECT] = new Vector4(255 / 255.0f, 190 / 255.0f, 0.0f, BLEND);
                m_colours[(int)PlayerAttackSuccessLevel.GOOD] = new Vector4(20.0f / 255.0f, 160.0f / 255.0f, 0.0f, BLEND);

                // make the fontmap which includes chars that are in the strings but not valid in default
                m_fontMap = new Sce.PlayStation.HighLevel.GameEngine2D.Base.FontMap(m_font, LocalText.m_fontmapCharset, 512);


                TextureInfo backTexture = GameScreen.Instance.GeneralTexture;

                m_texts = new AttackText[NUM_TEXTS_AT_ONCE];
                for (int i = 0; i < NUM_TEXTS_AT_ONCE; ++i)
                {
                    AttackText text = new AttackText(backTexture, m_fontMap);
                    text.SetCurrentFrame(coords);
                    m_texts[i] = text;
                    AddChild(text);
                }

            }
            else
            {
                // A repeated Init only hides the existing captions and keeps the font, widths and
                // colours from the first call.
                foreach (AttackText text in m_texts)
                {
                    text.Stop();
                }
            }

            // The pool cursor is reset on both paths so the next caption uses slot 0.
            m_nextUnusedText = 0;
            m_initialised = true;
        }

        public void Deinit()
        {
            if (m_font != null)
            {
                m_font.Dispose();
                m_font = null;
            }
            if (m_fontMap != null)
            {
                m_fontMap.Dispose();
                m_fontMap = null;
            }

            m_textWidths = null;
            m_colours = null;

            // Clearing the flag makes the next Init rebuild everything, and RemoveAllChildren with
            // cleanup detaches the caption sprites built there.
            m_initialised = false;
            RemoveAllChildren(true);
        }

        public void AddPlayerAttackText(PlayerAttackSuccessLevel successLevel, Vector2 position, bool rightAlign)
        {
            // Text, width and colour are all looked up by the same level, so the enum value must
            // be below MAX_SUCCESS_LEVELS.
            m_texts[m_nextUnusedText].Start(
                position, 
                Game.StringTable["#" + successLevel.ToString()], 
                m_textWidths[(int)successLevel], 
                m_colours[(int)successLevel]);
            // Wraps the cursor, e.g. after slot 4 it returns to 0, and the next caption replaces
            // whatever slot 0 was showing.
            m_nextUnusedText = (m_nextUnusedText + 1) % NUM_TEXTS_AT_ONCE;
        }

        public void FakeText(PlayerAttackSuccessLevel successLevel = PlayerAttackSuccessLevel.PERFECT)
        {
            m_texts[m_nextUnusedText].Start(
                Vector2.One * -200, // theres a min size of one 512x512 texture, so offscreen it is! 
                Game.StringTable["#" + successLevel.ToString()],
                m_textWidths[(int)successLevel],
                m_colours[(int)successLevel]);
            // Hides the caption right after Start so it runs its normal update while staying
            // invisible. It still takes a pool slot.
            m_texts[m_nextUnusedText].Color.A = 0;

            m_nextUnusedText = (m_nextUnusedText + 1) % NUM_TEXTS_AT_ONCE;
        }


        public void StopAll()
        {
            // The guard lets StopAll run before the first Init, when there are no captions yet.
            if (m_texts != null)
            {
                foreach (AttackText text in m_texts)
                {
                    text.Stop();
                }
            }
            m_nextUnusedText = 0;
        }

        public override void Update(float dt)
        {
            // Children are updated explicitly after the base update, and this is what drives each
            // caption's rise and fade.
            base.Update(dt);
            foreach (Node n in Children)
            {
                n.Update(dt);
            }
        }

    }
}
