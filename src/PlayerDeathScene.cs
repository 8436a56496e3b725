using System;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Environment;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.HighLevel.UI;

namespace SamuraiBeatdown
{
	/// <summary>
	/// Game-over overlay over the game screen; retry restarts play, back returns to level select.
	/// </summary>
	public class PlayerDeathScene : BaseScene
	{
	
		/*
		 * UI widgets
		 */
		public static	PlayerDeathScene			Instance;

		// scene background and label widget
		private 		Panel						sceneBackgroundPanel;
		private			ImageBox					Background;
		private			ImageBox					GameOverBox;
		private			Label						GameOverLabel;

		// back button widget
		private Button								BackButton;

		// replay button widget
		private Button								ReplayButton;

		// back widget
		private	Label								BackLabel;

		// replay widget
		private	Label								ReplayLabel;


		/*
		 * gameplay state
		 */
		private float								m_currentTime;

		/*
		 * constructor and intialiser
		 */
		public PlayerDeathScene() 
		{
		}

		/// <summary>
		/// Widgets are built only while Initialised is false; every call resets the timer, so each
		/// death counts from zero.
		/// </summary>
		public override void InitScene()
		{
			// init BaseScene common scene state
			if (Initialised == false)
			{
				// init UI components
				base.InitScene();
				InitializeWidget();
			}

			m_currentTime = 0.0f;
		}

		// per-frame update
		protected override void OnUpdate(float elapsedTime)
		{
			base.OnUpdate(elapsedTime);
			m_currentTime += elapsedTime;

			// Rand.Next(0, 2) yields 0 or 1, so every soak-test frame queues one of the two exits;
			// NextAction runs it from ScreenManager.Update.
			if(Game.SOAK_TEST)
			{
				Console.Write("Died\n");
				int cmd = Game.Instance.Rand.Next(0, 2);

				switch(cmd)
				{
					case 0:
						Console.Write("Replay\n");
						ScreenManager.Instance.NextAction = ScreenManager.Instance.SwitchToGameScreen;
						break;
					case 1:
						Console.Write("Exit\n");
						ScreenManager.Instance.NextAction = ScreenManager.Instance.SwitchToLevelSelectScreen;
						break;
				}
			}
		}

		public override void DeinitScene()
		{
			// release UI owned resources
			sceneBackgroundPanel = null;
			Background = null;
			GameOverBox = null;
			GameOverLabel = null;
			BackButton = null;
			ReplayButton = null;
			BackLabel = null;
			ReplayLabel = null;

			// deinit the base UI resources
			base.DeinitScene();
		}

		/*
		 * UI event handlers
		 */
		// retry
		private void replay_pressed( object sender, TouchEventArgs e)
		{
			// play navigational sound!
			UISoundEffectManager.Instance.PlayClick();

			// switch to gameplay
			ScreenManager.Instance.SwitchToGameScreen();
		}

		// back
		private void back_pressed( object sender, TouchEventArgs e)
		{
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
			// asset specified in the psd is based on 960x544 screen so all values are scaled relative to this
			// screen width and height

			// background layer
			UIColor				shadowColor = new UIColor( 0.0f, 0.0f, 0.0f, 1.0f);
			UIColor				panelColor = new UIColor( 1.0f, 1.0f, 1.0f, 0.5f);			// half alpha white

			UIColor 			labelTextcolor = new UIColor( 1.0f, 1.0f, 1.0f, 1.0f);
			UIColor				gameOverTextcolor = new UIColor( 0.231373f, 0.0f, 0.0f, 1.0f);
			TextShadowSettings 	shadowSettings = new TextShadowSettings
													{
														Color = shadowColor,
														HorizontalOffset = 0.0f,
														VerticalOffset = 2.0f,
													};

			sceneBackgroundPanel = new Panel();
			sceneBackgroundPanel.BackgroundColor = panelColor;
			disposables.Add(sceneBackgroundPanel);

			//  Panel graphic
			Background = GetImageBox( "/Application/assets/Game over panel.png");
			GameOverBox = GetImageBox( "/Application/assets/Game Over box.png");
				
			// Title font size by language code: 58 for "S", 55 for "I", 68 otherwise.
			GameOverLabel = GetLabel(Game.Instance.Language == "S" ? 58 : Game.Instance.Language == "I" ? 55 : 68);
			GameOverLabel.Text = Game.StringTable["#gameover"];
			GameOverLabel.TextColor = labelTextcolor;
			GameOverLabel.TextShadow = shadowSettings;
			
			BackButton = GetButton("/Application/assets/Buttons/Cross.png", "/Application/assets/Buttons/Cross Pressed.png",  null);
			BackLabel = GetLabel(40);
			BackLabel.Text = Game.StringTable["#menu"];
			BackLabel.TextColor = labelTextcolor;
			BackLabel.TextShadow = shadowSettings;

			ReplayButton = GetButton("/Application/assets/Buttons/Retry.png", "/Application/assets/Buttons/Retry Pressed.png",  null);
			// Sharing BackLabel's font keeps both captions the same size.
			ReplayLabel = GetLabel(BackLabel.Font);
			ReplayLabel.Text = Game.StringTable["#retry"];
			ReplayLabel.TextColor = labelTextcolor;
			ReplayLabel.TextShadow = shadowSettings;

			// link a button down handler
			ReplayButton.ButtonAction 	+= replay_pressed;
			BackButton.ButtonAction 	+= back_pressed;
			
			// add background and buttons to view for rendering
			AddChild(sceneBackgroundPanel);
			AddChild(Background);
			AddChild(GameOverBox);
			AddChild(GameOverLabel);
			AddChild(ReplayLabel);
			AddChild(BackLabel);
			// Buttons are added after the labels so they draw over them where they overlap.
			AddChild(ReplayButton);
			AddChild(BackButton);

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

			// Centred horizontally, top at a quarter of screen height: on 960x544 a 600-wide panel
			// lands at (180, 136).
			Background.SetPosition(sceneBackgroundPanel.X + sceneBackgroundPanel.Width / 2.0f - Background.Width / 2.0f,
									0.25f * sceneBackgroundPanel.Height);

			// Centred on the panel and raised by 40% of its height, so its lower 60% overlaps the
			// panel's top edge.
			GameOverBox.SetPosition(Background.X + Background.Width / 2.0f - GameOverBox.Width / 2.0f,
									Background.Y - 0.4f * GameOverBox.Height);
			
			GameOverLabel.SetSize(GameOverBox.Width, GameOverBox.Height);
			GameOverLabel.SetPosition(GameOverBox.X, GameOverBox.Y - 15.0f * Game.Instance.ProportionalScreenSizeScaling);

			// layout the buttons
			ReplayButton.SetPosition(Background.X + 0.85f * Background.Width - ReplayButton.Width, 
										Background.Y + 0.32f * Background.Height);
			// Replay's right edge is at 85% of the panel width, Back's left edge at 15%, both 32%
			// down.
			BackButton.SetPosition(Background.X + 0.15f * Background.Width, 
									ReplayButton.Y);

			// layout the buttons titles
			BackLabel.SetSize(BackButton.Width * 2.0f, (float)(BackLabel.Font.Size + 5));
			// Twice a button's width and shifted left by half a button, so the caption is centred
			// under it.
			BackLabel.SetPosition(BackButton.X - BackButton.Width / 2.0f, BackButton.Y + BackButton.Height);

			ReplayLabel.SetSize(BackLabel.Width, BackLabel.Height);
			ReplayLabel.SetPosition(ReplayButton.X - ReplayButton.Width / 2.0f, BackLabel.Y);
		}
	}
}
