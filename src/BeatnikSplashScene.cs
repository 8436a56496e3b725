/*
 * Runs a timed splash sequence. For the first eight seconds, two text labels and a music image sit
 * on a black panel. A white panel and a centred logo then fade in over them, and from thirteen
 * seconds both fade out before the screen manager switches to the narrative screen. OnUpdate
 * drives every phase from one frame counter, which the touch handler can jump forward when splash
 * skipping is enabled.
 */
using System;
using Sce.PlayStation.HighLevel.UI;
using Sce.PlayStation.HighLevel.GameEngine2D;

namespace SamuraiBeatdown
{
    public class BeatnikSplashScene : BaseScene
    {
        public static BeatnikSplashScene Instance;

        private Sce.PlayStation.HighLevel.UI.Panel sceneBackgroundPanel;
		private Sce.PlayStation.HighLevel.UI.Panel sceneBackgroundPanel2;
        private Sce.PlayStation.HighLevel.UI.ImageBox Background;
        private Sce.PlayStation.HighLevel.UI.ImageBox MusicImageBox;

        private Sce.PlayStation.HighLevel.UI.Label Description1;
        private Sce.PlayStation.HighLevel.UI.Label Description2;
        /// <summary>
        /// Counts frames times 1/60 rather than real time, and is compared against the thresholds
        /// below to pick the current phase.
        /// </summary>
        private float m_moveOnTimer;
        private float m_moveOnTime = 13f;
        private float m_beatnikSplashTime = 8f;
        /// <summary>
        /// A skip tap jumps the timer to 8, so a further tap can leave the scene only once the
        /// timer reaches 8 + 2 = 10.
        /// </summary>
        private float m_transitionTime = 2f;
        /// <summary>
        /// Set by the first tap so that later taps do not keep resetting the timer to the splash
        /// start.
        /// </summary>
        private bool m_transitionToBeatSplash;

        public BeatnikSplashScene()
            : base()
        {
        }

        public override void InitScene()
        {
            if (!this.Initialised)
            {
                base.InitScene();
                this.InitializeWidget();
            }
            // Reset on every call, even when the widgets already exist, so re-entering the scene
            // replays the sequence from the start.
            m_moveOnTimer = 0;
        }

        public override void DeinitScene()
        {
            // Drops the references that layout and update use; the two panels were also registered
            // in disposables during widget setup.
            sceneBackgroundPanel = null;
            sceneBackgroundPanel2 = null;
            Background = null;
            MusicImageBox = null;
            base.DeinitScene();
        }

        private void InitializeWidget()
        {

            UIColor baseColor = new UIColor(0, 0, 0, 1);
            UIColor textColour = new UIColor(1, 1, 1, 1);
            UIColor highlightColor = new UIColor(59.0f / 255.0f, 0.0f, 0.0f, 1);

            TextShadowSettings textShadow = new TextShadowSettings();
            textShadow.Color = baseColor;
            textShadow.HorizontalOffset = 0;
            textShadow.VerticalOffset = 2;
            sceneBackgroundPanel = new Sce.PlayStation.HighLevel.UI.Panel();
            sceneBackgroundPanel.BackgroundColor = baseColor;
            this.disposables.Add(sceneBackgroundPanel);
            sceneBackgroundPanel2 = new Sce.PlayStation.HighLevel.UI.Panel();
            sceneBackgroundPanel2.BackgroundColor = textColour;
            this.disposables.Add(sceneBackgroundPanel2);

            Background = GetImageBox("/Application/Content/SplashScreen/beatniklogo.png");
            MusicImageBox = GetImageBox("/Application/Content/SplashScreen/RAGame.png");

            // The black panel is added first, then the text and music image, and last the white
            // panel and logo, which are the widgets faded in over the earlier ones.
            this.AddChild(sceneBackgroundPanel);

            this.Description1 = GetLabel(35);
            this.Description1.Text = Game.StringTable["#raspashtext1"];

            // Reuses the first label's font so both descriptions share one size.
            this.Description2 = GetLabel(this.Description1.Font);
            this.Description2.Text = Game.StringTable["#raspashtext2"];


            this.AddChild(this.Description1);
            this.AddChild(this.Description2);
            this.AddChild(MusicImageBox);
            AddChild(sceneBackgroundPanel2);
            AddChild(Background);
            

            SetWidgetLayout();

            this.sceneBackgroundPanel.TouchEventReceived += new EventHandler<TouchEventArgs>(clicked);
            this.Background.TouchEventReceived += new EventHandler<TouchEventArgs>(clicked);
        }

        public void SetWidgetLayout()
        {
            this.DesignWidth = Game.Instance.ActualScreenSize.X;
            this.DesignHeight = Game.Instance.ActualScreenSize.Y;
            sceneBackgroundPanel.SetSize(Game.Instance.ActualScreenSize.X, Game.Instance.ActualScreenSize.Y);
            sceneBackgroundPanel.SetPosition(0, 0);

            sceneBackgroundPanel2.SetSize(Game.Instance.ActualScreenSize.X, Game.Instance.ActualScreenSize.Y);
            sceneBackgroundPanel2.SetPosition(0, 0);
            // Starts transparent; OnUpdate raises it once the timer reaches m_beatnikSplashTime.
            sceneBackgroundPanel2.Alpha = 0f;

            // Scales the square logo from 512 units and centres it: with scaling 1 on a 960x544
            // screen, it is 512 square at (224, 16).
            Background.SetSize(512f * Game.Instance.ProportionalScreenSizeScaling, 512f * Game.Instance.ProportionalScreenSizeScaling);
            Background.SetPosition(Game.Instance.ActualScreenSize.X / 2 - Background.Width / 2, (Game.Instance.ActualScreenSize.Y / 2 - Background.Height / 2));
            Background.Alpha = 0;

            MusicImageBox.SetPosition(Game.Instance.ActualScreenSize.X / 2 - MusicImageBox.Width / 2, 0.7f* Game.Instance.ActualScreenSize.Y);
            
            Description1.SetSize(0.7f * Game.Instance.ActualScreenSize.X, 0.3f * Game.Instance.ActualScreenSize.Y);
            Description1.SetPosition(Game.Instance.ActualScreenSize.X / 2 - Description1.Width / 2, 0.05f * Game.Instance.ActualScreenSize.Y);

            Description2.SetSize(0.7f * Game.Instance.ActualScreenSize.X, 0.3f * Game.Instance.ActualScreenSize.Y);
            Description2.SetPosition(Game.Instance.ActualScreenSize.X / 2 - Description2.Width / 2, 0.35f * Game.Instance.ActualScreenSize.Y);
        }

        protected override void OnUpdate(float elapsedTime)
        {
            base.OnUpdate(elapsedTime);
            // Uses a fixed step of 1/60 and ignores elapsedTime, so at 60 fps each alpha change
            // takes 60 frames, one second, to cross from 0 to 1.
            float delta = 0.016666668f;
            m_moveOnTimer += delta;
            // Fade-out phase: both alphas drop by delta each frame, and once the logo reaches zero
            // the narrative screen is requested.
            if (m_moveOnTimer >= m_moveOnTime)
            {
                sceneBackgroundPanel2.Alpha -= delta;
                Background.Alpha -= delta;
                if (Background.Alpha <= 0)
                {
                    ScreenManager.Instance.SwitchToNarrativeScreen();
                }
            }

            // Fade-in phase from 8 up to 13: the logo starts rising only after the white panel is
            // clamped to 1, so at 60 fps the panel is opaque near 9 and the logo near 10.
            if ((m_moveOnTimer >= m_beatnikSplashTime) && (m_moveOnTimer < m_moveOnTime))
            {
                if (this.sceneBackgroundPanel2 != null)
                {
                    this.sceneBackgroundPanel2.Alpha += delta;
                    if (this.sceneBackgroundPanel2.Alpha >= 1.0f)
                    {
                        this.sceneBackgroundPanel2.Alpha = 1.0f;
                        this.Background.Alpha += delta;
                        if (this.Background.Alpha >= 1.0f)
                        {
                            this.Background.Alpha = 1.0f;
                        }
                        // Hidden once the white panel is opaque, so they stay gone when it fades
                        // out.
                        this.Description1.Visible = false;
                        this.Description2.Visible = false;
                        this.MusicImageBox.Visible = false;
                    }
                }
            }
        }

        private void clicked(System.Object sender, TouchEventArgs e)
        {
            if (Game.Instance.SkipSplashScreens)
            {
                if (!m_transitionToBeatSplash)
                {
                    // Jumps straight to the logo fade-in; this first tap cannot also leave, since
                    // 8 is below 10.
                    m_moveOnTimer = m_beatnikSplashTime;
                    m_transitionToBeatSplash = true;
                }
                // A later tap switches screens once the timer passes 10: a tap at 10.2 leaves, one
                // at 9.5 does not.
                if (m_moveOnTimer >= m_transitionTime + m_beatnikSplashTime)
                {
                    ScreenManager.Instance.SwitchToNarrativeScreen();
                }
            }
        }


    }
}
