using System;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Environment;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.HighLevel.UI;

namespace SamuraiBeatdown
{
	/// <summary>
	/// Pause overlay with resume, restart and exit buttons over a half-transparent white panel.
	/// </summary>
	public class PauseScene : BaseScene
	{

		/*
		 * UI widgets
		 */
		public static	PauseScene					Instance;

		// scene background and label widget
		private 		Panel						sceneBackgroundPanel;
		private			ImageBox					Background;
		private			ImageBox					PausedBox;
		private			Label						PausedLabel;

		// resume button and label widget
		private Button								ResumeButton;
		private	Label								ResumeLabel;

		// retry button and label widget
		private Button								RestartButton;
		private	Label								RestartLabel;

		// exit button and label widget
		private Button								ExitButton;
		private	Label								ExitLabel;

		/*
		 * constructor and intialiser
		 */
		public PauseScene() 
		{
		}

		public override void InitScene()
		{
			// init BaseScene common scene state
			if (Initialised == false)
			{
				// init UI components
				base.InitScene();
				InitializeWidget();
			}
		}

		public override void DeinitScene()
		{
			// release button action delegate
			if( ResumeButton != null)
			{
				// Handlers are detached before the buttons are dropped, so the released buttons
				// keep no delegate pointing back at this scene.
				ResumeButton.ButtonAction -= resume_pressed;
			}

			if( RestartButton != null)
			{
				RestartButton.ButtonAction -= restart_pressed;
			}

			if( ExitButton != null)
			{
				ExitButton.ButtonAction -= exit_pressed;
			}

			// release UI owned resources
			sceneBackgroundPanel = null;
			Background = null;
			PausedBox = null;
			PausedLabel = null;
			ResumeButton = null;
			ResumeLabel = null;
			RestartButton = null;
			RestartLabel = null;
			ExitButton = null;
			ExitLabel = null;

			// deinit the base UI resources
			base.DeinitScene();
		}

		/*
		 * UI event handlers
		 */
		// Resume game
		private void resume_pressed( object sender, TouchEventArgs e)
		{
			// play navigational sound!
			UISoundEffectManager.Instance.PlayClick();

			// resume 
			GameScreen.Instance.UnpauseGame();
		}

		// restart game
		private void restart_pressed( object sender, TouchEventArgs e)
		{
			// reinit player
			Player.Instance.StopFrenzy (false);
			// Restart clears frenzy silently and re-inits the effect manager. Update(0) applies
			// the reset without advancing time, so no old effects carry into the new attempt.
			Player.Instance.EffectManager.Init ();
			Player.Instance.EffectManager.Update (0f);

			// play navigational sound!
			UISoundEffectManager.Instance.PlayClick();

			// switch to game screen
			ScreenManager.Instance.SwitchToGameScreen();
		}

		// switch scene back to game level
		private void exit_pressed( object sender, TouchEventArgs e)
		{
			// reinit player
			Player.Instance.StopFrenzy (false);
			// Exit re-runs Player.Init for the current level and difficulty. This resets health,
			// points and combo before the level select screen appears.
			Player.Instance.Init (Game.Instance.CurrentLevel, Game.Instance.CurrentDifficulty);

			// play navigational sound!
			UISoundEffectManager.Instance.PlayBackClick();

			// switch to level select screen
			ScreenManager.Instance.SwitchToLevelSelectScreen();
		}

		/*
		 * UI control
		 */
		private void InitializeWidget()
		{
			// artwork specified in the psd is based on 960x544 screen so all values are scaled relative to this
			// screen width and height

			UIColor				panelColor = new UIColor( 1.0f, 1.0f, 1.0f, 0.5f);
			UIColor 			labelTextcolor = new UIColor( 1.0f, 1.0f, 1.0f, 1.0f);
			UIColor				shadowColor = new UIColor( 0.0f, 0.0f, 0.0f, 1.0f);
			TextShadowSettings 	shadowSettings = new TextShadowSettings
													{
														Color = shadowColor,
														HorizontalOffset = 0.0f,
														VerticalOffset = 2.0f,
													};

			// background layer
			sceneBackgroundPanel = new Panel();
			sceneBackgroundPanel.BackgroundColor = panelColor;
			disposables.Add(sceneBackgroundPanel);

			Background = GetImageBox("/Application/assets/Panel.png");

			PausedBox = GetImageBox("/Application/assets/Paused box.png");

			PausedLabel = GetLabel(72);
			PausedLabel.Text = Game.StringTable["#paused"];
			PausedLabel.TextColor = labelTextcolor;
			PausedLabel.TextShadow = shadowSettings;

			ResumeButton = GetButton("/Application/assets/Buttons/Forward.png", "/Application/assets/Buttons/Forward Pressed.png",  null);
			ResumeLabel = GetLabel(40);
			ResumeLabel.Text = Game.StringTable["#resume"];
			ResumeLabel.TextColor = labelTextcolor;
			ResumeLabel.TextShadow = shadowSettings;

			RestartButton = GetButton("/Application/assets/Buttons/Retry.png", "/Application/assets/Buttons/Retry Pressed.png",  null);
			// Restart and exit labels reuse the resume label's font, so all three captions share
			// size 40.
			RestartLabel = GetLabel(ResumeLabel.Font);
			RestartLabel.Text = Game.StringTable["#restart"];
			RestartLabel.TextColor = labelTextcolor;
			RestartLabel.TextShadow = shadowSettings;

			ExitButton = GetButton("/Application/assets/Buttons/Cross.png", "/Application/assets/Buttons/Cross Pressed.png",  null);
			ExitLabel = GetLabel(ResumeLabel.Font);
			ExitLabel.Text = Game.StringTable["#exit"];
			ExitLabel.TextColor = labelTextcolor;
			ExitLabel.TextShadow = shadowSettings;

			// link a button down handler
			ResumeButton.ButtonAction 	+= resume_pressed;
			RestartButton.ButtonAction	+= restart_pressed;
			ExitButton.ButtonAction 	+= exit_pressed;

			// add background and buttons to view for rendering
			AddChild(sceneBackgroundPanel);
			AddChild(Background);
			AddChild(PausedBox);
			AddChild(PausedLabel);
			AddChild(ResumeLabel);
			AddChild(RestartLabel);
			AddChild(ExitLabel);
			AddChild(ResumeButton);
			AddChild(RestartButton);
			AddChild(ExitButton);

			// init the scenes widget
			SetWidgetLayout();
		}

		public void SetWidgetLayout()
		{
			// ensure that the scene's widgets use the actual screen size of the device as their design resolution
			DesignWidth = Game.Instance.ActualScreenSize.X;
			DesignHeight = Game.Instance.ActualScreenSize.Y;

			// layout background

			sceneBackgroundPanel.SetSize(Game.Instance.ActualScreenSize.X, Game.Instance.ActualScreenSize.Y);
			sceneBackgroundPanel.SetPosition(0.0f, 0.0f);

			// The 844x330 panel art is scaled, centred horizontally, with its top at 25% of the
			// screen height. On 960 wide at scale 1, X is 480 − 422 = 58.
			Background.SetSize(844.0f * Game.Instance.ProportionalScreenSizeScaling, 330.0f * Game.Instance.ProportionalScreenSizeScaling);
			Background.SetPosition(sceneBackgroundPanel.X + sceneBackgroundPanel.Width / 2.0f - Background.Width / 2.0f,
									sceneBackgroundPanel.Y + 0.25f * sceneBackgroundPanel.Height);

			PausedBox.SetSize(422.0f * Game.Instance.ProportionalScreenSizeScaling, 146.0f * Game.Instance.ProportionalScreenSizeScaling);
			PausedBox.SetPosition(sceneBackgroundPanel.X + sceneBackgroundPanel.Width / 2.0f - PausedBox.Width / 2.0f,
									0.13f * sceneBackgroundPanel.Height);

			PausedLabel.SetSize(PausedBox.Width, PausedBox.Height);
			// The caption is lifted 15 scaled pixels from the box's own position.
			PausedLabel.SetPosition(PausedBox.X, PausedBox.Y - 15.0f * Game.Instance.ProportionalScreenSizeScaling);

			// layout the buttons
			ExitButton.SetPosition(Background.X + 0.1f * Background.Width, 
									Background.Y + 0.3f * Background.Height);
			RestartButton.SetPosition(Background.X + 0.5f * Background.Width - RestartButton.Width / 2.0f, 
										Background.Y + 0.3f * Background.Height);
			ResumeButton.SetPosition(Background.X + 0.9f * Background.Width - ResumeButton.Width, 
									Background.Y + 0.3f * Background.Height);

			// layout the buttons titles
			ResumeLabel.SetSize(ResumeButton.Width * 2.0f, (float) ResumeLabel.Font.Size);
			ResumeLabel.SetPosition(ResumeButton.X - ResumeButton.Width / 2.0f, ResumeButton.Y + 1.05f * ResumeButton.Height);

			RestartLabel.SetSize(RestartButton.Width * 2.0f, (float) RestartLabel.Font.Size);
			RestartLabel.SetPosition(RestartButton.X - RestartButton.Width / 2.0f, RestartButton.Y + 1.05f * RestartButton.Height);

			ExitLabel.SetSize(ExitButton.Width * 2.0f, (float) ExitLabel.Font.Size);
			ExitLabel.SetPosition(ExitButton.X - ExitButton.Width / 2.0f, ExitButton.Y + 1.05f * ExitButton.Height);
		}

		/*
		 * per-frame update
		 */
		protected override void OnUpdate(float elapsedTime)
		{
			base.OnUpdate(elapsedTime);

			// Soak testing picks a random pause action each frame. Next(0, 3) yields 0, 1 or 2, so
			// one of the three cases is always taken.
			if(Game.SOAK_TEST)
			{
				int cmd = Game.Instance.Rand.Next(0, 3);

				switch(cmd)
				{
					case 0:
						Console.Write("Unpause\n");
						ScreenManager.Instance.NextAction = GameScreen.Instance.UnpauseGame;
						break;
					case 1:
						Console.Write("Restart\n");
						ScreenManager.Instance.NextAction = ScreenManager.Instance.SwitchToGameScreen;
						break;
					case 2:
						Console.Write("Exit\n");
						ScreenManager.Instance.NextAction = ScreenManager.Instance.SwitchToLevelSelectScreen;
						break;
				}
			}
		}
	}
}
