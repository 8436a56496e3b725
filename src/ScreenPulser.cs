/*
 * Shows blood splatters at the left or right edge of the screen as hit feedback. Init builds three
 * splatter sprites per side from the shared general texture, each starting fully transparent and
 * paired with a repeating tint-to-transparent animation. A pulse picks one sprite at random, makes
 * it opaque and runs its fade, and Update advances all six sprites each frame. Init must run
 * before Pulse, Update or StopAll, because the sprite and animation arrays exist only after it.
 * Deinit drops them so a later Init can rebuild them.
 */
using
 Sce.PlayStation.Core;
using Sce.PlayStation.HighLevel.GameEngine2D;
using Sce.PlayStation.HighLevel.GameEngine2D.Base;
using Sce.PlayStation.Core.Imaging;

namespace SamuraiBeatdown
{
	public class ScreenPulser : Node
	{
        private const int NUM_BLOOD = 3;

        public static ScreenPulser Instance;

        bool m_initialised = false;

        SpriteUV[] m_leftSplatters;
        SpriteUV[] m_rightSplatters;
        RepeatForever[] m_leftFlashes;
        RepeatForever[] m_rightFlashes;

        public ScreenPulser()
        {
        }

        public void Init()
        {
            // Blood
            if (!m_initialised)
            {
                // GameScreen.Instance must already hold its general texture and coordinates, which
                // are looked up by the names LeftBlood0 to LeftBlood2 and RightBlood0 to
                // RightBlood2.
                TextureInfo generalTexture = GameScreen.Instance.GeneralTexture;
                TextureCoordsDictionary generalTextureCoords = GameScreen.Instance.GeneralTextureCoords;
                
                // Left
                m_leftSplatters = new SpriteUV[NUM_BLOOD];
                m_leftFlashes = new RepeatForever[NUM_BLOOD];
                for (int i = 0; i < NUM_BLOOD; i++)
                {
                    TextureCoords textureCoords = generalTextureCoords.Get("LeftBlood" + i);
                    // Stretches the untrimmed image to the whole screen, e.g. a 480 by 272 source
                    // on a 960 by 544 screen gets scale 2 on both axes.
                    textureCoords.Scale = Game.Instance.ActualScreenSize / textureCoords.UntrimmedSize;
                    SpriteUV spriteUV = SpriteCreator.SpriteUVFromTextureCoords(generalTexture, textureCoords, false);
                    spriteUV.Quad.S *= textureCoords.Scale;
                    // Offsets the trimmed sprite by its trimmed margin, scaled the same way, so it
                    // sits where it would in the full-screen image.
                    spriteUV.Position = textureCoords.Translation_UntrimmedBL_to_TrimmedBL * textureCoords.Scale;
                    spriteUV.Color.A = 0;
                    AddChild(spriteUV);
                    m_leftSplatters[i] = spriteUV;

                    // Splatter fading animation
                    TintTo tintTo = new TintTo(new Vector4(1.0f, 1.0f, 1.0f, 0.0f), 1.0f);
                    Sequence sequence = new Sequence();
                    sequence.Add(tintTo);
                    RepeatForever fade = new RepeatForever(); // Animations need to be cloned to be shared, so use this for repetition
                    fade.InnerAction = sequence;
                    m_leftFlashes[i] = fade;
                }
                m_rightSplatters = new SpriteUV[NUM_BLOOD];
                m_rightFlashes = new RepeatForever[NUM_BLOOD];
                for (int i = 0; i < NUM_BLOOD; i++)
                {
                    TextureCoords textureCoords = generalTextureCoords.Get("RightBlood" + i);
                    textureCoords.Scale = Game.Instance.ActualScreenSize / textureCoords.UntrimmedSize;
                    SpriteUV spriteUV = SpriteCreator.SpriteUVFromTextureCoords(generalTexture, textureCoords, false);
                    spriteUV.Quad.S *= textureCoords.Scale;
                    spriteUV.Position = textureCoords.Translation_UntrimmedBL_to_TrimmedBL * textureCoords.Scale;
                    spriteUV.Color.A = 0;
                    AddChild(spriteUV);
                    m_rightSplatters[i] = spriteUV;

                    // Splatter fading animation
                    TintTo tintTo = new TintTo(new Vector4(1.0f, 1.0f, 1.0f, 0.0f), 1.0f);
                    Sequence sequence = new Sequence();
                    sequence.Add(tintTo);
                    RepeatForever fade = new RepeatForever(); // Animations need to be cloned to be shared, so use this for repetition
                    fade.InnerAction = sequence;
                    m_rightFlashes[i] = fade;
                }
            }
            m_initialised = true;

        }

        public void Deinit()
        {
            // Removes the sprites with cleanup and drops the arrays, so the next Init builds fresh
            // ones.
            RemoveAllChildren(true);
            m_leftSplatters = null;
            m_rightSplatters = null;
            m_leftFlashes = null;
            m_rightFlashes = null;
            m_initialised = false;
        }

        public void Pulse(bool fromRight)
        {
            if (fromRight) PulseRight();
            else PulseLeft();
        }

        public void PulseRight()
        {
            // Next with an upper bound of NUM_BLOOD picks index 0, 1 or 2.
            int randomSplatterIndex = Game.Instance.Rand.Next(0, NUM_BLOOD);
            SpriteUV spriteUV = m_rightSplatters[randomSplatterIndex];
            // Full alpha is set before the fade starts, since the tint animates from the current
            // color down to zero alpha.
            spriteUV.Color.A = 1;
            spriteUV.RunAction(m_rightFlashes[randomSplatterIndex]);
        }

        /// <summary>
        /// Consumes one random draw and restarts a right-side fade exactly as PulseRight does.
        /// Because alpha is 0, nothing becomes visible, and later random draws match a run where
        /// the pulse was shown.
        /// </summary>
        public void FakePulse()
        {
            // Keep random number generator in sync
            int randomSplatterIndex = Game.Instance.Rand.Next(0, NUM_BLOOD);
            SpriteUV spriteUV = m_rightSplatters[randomSplatterIndex];
            spriteUV.Color.A = 0;
            spriteUV.RunAction(m_rightFlashes[randomSplatterIndex]);
        }

        public void PulseLeft()
        {
            int randomSplatterIndex = Game.Instance.Rand.Next(0, NUM_BLOOD);
            SpriteUV spriteUV = m_leftSplatters[randomSplatterIndex];
            spriteUV.Color.A = 1;
            spriteUV.RunAction(m_leftFlashes[randomSplatterIndex]);
        }
        
        
        public override void Update(float dt)
        {
            base.Update(dt);

            // Update the sprites
            for (int i = 0; i < NUM_BLOOD; i++)
            {
                m_leftSplatters[i].Update(dt);
                m_rightSplatters[i].Update(dt);
            }
        }

        /// <summary>
        /// Cancels running fades and hides every splatter at once.
        /// </summary>
        public void StopAll()
        {
            foreach (SpriteUV spriteUV in m_leftSplatters)
            {
                spriteUV.StopAllActions();
                spriteUV.Color.A = 0.0f;
            }
            foreach (SpriteUV spriteUV in m_rightSplatters)
            {
                spriteUV.StopAllActions();
                spriteUV.Color.A = 0.0f;
            }
        }
    }
}
