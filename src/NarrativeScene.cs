/*
 * Plays a story sequence of NO_SLIDES slides, each an image with a shadowed caption on its own
 * panel. A chain of effects drives it: FadeOutEnded shows the next panel and fades it in,
 * FadeInEnded holds it with a ZoomEffect, PauseEnded fades out the caption, and the end of that
 * fade calls FadeOutEnded again. After the last slide, or on a touch when skipping is allowed,
 * m_skipNarrative is set. The next OnUpdate then stops the effects and queues the switch to the
 * menu screen.
 */
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Input;
using Sce.PlayStation.Core.Imaging;

using Sce.PlayStation.HighLevel.UI;

namespace SamuraiBeatdown
{
    public class NarrativeScene : BaseScene
    {
        const int NO_SLIDES = 4;

        /// <summary>
        /// The offset is subtracted from the caption position, so the shadow lands 2 units below
        /// the text.
        /// </summary>
        static Vector2 TEXT_SHADOW_OFFSET = new Vector2(0.0f, -2.0f);
        
        public static NarrativeScene Instance;
        
        Panel[] m_panels;
        ImageBox[] m_images;
        Panel[] m_textPanels;
        Label[] m_text;
        Label[] m_textShadow;

        Effect m_panelFadeInEffect;
        Effect m_panelPauseEffect;
        Effect m_textFadeOutEffect;

        int m_currentSlide;
        public bool m_skipNarrative;
        public NarrativeScene() : base() {}

        /// <summary>
        /// Widgets are built once, but each call restarts the sequence from the first slide.
        /// Leftover effects are stopped before new arrays replace the widgets they animate.
        /// </summary>
        public override void InitScene()
        {
            if(!Initialised)
            {
                base.InitScene();
               
                if(m_panelFadeInEffect != null)
                    m_panelFadeInEffect.Stop();
                m_panelFadeInEffect = null;
                if(m_panelPauseEffect != null)
                    m_panelPauseEffect.Stop();
                m_panelPauseEffect = null;
                if(m_textFadeOutEffect != null)
                    m_textFadeOutEffect.Stop();
                m_textFadeOutEffect = null;

                m_panels = new Panel[NO_SLIDES];
                m_images = new ImageBox[NO_SLIDES];
                m_textPanels = new Panel[NO_SLIDES];
                m_text = new Label[NO_SLIDES];
                m_textShadow = new Label[NO_SLIDES];
                
                InitializeWidget();
            }

            // The index is -1 before the sequence starts, because FadeOutEnded increments it
            // before use.
            m_currentSlide = -1;

            m_skipNarrative = false;

            // Calling FadeOutEnded directly starts the chain: it moves m_currentSlide from -1 to 0
            // and fades in the first panel.
            FadeOutEnded();
        }

        void InitializeWidget()
        {
            // Each image is centred on screen. Each caption is half the screen in each dimension,
            // centred horizontally at the top: on a 960x544 screen it is 480x272 at (240, 0).
            for(int i=0; i<NO_SLIDES; ++i)
            {   
                m_panels[i] = new Panel();
                disposables.Add(m_panels[i]);

                m_images[i] = GetImageBox("/Application/Content/Story/0/slide"+i+".png");
                // Touching any slide image may skip the rest, as decided in clicked.
                m_images[i].TouchEventReceived += clicked;
                
                m_images[i].SetPosition(Game.Instance.ActualScreenSize.X/2.0f - m_images[i].Width/2.0f,
                                        Game.Instance.ActualScreenSize.Y/2.0f - m_images[i].Height/2.0f);

                m_textPanels[i] = new Panel();    
                disposables.Add(m_textPanels[i]);

                m_text[i] = GetLabel(35);
                m_text[i].Text = Game.StringTable["#story0_"+i];
                m_text[i].TextColor = new UIColor(1.0f, 1.0f, 1.0f, 0.98f);
                m_text[i].SetSize(Game.Instance.ActualScreenSize.X*0.5f, Game.Instance.ActualScreenSize.Y*0.5f);
                m_text[i].SetPosition(Game.Instance.ActualScreenSize.X/2.0f-Game.Instance.ActualScreenSize.X*0.25f,
                                      Game.Instance.ActualScreenSize.Y/2.0f-Game.Instance.ActualScreenSize.Y*0.5f);

                // The shadow shares the caption's font and text, and it is added to the text panel
                // before the caption so the caption is stacked over it.
                m_textShadow[i] = GetLabel(m_text[i].Font);
                m_textShadow[i].Text = m_text[i].Text;
                m_textShadow[i].TextColor = new UIColor(0.0f, 0.0f, 0.0f, 1.0f); 
                m_textShadow[i].SetSize(m_text[i].Width, m_text[i].Height);
                m_textShadow[i].SetPosition(m_text[i].X-TEXT_SHADOW_OFFSET.X, m_text[i].Y-TEXT_SHADOW_OFFSET.Y);

                m_textPanels[i].AddChildLast(m_textShadow[i]);
                m_textPanels[i].AddChildLast(m_text[i]);
                
                m_panels[i].AddChildLast(m_images[i]);
                // The caption sits on its own panel so PauseEnded can fade it out without fading
                // the image.
                m_panels[i].AddChildLast(m_textPanels[i]);

                AddChild(m_panels[i]);

                // Each panel stays hidden until FadeOutEnded reaches its slide.
                m_panels[i].Visible = false;
            }
        }

        /// <summary>
        /// Stops and forgets all three effects, and each step of the chain calls it first so no
        /// earlier effect is still running when the next one starts.
        /// </summary>
        void EndEffects()
        {
            if(m_panelFadeInEffect != null)
                m_panelFadeInEffect.Stop();
            m_panelFadeInEffect = null;
            if(m_panelPauseEffect != null)
                m_panelPauseEffect.Stop();
            m_panelPauseEffect = null;
            if(m_textFadeOutEffect != null)
                m_textFadeOutEffect.Stop();
            m_textFadeOutEffect = null;
        }

        /// <summary>
        /// Effects are stopped before the arrays are cleared, and the m_panels null checks in the
        /// chain's callbacks keep it from advancing afterwards.
        /// </summary>
        public override void DeinitScene()
        {
            EndEffects();

            for(int i=0; i<NO_SLIDES; ++i)
            {
                if(m_panels != null && m_panels[i] != null) m_panels[i] = null;
                if(m_images != null && m_images[i] != null) m_images[i] = null;
                if(m_text != null && m_text[i] != null) m_text[i] = null;
                if(m_textShadow != null && m_textShadow[i] != null) m_textShadow[i] = null;
                if(m_textPanels != null && m_textPanels[i] != null) m_textPanels[i] = null;
            }

            m_panels = null;
            m_images = null;
            m_text = null;
            m_textShadow = null;
            m_textPanels = null;

            base.DeinitScene();
        }

        protected override void OnUpdate (float elapsedTime)
        {
            base.OnUpdate (elapsedTime);

            // The flag is set by clicked or after the last slide, and NextAction is reassigned on
            // each update while it stays set.
            if(m_skipNarrative)
            {
                EndEffects();
                ScreenManager.Instance.NextAction = ScreenManager.Instance.SwitchToMenuScreen;
            }
        }

        /// <summary>
        /// Skipping by touch works only when Game.Instance.SkipSplashScreens is set.
        /// </summary>
        void clicked(object sender, TouchEventArgs e)
        {
            if(Game.Instance.SkipSplashScreens)
                m_skipNarrative = true;
        }

        void FadeInEnded()
        {
            EndEffects();

            if(m_panels != null && m_panels[m_currentSlide] != null)
            {
                // A ZoomEffect of 4000 with a 1.0 argument is the hold between fade-in and caption
                // fade-out, and its end calls PauseEnded.
                m_panelPauseEffect = new ZoomEffect(m_panels[m_currentSlide], 4000.0f, 1.0f, ZoomEffectInterpolator.EaseOutQuad);
                m_panelPauseEffect.Start();
                m_panelPauseEffect.EffectStopped += delegate {
                    PauseEnded();
                };
            }
        }

        void PauseEnded()
        {
            EndEffects();
                
            if(m_panels != null && m_panels[m_currentSlide] != null)
            {
                // Fades only the caption panel over 800, and its end advances to the next slide
                // through FadeOutEnded.
                m_textFadeOutEffect = new FadeOutEffect(m_textPanels[m_currentSlide], 800.0f, FadeOutEffectInterpolator.Linear);
                m_textFadeOutEffect.Start();
                
                m_textFadeOutEffect.EffectStopped += delegate {
                    FadeOutEnded();
                };
            }
        }

        void FadeOutEnded()
        {
            EndEffects();//some might have remained

            m_currentSlide++;
            // With NO_SLIDES at 4, reaching index 4 ends the sequence by raising m_skipNarrative
            // for OnUpdate to act on.
            if(m_currentSlide >= NO_SLIDES)
            {
                m_skipNarrative = true;
                return;
            }
            

            if(m_panels != null && m_panels[m_currentSlide] != null)
            {
                m_panels[m_currentSlide].Visible = true;
                // Fades the panel in over 2000, and its end calls FadeInEnded, so one slide's full
                // cycle is 2000 + 4000 + 800 = 6800 in the effects' time units.
                m_panelFadeInEffect = new FadeInEffect(m_panels[m_currentSlide], 2000.0f, FadeInEffectInterpolator.Linear);
                m_panelFadeInEffect.Start();

                m_panelFadeInEffect.EffectStopped += delegate {
                    FadeInEnded();
                };
            }
        }
    }
}
