/*
 * Builds and drives the main menu. A red full-screen panel sits under a clipped panel of four
 * sunray copies, each turned a quarter turn from the last. A centred window image carries Options,
 * Play and Tutorial buttons with their labels, and a hidden translucent tutorial prompt sits above
 * everything. OnUpdate keeps turning the rays while the prompt is hidden. While SkipSplashScreens
 * is false, Play opens the prompt: the tick goes to the tutorial, and the cross saves game data
 * and goes to difficulty select. SetWidgetLayout places every widget relative to Background, so it
 * must run after all widgets exist.
 */
using System;

using Sce.PlayStation.HighLevel.UI;
using Sce.PlayStation.Core;

namespace SamuraiBeatdown
{
	
	public class MenuScene
		: BaseScene
	{
		
		public static MenuScene Instance;
		
		
		private Panel sceneBackgroundPanel;
		
		/// <summary>
		/// Angle in radians accumulated in OnUpdate. The four ray copies add 0, π/2, π and 3π/2 to
		/// it.
		/// </summary>
		private float m_rotation;
		/// <summary>
		/// Clipped container for the rays, sized to 99% of Background, so the turning images never
		/// show outside the window area.
		/// </summary>
		private Panel MovingBackgroundPanel;
		/// <summary>
		/// Four image boxes share one sunray image, and their quarter-turn offsets make them cover
		/// a full circle.
		/// </summary>
		private ImageBox MovingBackground;
		private ImageBox MovingBackground1;
		private ImageBox MovingBackground2;
		private ImageBox MovingBackground3;
		
		private ImageBox Background;

		private Button OptionsButton;
		private Label OptionsLabel;
		
		private Button PlayButton;
		private Label PlayLabel;
		
		private Button TutorialButton;
		private Label TutorialLabel;
		
		
		/// <summary>
		/// Overlay asking whether to play the tutorial first. Play shows it only while
		/// Game.Instance.SkipSplashScreens is false.
		/// </summary>
		private Panel TutorialQuestonPanel;

		/// <summary>
		/// Mirrors the overlay's visibility. It is only written through SetGotoTutorialVisible.
		/// </summary>
		bool m_suggestTut;
		
		public MenuScene()
		{
		}
		
		protected override void OnShowing()
		{
			base.OnShowing();
		}
		public override void InitScene()
		{
			if(!Initialised){
				base.InitScene();
				
				InitializeWidget();
				
			}
		}
		
		public override void DeinitScene()
		{
			// avoid memory leaks
			if(OptionsButton!=null){
				// Detaching handlers from the main buttons lets this scene's methods be released
				// once the buttons are dropped.
				OptionsButton.ButtonAction -= option_pressed;
			}
			if(TutorialButton!=null){
				TutorialButton.ButtonAction -= tutorial_pressed;
			}
			if(PlayButton!=null){
				PlayButton.ButtonAction -= play_pressed;
			}
			

			sceneBackgroundPanel = null;
			Background = null;
			
			// The null check covers a DeinitScene call made before InitializeWidget created the
			// panel.
			if(MovingBackgroundPanel!=null){
				// The ray images are taken out of their panel before the references to them are
				// cleared.
				MovingBackgroundPanel.RemoveChild(MovingBackground);
				MovingBackgroundPanel.RemoveChild(MovingBackground1);
				MovingBackgroundPanel.RemoveChild(MovingBackground2);
				MovingBackgroundPanel.RemoveChild(MovingBackground3);
			}
			MovingBackgroundPanel = null;
			MovingBackground = null;
			MovingBackground1 = null;
			MovingBackground2 = null;
			MovingBackground3 = null;
			
			
			OptionsButton = null;
			OptionsLabel = null;
			
			PlayButton = null;
			PlayLabel = null;
			
			TutorialButton = null;
			TutorialLabel = null;
			
			
			TutorialQuestonPanel = null;
			
			
			base.DeinitScene();
		}
		
		#region Methods

		private void InitializeWidget()
		{
			
			UIColor colorBlack = new UIColor(0.0f, 0.0f, 0.0f, 1.0f);
			UIColor colorWhite = new UIColor(1.0f, 1.0f, 1.0f, 1.0f);
			UIColor colorRed = new UIColor(59.0f/255.0f,0.0f/255.0f,0.0f/255.0f,1.0f);
			UIColor colorBlue = new UIColor(0.0f/255.0f,116.0f/255.0f,155.0f/255.0f,1.0f);
			UIColor colorTranslucentWhite = new UIColor(1.0f, 1.0f, 1.0f, 0.5f);

			TextShadowSettings shadowStuff = new TextShadowSettings(){Color = colorBlack, HorizontalOffset = 0.0f, VerticalOffset = 2.0f};
			
			
			sceneBackgroundPanel = new Panel();
			sceneBackgroundPanel.BackgroundColor = colorRed;
			disposables.Add(sceneBackgroundPanel);
		
			
			// Background is loaded first because the layout anchors nearly every other widget to
			// its position and size.
			Background = GetImageBox("/Application/assets/Menu BG window + logo.png");

			MovingBackground = GetImageBox("/Application/assets/sunrays corner.png");
			// The three copies reuse the first box's Image instead of loading the file again.
			MovingBackground1 = GetImageBox(MovingBackground.Image);
			MovingBackground2 = GetImageBox(MovingBackground.Image);
			MovingBackground3 = GetImageBox(MovingBackground.Image);

			m_rotation = 0.0f;
			
			MovingBackgroundPanel = new Panel();
			disposables.Add(MovingBackgroundPanel);
			MovingBackgroundPanel.Clip = true;
			
			MovingBackgroundPanel.AddChildLast(MovingBackground);
			MovingBackgroundPanel.AddChildLast(MovingBackground1);
			MovingBackgroundPanel.AddChildLast(MovingBackground2);
			MovingBackgroundPanel.AddChildLast(MovingBackground3);
			
			OptionsButton = GetButton("/Application/assets/Buttons/Options.png","/Application/assets/Buttons/Options Pressed.png");
			OptionsButton.ButtonAction += option_pressed;
			
			OptionsLabel = GetLabel(29);
			OptionsLabel.Text = Game.StringTable["#options"];
			OptionsLabel.TextColor = colorBlue;
			OptionsLabel.TextShadow = shadowStuff;
			
			PlayButton = GetButton("/Application/assets/Buttons/Play.png","/Application/assets/Buttons/Play Pressed.png");
			PlayButton.ButtonAction += play_pressed;

			// The value passed to GetLabel depends on whether Game.Instance.Language is "G" (65)
			// or not (70).
			PlayLabel = GetLabel((Game.Instance.Language == "G") ? 65 : 70);
			PlayLabel.Text = Game.StringTable["#play"];
			PlayLabel.TextColor = colorWhite;
			PlayLabel.TextShadow = shadowStuff;
			// The label covers the button's own bounds. With touch response off, presses over it
			// reach PlayButton underneath.
			PlayLabel.TouchResponse = false;
			
			TutorialButton = GetButton("/Application/assets/Buttons/Tutorial.png","/Application/assets/Buttons/Tutorial Pressed.png");
			TutorialButton.ButtonAction += tutorial_pressed;

			// TutorialLabel reuses OptionsLabel's font, so both side labels match.
			TutorialLabel = GetLabel(OptionsLabel.Font);
			TutorialLabel.Text = Game.StringTable["#tutorial"];
			TutorialLabel.TextColor = colorBlue;
			TutorialLabel.TextShadow = shadowStuff;
			
			TutorialQuestonPanel = new Panel();
			disposables.Add(TutorialQuestonPanel);
			TutorialQuestonPanel.BackgroundColor = colorTranslucentWhite;
			// The overlay spans the whole screen with white at half alpha over the menu.
			TutorialQuestonPanel.SetSize(Game.Instance.ActualScreenSize.X,Game.Instance.ActualScreenSize.Y);
			
			ImageBox PanelBox = GetImageBox("/Application/assets/Panel.png");
			// Centres PanelBox in the overlay. For example, a 960×544 overlay with a 600×300 box
			// gives position (180, 122).
			PanelBox.SetPosition(TutorialQuestonPanel.Width/2.0f-PanelBox.Width/2.0f,TutorialQuestonPanel.Height/2.0f-PanelBox.Height/2.0f);
				
			Label TutorialQuestonLabel = GetLabel(35);
			TutorialQuestonLabel.Text = Game.StringTable["#firsttimetutorial"];
			TutorialQuestonLabel.TextColor = colorWhite;
			TutorialQuestonLabel.TextShadow = shadowStuff;
			
			// The question text fills the top half of the box.
			TutorialQuestonLabel.SetSize(PanelBox.Width,PanelBox.Height/2.0f);
			TutorialQuestonLabel.SetPosition(PanelBox.X,PanelBox.Y);
			
			Button TutorialQuestonCancelButton = GetButton("/Application/assets/Buttons/Cross.png","/Application/assets/Buttons/Cross Pressed.png");
			Button TutorialQuestonConfirmButton = GetButton("/Application/assets/Buttons/Tick.png","/Application/assets/Buttons/Tick Pressed.png");
			// The cross leads to play_pressed_skip_tut, and the tick shares tutorial_pressed with
			// the main Tutorial button.
			TutorialQuestonCancelButton.ButtonAction += play_pressed_skip_tut;
			TutorialQuestonConfirmButton.ButtonAction += tutorial_pressed;
			
			// The cross sits 5% in from the box's left edge and 40% down. The tick's right edge
			// sits at 95% of the width, at the same Y.
			TutorialQuestonCancelButton.SetPosition(PanelBox.X+0.05f*PanelBox.Width,PanelBox.Y+0.4f*PanelBox.Height);
			TutorialQuestonConfirmButton.SetPosition(PanelBox.X+0.95f*PanelBox.Width-TutorialQuestonConfirmButton.Width,TutorialQuestonCancelButton.Y);
			
			
			TutorialQuestonPanel.AddChildLast(PanelBox);
			TutorialQuestonPanel.AddChildLast(TutorialQuestonLabel);
			TutorialQuestonPanel.AddChildLast(TutorialQuestonCancelButton);
			TutorialQuestonPanel.AddChildLast(TutorialQuestonConfirmButton);
			
			

			// Child order puts the rays above the red panel but below the window image. The
			// overlay is added last, so it sits above everything.
			AddChild(sceneBackgroundPanel);	
			AddChild(MovingBackgroundPanel);	
			AddChild(Background);	
			AddChild(OptionsButton);		
			AddChild(OptionsLabel);		

			AddChild(PlayButton);		
			AddChild(PlayLabel);	

			AddChild(TutorialButton);		
			AddChild(TutorialLabel);		

			AddChild(TutorialQuestonPanel);		

			// Hiding the overlay here also resets m_suggestTut to false.
			SetGotoTutorialVisible(false);

			SetWidgetLayout();
		}
		protected override void OnUpdate(float elapsedTime)
		{
			base.OnUpdate(elapsedTime);

			// Rotation pauses while the prompt is shown. The null check skips the rays once
			// DeinitScene has cleared them.
			if(MovingBackground!=null && !TutorialQuestonPanel.Visible){
				// The step is elapsedTime × 0.00015. For example, an elapsedTime of 1000 adds 0.15
				// radians.
				m_rotation += 150.0f*0.000001f*elapsedTime;
				
				MovingBackground.Transform3D = Matrix4.RotationXyz(0.0f,0.0f,m_rotation);
				MovingBackground1.Transform3D = Matrix4.RotationXyz(0.0f,0.0f,m_rotation+MathHelper.PiOver2);
				MovingBackground2.Transform3D = Matrix4.RotationXyz(0.0f,0.0f,m_rotation+MathHelper.Pi);
				MovingBackground3.Transform3D = Matrix4.RotationXyz(0.0f,0.0f,m_rotation+MathHelper.PiOver2*3);

				// With the MiddleCenter pivot set in layout, each copy's centre goes to half the
				// panel width and to the panel's Y plus 87% of its height. This is reapplied every
				// frame along with the new rotation.
				MovingBackground.SetPosition(MovingBackgroundPanel.Width/2.0f,MovingBackgroundPanel.Y+0.87f*MovingBackgroundPanel.Height);
				MovingBackground1.SetPosition(MovingBackgroundPanel.Width/2.0f,MovingBackgroundPanel.Y+0.87f*MovingBackgroundPanel.Height);
				MovingBackground2.SetPosition(MovingBackgroundPanel.Width/2.0f,MovingBackgroundPanel.Y+0.87f*MovingBackgroundPanel.Height);
				MovingBackground3.SetPosition(MovingBackgroundPanel.Width/2.0f,MovingBackgroundPanel.Y+0.87f*MovingBackgroundPanel.Height);
			}
			
			// In soak-test mode, the menu queues the switch to difficulty select on every update
			// without waiting for input.
			if(Game.SOAK_TEST){
				Console.Write("Menu screen\n");
				ScreenManager.Instance.NextAction = ScreenManager.Instance.SwitchToDifficultySelectScreen;
			}

		}

		/// <summary>
		/// Keeps the overlay's visibility and m_suggestTut in step. Play uses the flag to tell
		/// whether the prompt is already open.
		/// </summary>
		void SetGotoTutorialVisible(bool state){
			TutorialQuestonPanel.Visible = state;
			m_suggestTut = state;
		}
		
		public void SetWidgetLayout()
		{
			
			DesignWidth = Game.Instance.ActualScreenSize.X;
			DesignHeight = Game.Instance.ActualScreenSize.Y;

			sceneBackgroundPanel.SetSize(Game.Instance.ActualScreenSize.X, Game.Instance.ActualScreenSize.Y);
			sceneBackgroundPanel.SetPosition(0.0f, 0.0f);
			
			Background.SetPosition(Game.Instance.ActualScreenSize.X/2.0f-Background.Width/2.0f,Game.Instance.ActualScreenSize.Y/2.0f-Background.Height/2.0f);
			
			// The ray panel is 99% of Background's size and centred on it.
			MovingBackgroundPanel.SetSize(0.99f*Background.Width,0.99f*Background.Height);
			MovingBackgroundPanel.SetPosition(Background.X+Background.Width/2.0f-MovingBackgroundPanel.Width/2.0f,Background.Y+Background.Height/2.0f-MovingBackgroundPanel.Height/2.0f);
			
			// The MiddleCenter pivot makes each copy turn about its own centre and makes
			// SetPosition place that centre.
			MovingBackground.PivotType = PivotType.MiddleCenter;
			MovingBackground1.PivotType = PivotType.MiddleCenter;
			MovingBackground2.PivotType = PivotType.MiddleCenter;
			MovingBackground3.PivotType = PivotType.MiddleCenter;


			
			// These starting angles equal OnUpdate's offsets at a rotation of zero.
			MovingBackground.Transform3D = Matrix4.RotationXyz(0.0f,0.0f,0.0f);
			MovingBackground1.Transform3D = Matrix4.RotationXyz(0.0f,0.0f,MathHelper.PiOver2);
			MovingBackground2.Transform3D = Matrix4.RotationXyz(0.0f,0.0f,MathHelper.Pi);
			MovingBackground3.Transform3D = Matrix4.RotationXyz(0.0f,0.0f,MathHelper.PiOver2*3);

			MovingBackground.SetPosition(MovingBackgroundPanel.Width/2.0f,MovingBackgroundPanel.Y+0.87f*MovingBackgroundPanel.Height);
			MovingBackground1.SetPosition(MovingBackgroundPanel.Width/2.0f,MovingBackgroundPanel.Y+0.87f*MovingBackgroundPanel.Height);
			MovingBackground2.SetPosition(MovingBackgroundPanel.Width/2.0f,MovingBackgroundPanel.Y+0.87f*MovingBackgroundPanel.Height);
			MovingBackground3.SetPosition(MovingBackgroundPanel.Width/2.0f,MovingBackgroundPanel.Y+0.87f*MovingBackgroundPanel.Height);
			
			
			// Options sits 15% across Background and 64.5% down.
			OptionsButton.SetPosition(Background.X+0.15f*Background.Width,Background.Y+0.645f*Background.Height);

			OptionsLabel.SetSize(OptionsButton.Width*2.0f,OptionsLabel.Font.Size);
			// The label, twice the button's width, is centred on the button and overlaps its
			// bottom edge by 40% of the label's height.
			OptionsLabel.SetPosition(OptionsButton.X+OptionsButton.Width/2.0f-OptionsLabel.Width/2.0f,OptionsButton.Y+OptionsButton.Height-0.4f*OptionsLabel.Height);

			// Play is centred horizontally, 59% down Background.
			PlayButton.SetPosition(Background.X+0.5f*Background.Width-PlayButton.Width/2.0f,Background.Y+0.59f*Background.Height);

			PlayLabel.SetSize(PlayButton.Width,PlayButton.Height);
			// The label covers the button, raised by 8% of its height.
			PlayLabel.SetPosition(PlayButton.X,PlayButton.Y-0.08f*PlayButton.Height);


			// The Tutorial button's right edge sits at 85% of the width, mirroring Options at 15%,
			// and shares its Y.
			TutorialButton.SetPosition(Background.X+0.85f*Background.Width-TutorialButton.Width,OptionsButton.Y);

			TutorialLabel.SetSize(TutorialButton.Width*2.0f,TutorialLabel.Font.Size);
			// Shifting left by half the button width centres a label twice the button's width
			// under the button. The label shares OptionsLabel's Y.
			TutorialLabel.SetPosition(TutorialButton.X-TutorialButton.Width/2.0f,OptionsLabel.Y);

		}
		/// <summary>
		/// Closes the prompt and saves game data. It switches to difficulty select only when
		/// SkipSplashScreens was false, setting it true first. If the flag is already true, only
		/// the prompt closes.
		/// </summary>
		private void play_pressed_skip_tut(object sender, TouchEventArgs e){
			UISoundEffectManager.Instance.PlayBackClick();
			SetGotoTutorialVisible(false);
			GameDataWriter.Write(Game.Instance.GameData);
			if(Game.Instance.SkipSplashScreens==false){
				Game.Instance.SkipSplashScreens = true;
				ScreenManager.Instance.SwitchToDifficultySelectScreen();
			}
		}


		/// <summary>
		/// With SkipSplashScreens true, Play goes straight to difficulty select. With it false and
		/// the prompt hidden, it opens the prompt and returns. With it false and the prompt open,
		/// it does nothing.
		/// </summary>
		private void play_pressed(object sender, TouchEventArgs e){
			UISoundEffectManager.Instance.PlayClick();
			if(Game.Instance.SkipSplashScreens == false){
				if(!m_suggestTut){
					SetGotoTutorialVisible(true);
					return;
				}
			}else{
				ScreenManager.Instance.SwitchToDifficultySelectScreen();
			}
		}
		/// <summary>
		/// Saves game data, closes the prompt and sets SkipSplashScreens, so later Play presses go
		/// straight to difficulty select. Then it opens the tutorial.
		/// </summary>
		private void tutorial_pressed(object sender, TouchEventArgs e){
			UISoundEffectManager.Instance.PlayClick();
			GameDataWriter.Write(Game.Instance.GameData);
			SetGotoTutorialVisible(false);
			Game.Instance.SkipSplashScreens = true;
			ScreenManager.Instance.SwitchToTutorialScene();
		}
		private void option_pressed(object sender, TouchEventArgs e){
			UISoundEffectManager.Instance.PlayClick();
			ScreenManager.Instance.SwitchToOptionsScene();
		}
		#endregion		
		
	}
}
