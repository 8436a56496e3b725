/*
 * Shows the opening tutorial message as two stacked text blocks on a centred panel, and starts the
 * playable tutorial when the screen is tapped. A full-screen panel carries the tap detector. The
 * background and both labels are added after it with touch response off, so taps fall through to
 * it. go_pressed plays a click and asks ScreenManager for the tutorial play scene. DeinitScene
 * clears all four widget fields before the base teardown.
 */
using Sce.PlayStation.HighLevel.UI;
using Sce.PlayStation.HighLevel.GameEngine2D.Base;

namespace SamuraiBeatdown
{
	public class TutorialIntroScene : BaseScene
	{
		public static TutorialIntroScene Instance;

		Panel sceneBackgroundPanel;
		
		ImageBox Background;
		
		Label Description;
		Label Description2;
		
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
					Background.SetSize(800.0f * Game.Instance.ProportionalScreenSizeScaling, 330.0f * Game.Instance.ProportionalScreenSizeScaling);
					Background.SetPosition(
						sceneBackgroundPanel.X + sceneBackgroundPanel.Width/2 - Background.Width/2,
						sceneBackgroundPanel.Y + sceneBackgroundPanel.Height/2 - Background.Height/2);
					Background.TouchResponse = false;
					// TITLE
					Description = GetLabel(30);
					Description.Text = Game.StringTable["#tutorialintrotext"];
					// The first label takes the top text band: 80% of the background width and 40%
					// of its height, starting 10% down. For a 330-high background it spans y
					// offsets 33 to 165.
					Description.SetSize(0.8f*Background.Width, 0.4f*Background.Height);
					Description.SetPosition(
						Background.X + Background.Width/2 - Description.Width/2,
						Background.Y + 0.1f*Background.Height);
					Description.TouchResponse = false;
					
					Description2 = GetLabel(30);
					Description2.Text = Game.StringTable["#tutorialintrotext2"];
					// The second label copies the first's size and sits directly under it.
					// Together the two bands cover 10% to 90% of the background height.
					Description2.SetSize(Description.Width, Description.Height);
					Description2.SetPosition(
						Description.X,
						Description.Y + Description.Height);
					Description2.TouchResponse = false;
					
					var sceneBackgroundTapDetector =  new TapGestureDetector();
					sceneBackgroundTapDetector.TapDetected += (object sender, TapEventArgs e) => {
						go_pressed();
					};
					sceneBackgroundPanel.AddGestureDetector(sceneBackgroundTapDetector);
				
				AddChild(sceneBackgroundPanel);
				AddChild(Background);
				AddChild(Description);
				AddChild(Description2);
			}
		}
		
		public override void DeinitScene()
		{
			sceneBackgroundPanel = null;
			Background = null;
			Description = null;
			Description2 = null;
			base.DeinitScene();
		}
		
		void go_pressed()
		{
			UISoundEffectManager.Instance.PlayClick();
			ScreenManager.Instance.SwitchToTutorialPlayScene();
		}
	}
}
