/*
 * Shows the tutorial's frenzy explanation with an arrow pointing left, and advances to the final
 * tutorial message when the screen is tapped. A full-screen panel holds the tap detector. The
 * background, arrow and white-text label are laid out from the screen size and added after it with
 * touch response off. go_pressed plays a click and switches to the end scene. DeinitScene clears
 * the widget fields before the base teardown.
 */
using Sce.PlayStation.HighLevel.UI;
using Sce.PlayStation.HighLevel.GameEngine2D.Base;

namespace SamuraiBeatdown
{
	public class TutorialFrenzyScene : BaseScene
	{
		public static TutorialFrenzyScene Instance;

		Panel sceneBackgroundPanel;
		
		ImageBox Background;
		ImageBox Arrow;
		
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
					Background.SetSize(580.0f * Game.Instance.ProportionalScreenSizeScaling, 280.0f * Game.Instance.ProportionalScreenSizeScaling);
					// The panel is anchored from the left at 13% of the screen width and 20% of
					// the height, unlike the right-anchored panel of the combo step. For example,
					// a 960x544 screen gives (124.8, 108.8).
					Background.SetPosition(
						0.13f*Game.Instance.ActualScreenSize.X,
						0.2f*Game.Instance.ActualScreenSize.Y);
					Background.TouchResponse = false;
					
					// ARROW
					Arrow = GetImageBox("/Application/assets/Tutorial arrow LEFT.png");
					// The arrow keeps its image's own size; only its position is set, near the top
					// left at 12% by 7% of the screen.
					Arrow.SetPosition(
						0.12f*Game.Instance.ActualScreenSize.X,
						0.07f*Game.Instance.ActualScreenSize.Y);
					Arrow.TouchResponse = false;
					
					// TITLE
					Description = GetLabel(30);
					Description.Text = Game.StringTable["#tutorialfrenzytext"];
					Description.TextColor = normalColor;
					Description.SetSize(0.8f*Background.Width, Background.Height);
					Description.SetPosition(
						Background.X + Background.Width/2 - Description.Width/2,
						Background.Y);
					Description.TouchResponse = false;
					
					var sceneBackgroundTapDetector =  new TapGestureDetector();
					sceneBackgroundTapDetector.TapDetected += (object sender, TapEventArgs e) => {
						go_pressed();
					};
					sceneBackgroundPanel.AddGestureDetector(sceneBackgroundTapDetector);
				
				AddChild(sceneBackgroundPanel);
				AddChild(Background);
				AddChild(Arrow);
				AddChild(Description);
			}
		}
		
		public override void DeinitScene()
		{
			sceneBackgroundPanel = null;
			Background = null;
			Arrow = null;
			Description = null;
			base.DeinitScene();
		}
		
		void go_pressed()
		{
			UISoundEffectManager.Instance.PlayClick();
			ScreenManager.Instance.SwitchToTutorialEndScene();
		}
	}
}
