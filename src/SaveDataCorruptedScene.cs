/*
 * Shows a save-data error screen made of a full-screen tappable panel behind a centred panel
 * image, a message label and a tap prompt. InitScene builds and lays out the widgets, after which
 * SetMessage can append error detail to the message. A tap anywhere plays a click and switches to
 * the splash screen. DeinitScene drops the widget references before handing off to the base class.
 */
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Imaging;
using Sce.PlayStation.HighLevel.UI;

namespace SamuraiBeatdown
{
	public class SaveDataCorruptedScene : BaseScene
	{
		public static SaveDataCorruptedScene Instance;

		//Scene Background
		Panel sceneBackgroundPanel;

		// widgets
		ImageBox Background;
		Label Message;
		Label TapToContinue;

		public SaveDataCorruptedScene()
		{
		}

		public override void InitScene()
		{
			InitializeWidget();
		}

		/// <summary>
		/// Does nothing before InitScene has created Message. Otherwise the new detail replaces any
		/// earlier one, because the text is rebuilt from the '#badsave' string each time.
		/// </summary>
		public void SetMessage(string errorMessage)
		{
			if (Message != null)
				Message.Text = Game.StringTable["#badsave"] + " " + errorMessage;
		}

		public override void DeinitScene()
		{
			sceneBackgroundPanel = null;
			Background = null;
			Message = null;
			TapToContinue = null;

			base.DeinitScene();
		}

		/// <summary>
		/// Called from the background panel's tap detector.
		/// </summary>
		void tapped()
		{
			UISoundEffectManager.Instance.PlayClick();
			ScreenManager.Instance.SwitchToBeatnikSplashScreen();
		}

		private void InitializeWidget()
		{
			UIColor lightGray = new UIColor(1.0f, 1.0f, 1.0f, 0.5f);
			UIColor white = new UIColor(1.0f, 1.0f, 1.0f, 1.0f);
			UIColor black = new UIColor(0.0f, 0.0f, 0.0f, 1.0f);

			TextShadowSettings lightshadow = new TextShadowSettings()
			{
				Color = black,
				HorizontalOffset = 0.0f,
				VerticalOffset = 2.0f
			};

			sceneBackgroundPanel = new Panel();
			sceneBackgroundPanel.BackgroundColor = white;
			disposables.Add(sceneBackgroundPanel);

			Background = GetImageBox("/Application/assets/Panel.png");
			// The overlaid widgets ignore touch, so taps reach the background panel and its
			// detector.
			Background.TouchResponse = false;

			Message = GetLabel(25);
			Message.TextColor = white;
			Message.Text = Game.StringTable["#badsave"];
			Message.TouchResponse = false;

			TapToContinue = GetLabel(25);
			TapToContinue.TextColor = white;
			TapToContinue.Text = Game.StringTable["#taptostart"];
			TapToContinue.TouchResponse = false;

			var sceneBackgroundTapDetector = new TapGestureDetector();
			sceneBackgroundTapDetector.TapDetected += (object sender, TapEventArgs e) =>
			{
				tapped();
			};
			sceneBackgroundPanel.AddGestureDetector(sceneBackgroundTapDetector);

			// add children afterwards
			AddChild(sceneBackgroundPanel);
			// These are added after the tap-catching panel so they lie on top of it.
			AddChild(Background);
			AddChild(Message);
			AddChild(TapToContinue);

			SetWidgetLayout();
		}

		/// <summary>
		/// Uses the actual screen size as the design size and centres an 844x330 base-pixel panel
		/// image on the screen. The message takes 90% of the panel's width and 70% of its height,
		/// starting 5 below its top, and the prompt fills the remaining 30% beneath it: at scaling
		/// 1 they are 231 and 99 high.
		/// </summary>
		public void SetWidgetLayout()
		{
			DesignWidth = Game.Instance.ActualScreenSize.X;
			DesignHeight = Game.Instance.ActualScreenSize.Y;

			sceneBackgroundPanel.SetSize(Game.Instance.ActualScreenSize.X, Game.Instance.ActualScreenSize.Y);
			sceneBackgroundPanel.SetPosition(0, 0);

			Background.SetSize(844 * Game.Instance.ProportionalScreenSizeScaling,
				330 * Game.Instance.ProportionalScreenSizeScaling);
			Background.SetPosition(
				sceneBackgroundPanel.X + sceneBackgroundPanel.Width / 2 - Background.Width / 2,
				sceneBackgroundPanel.Y + sceneBackgroundPanel.Height / 2 - Background.Height / 2);

			Message.SetSize(0.9f * Background.Width, 0.7f * Background.Height);
			Message.SetPosition(Background.X + Background.Width / 2 - Message.Width / 2, Background.Y + 5);

			TapToContinue.SetSize(Message.Width, Background.Height - Message.Height);
			TapToContinue.SetPosition(Message.X, Message.Y + Message.Height);
		}
	}
}
