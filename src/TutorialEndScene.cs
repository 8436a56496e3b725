/*
 * Shows the closing tutorial message centred on screen and returns to the main menu when the
 * player taps anywhere. InitScene builds a full-screen tap panel, then a centred background and a
 * label sized from it. Both are set not to respond to touch, so taps reach the panel underneath.
 * The exit handler renders one frame without the message and restores its visibility for later
 * use. It then resets the current level and difficulty to 0 before switching to the menu.
 */
using Sce.PlayStation.HighLevel.UI;
using Sce.PlayStation.HighLevel.GameEngine2D.Base;

namespace SamuraiBeatdown
{
	public class TutorialEndScene : BaseScene
	{
		public static TutorialEndScene Instance;

		Panel sceneBackgroundPanel;
		
		ImageBox Background;
		
		Label Description;
		
		public override void InitScene()
		{
			if(!Initialised)
			{
				base.InitScene();
				
				var normalPressColor = new UIColor(1.0f, 1.0f, 1.0f, 0.5f);
				var normalColor = new UIColor(1.0f, 1.0f, 1.0f, 1.0f);
				var shadowColor = new UIColor(0.0f, 0.0f, 0.0f, 1.0f);
				
				TextShadowSettings textShadow = new TextShadowSettings();
				textShadow.Color = shadowColor;
				textShadow.HorizontalOffset = 0.0f;
				textShadow.VerticalOffset = 2.0f;
				
				DesignWidth = Game.Instance.ActualScreenSize.X;
				DesignHeight = Game.Instance.ActualScreenSize.Y;
	            
				// create a panel that covers the screen that has the tap detector
					sceneBackgroundPanel = new Panel();
					disposables.Add(sceneBackgroundPanel);
					sceneBackgroundPanel.SetSize(Game.Instance.ActualScreenSize.X, Game.Instance.ActualScreenSize.Y);
					sceneBackgroundPanel.SetPosition(0, 0);
					
					// BACKGROUND
					Background = GetImageBox("/Application/assets/Panel.png");
					Background.SetSize(750.0f * Game.Instance.ProportionalScreenSizeScaling, 280.0f * Game.Instance.ProportionalScreenSizeScaling);
					// Centres the panel on the full-screen panel. On a 960x544 screen at scaling
					// 1, the 750x280 panel lands at (105, 132).
					Background.SetPosition(
						sceneBackgroundPanel.X + sceneBackgroundPanel.Width/2 - Background.Width/2,
						sceneBackgroundPanel.Y + sceneBackgroundPanel.Height/2 - Background.Height/2);
					Background.TouchResponse = false;
					
					// TITLE
					Description = GetLabel(35);
					Description.Text = Game.StringTable["#endtutorialtext"];
					Description.SetSize(0.8f*Background.Width, Background.Height);
					Description.SetPosition(
						Background.X + Background.Width/2 - Description.Width/2,
						Background.Y);
					Description.TouchResponse = false;
					
					var sceneBackgroundTapDetector =  new TapGestureDetector();
					sceneBackgroundTapDetector.TapDetected += (object sender, TapEventArgs e) => {
						exit_pressed();
					};
					sceneBackgroundPanel.AddGestureDetector(sceneBackgroundTapDetector);
				
				AddChild(sceneBackgroundPanel);
				AddChild(Background);
				AddChild(Description);
			}
		}
		
		public override void DeinitScene()
		{
			sceneBackgroundPanel = null;
			Background = null;
			Description = null;
			base.DeinitScene();
		}
		
		void exit_pressed()
		{
			UISoundEffectManager.Instance.PlayBackClick();
			// Hiding both widgets before QuickRender draws a frame without the message. They are
			// made visible again straight after, so the text shows the next time the scene is
			// opened.
			Background.Visible = false;
			Description.Visible = false;
			ScreenManager.QuickRender();
			Background.Visible = true;
			Description.Visible = true;
			// Undoes the level 5 and difficulty 2 that TutorialScreen sets for the tutorial run.
			Game.Instance.CurrentLevel = 0;
			Game.Instance.CurrentDifficulty = 0;
			ScreenManager.Instance.SwitchToMenuScreen();
		}
	}
}
