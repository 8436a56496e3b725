/*
 * Builds and runs the difficulty choice screen. InitScene creates the widgets once, and
 * DeinitScene unhooks the button handlers and drops every widget reference so a later InitScene
 * can rebuild them. A solid full-screen panel sits behind a centred window image, and inside the
 * window a clipping panel holds four copies of one sunray image that OnUpdate keeps turning. The
 * three difficulty buttons all lead to difficulty_pressed, which stores an index in
 * Game.Instance.CurrentDifficulty and opens level select, while Back returns to the menu. In soak
 * test mode OnUpdate queues one of these exits at random.
 */
using System;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Input;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.HighLevel.UI;

namespace SamuraiBeatdown
{
	public class DifficultySelectScene : BaseScene
	{
		public static DifficultySelectScene Instance = null;
		
		/// <summary>
		/// Solid full-screen panel, added to the scene first so it lies beneath every other widget.
		/// </summary>
		Panel sceneBackgroundPanel;
		
		public DifficultySelectScene ()
		{
		}
		
		public override void InitScene()
		{
			// Building only when not yet initialised keeps a repeated call from adding a second
			// set of widgets and a second subscription of each handler.
			if (!Initialised)
			{
				base.InitScene();
				InitializeWidget();
			}
		}
		
		public override void DeinitScene()
		{
			// Handlers are detached before the references are cleared, and the null checks let
			// this run on a scene whose widgets were never built.
			if (EasyButton != null)
			{
				EasyButton.ButtonAction -= easy_pressed;
			}
			if (MediumButton != null)
			{
				MediumButton.ButtonAction -= medium_pressed;
			}
			if (HardButton != null)
			{
				HardButton.ButtonAction -= hard_pressed;
			}
			
			if (BackButton != null)
			{
				BackButton.ButtonAction -= back_pressed;
			}
			
			sceneBackgroundPanel = null;
			
			Background = null;
			// The four sunray images are taken out of their panel before all fields are nulled,
			// and base.DeinitScene runs last.
			if (MovingBackgroundPanel != null)
			{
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
			EasyButton = null;
			MediumButton = null;
			HardButton = null;
			EasyLabel = null;
			MediumLabel = null;
			HardLabel = null;
			BackButton = null;
			
			base.DeinitScene();
		}
		
		private Panel MovingBackgroundPanel;
		private ImageBox MovingBackground, MovingBackground1, MovingBackground2, MovingBackground3;
		private ImageBox Background;
		private Button EasyButton, MediumButton, HardButton;
		private Label EasyLabel, MediumLabel, HardLabel;
		private Button BackButton;
		
		/// <summary>
		/// Accumulated sunray angle in radians, reset to zero on each build and advanced in
		/// OnUpdate.
		/// </summary>
		private float m_rotation;
		
		void InitializeWidget ()
		{
			UIColor blackColor = new UIColor(0.0f, 0.0f, 0.0f, 1.0f);
			UIColor whiteColor = new UIColor(1.0f, 1.0f, 1.0f, 1.0f);
			UIColor sceneBackgroundColor = new UIColor(0.23137255f, 0.0f, 0.0f, 1.0f);
			UIColor brownTextColor = new UIColor(0.50980395f, 0.03921569f, 0.0f, 1.0f);
			UIColor grayColor = new UIColor(0.5f, 0.5f, 0.5f, 1.0f);
			TextShadowSettings darkShadow = new TextShadowSettings{Color = blackColor, HorizontalOffset = 0.0f, VerticalOffset = 2.0f};
	
			// The design size is set to the actual screen size, which matches the screen
			// coordinates every position below is computed in.
			DesignWidth = Game.Instance.ActualScreenSize.X;
			DesignHeight = Game.Instance.ActualScreenSize.Y;
			sceneBackgroundPanel = new Panel();
			disposables.Add (sceneBackgroundPanel);
			
			sceneBackgroundPanel.BackgroundColor = sceneBackgroundColor;
			sceneBackgroundPanel.SetSize(Game.Instance.ActualScreenSize.X, Game.Instance.ActualScreenSize.Y);
			sceneBackgroundPanel.SetPosition(0.0f, 0.0f);
			
			Background = GetImageBox("/Application/assets/Menu BG + window.png");
			
			MovingBackground = GetImageBox("/Application/assets/sunrays corner.png");
			// The three extra sunray boxes are built from the first box's Image rather than from
			// the file path again.
			MovingBackground1 = GetImageBox(MovingBackground.Image);
			MovingBackground2 = GetImageBox(MovingBackground.Image);
			MovingBackground3 = GetImageBox(MovingBackground.Image);
			
			m_rotation = 0.0f;
			MovingBackgroundPanel = new Panel();
			disposables.Add (MovingBackgroundPanel);
			
			// Clipping cuts the rotating rays off at the panel edge. The panel is 99% of the
			// window and centred on it, so an 800x480 window gives a 792x475.2 panel inset by 4
			// and 2.4.
			MovingBackgroundPanel.Clip = true;
			MovingBackgroundPanel.AddChildLast(MovingBackground);
			MovingBackgroundPanel.AddChildLast(MovingBackground1);
			MovingBackgroundPanel.AddChildLast(MovingBackground2);
			MovingBackgroundPanel.AddChildLast(MovingBackground3);
			
			Background.SetPosition(Game.Instance.ActualScreenSize.X/2 - Background.Width/2,
				Game.Instance.ActualScreenSize.Y/2 - Background.Height/2);
			
			MovingBackgroundPanel.SetSize(0.99f*Background.Width, 0.99f*Background.Height);
			MovingBackgroundPanel.SetPosition(Background.X + Background.Width/2 - MovingBackgroundPanel.Width/2,
				Background.Y + Background.Height/2 - MovingBackgroundPanel.Height/2);
			
			// With a middle-centre pivot, the position set below is the image centre, and the
			// rotation turns about that point.
			MovingBackground.PivotType = PivotType.MiddleCenter;
			MovingBackground1.PivotType = PivotType.MiddleCenter;
			MovingBackground2.PivotType = PivotType.MiddleCenter;
			MovingBackground3.PivotType = PivotType.MiddleCenter;
			
			// The copies start a quarter turn apart (0, π/2, π, 3π/2), and OnUpdate keeps these
			// same offsets on top of m_rotation.
			MovingBackground.Transform3D = Matrix4.RotationXyz(0.0f, 0.0f, 0.0f);
			MovingBackground1.Transform3D = Matrix4.RotationXyz(0.0f, 0.0f, 0.5f*(float)Math.PI);
			MovingBackground2.Transform3D = Matrix4.RotationXyz(0.0f, 0.0f, 1.0f*(float)Math.PI);
			MovingBackground3.Transform3D = Matrix4.RotationXyz(0.0f, 0.0f, 1.5f*(float)Math.PI);
			
			// All four copies share one centre: the panel's horizontal middle, at panel Y plus
			// 0.87 of the panel height.
			MovingBackground.SetPosition(MovingBackgroundPanel.Width/2,
				MovingBackgroundPanel.Y + 0.87f*MovingBackgroundPanel.Height);
			MovingBackground1.SetPosition(MovingBackgroundPanel.Width/2,
				MovingBackgroundPanel.Y + 0.87f*MovingBackgroundPanel.Height);
			MovingBackground2.SetPosition(MovingBackgroundPanel.Width/2,
				MovingBackgroundPanel.Y + 0.87f*MovingBackgroundPanel.Height);
			MovingBackground3.SetPosition(MovingBackgroundPanel.Width/2,
				MovingBackgroundPanel.Y + 0.87f*MovingBackgroundPanel.Height);
			
			EasyButton = GetButton("/Application/assets/Buttons/Easy.png", "/Application/assets/Buttons/Easy Pressed.png");
			// Easy sits 15% across and 10% down the window, and its Y is the row used by Medium
			// and Hard.
			EasyButton.SetPosition(Background.X + 0.15f*Background.Width,
				Background.Y + 0.1f*Background.Height);
			EasyButton.ButtonAction += easy_pressed;
			
			EasyLabel = GetLabel(38);
			EasyLabel.Text = Game.StringTable["#easy"];
			EasyLabel.TextColor = brownTextColor;
			EasyLabel.TextShadow = darkShadow;
			// The label is twice the button width and starts half a button to its left, so its
			// centre lines up with the button's. A button at x=200 with width 100 gives a label
			// from 150 to 350, centred on 250.
			EasyLabel.SetSize(2.0f*EasyButton.Width, EasyLabel.Font.Size);
			EasyLabel.SetPosition(EasyButton.X - EasyButton.Width/2, 
				EasyButton.Y + 1.08f*EasyButton.Height - EasyLabel.Height/2 + 3*Game.Instance.ProportionalScreenSizeScaling);
			
			MediumButton = GetButton("/Application/assets/Buttons/Medium.png", "/Application/assets/Buttons/Medium Pressed.png");
			// Medium is centred on the screen horizontally, on Easy's row.
			MediumButton.SetPosition(Game.Instance.ActualScreenSize.X/2 - MediumButton.Width/2,
				EasyButton.Y);
			MediumButton.ButtonAction += medium_pressed;
			
			// Medium and Hard reuse Easy's label font and Easy's label Y, so the three captions
			// line up.
			MediumLabel = GetLabel(EasyLabel.Font);
			MediumLabel.Text = Game.StringTable["#medium"];
			MediumLabel.TextColor = brownTextColor;
			MediumLabel.TextShadow = darkShadow;
			MediumLabel.SetSize(2.0f*MediumButton.Width, MediumLabel.Font.Size);
			MediumLabel.SetPosition(MediumButton.X - MediumButton.Width/2, EasyLabel.Y);
			
			HardButton = GetButton("/Application/assets/Buttons/Hard.png", "/Application/assets/Buttons/Hard Pressed.png");
			HardButton.ButtonAction += hard_pressed;
			// Hard's right edge sits at 85% of the window width, mirroring Easy's 15% left edge.
			HardButton.SetPosition(Background.X + 0.85f*Background.Width - HardButton.Width,
				EasyButton.Y);
			
			HardLabel = GetLabel(EasyLabel.Font);
			HardLabel.Text = Game.StringTable["#hard"];
			HardLabel.TextColor = brownTextColor;
			HardLabel.TextShadow = darkShadow;
			HardLabel.SetSize(2.0f*HardButton.Width, HardLabel.Font.Size);
			HardLabel.SetPosition(HardButton.X - HardButton.Width/2, EasyLabel.Y);
			
			BackButton = GetButton("/Application/assets/Buttons/Back.png", "/Application/assets/Buttons/Back Pressed.png");
			// Back sits under Easy's column, 64.5% of the way down the window.
			BackButton.SetPosition(Background.X + 0.15f*Background.Width,
				Background.Y + 0.645f*Background.Height);
			BackButton.ButtonAction += back_pressed;
			
			// The order of the AddChild calls sets the layering: background, rays, window, then
			// buttons and labels.
			AddChild(sceneBackgroundPanel);
			AddChild(MovingBackgroundPanel);
			
			AddChild(Background);
			AddChild(EasyButton);
			AddChild(MediumButton);
			AddChild(HardButton);
			
			AddChild(EasyLabel);
			AddChild(MediumLabel);
			AddChild(HardLabel);
			AddChild(BackButton);
		}
		
		private void back_pressed(object sender, TouchEventArgs e)
		{
			UISoundEffectManager.Instance.PlayBackClick();
			ScreenManager.Instance.SwitchToMenuScreen();
		}
		
		private void easy_pressed(object sender, TouchEventArgs e)
		{
			// Easy, Medium and Hard map to indices 0, 1 and 2.
			difficulty_pressed(0);
		}
		
		private void medium_pressed(object sender, TouchEventArgs e)
		{
			difficulty_pressed(1);
		}
		
		private void hard_pressed(object sender, TouchEventArgs e)
		{
			difficulty_pressed(2);
		}
		
		/// <summary>
		/// Plays the click, stores the index for later screens to read, then switches to level
		/// select.
		/// </summary>
		private void difficulty_pressed(int difficulty)
		{
			UISoundEffectManager.Instance.PlayClick();
			Game.Instance.CurrentDifficulty = difficulty;
			ScreenManager.Instance.SwitchToLevelSelectScreen();
		}
		
		protected override void OnUpdate(float elapsedTime)
		{
			base.OnUpdate(elapsedTime);
			
			// The angle grows by 0.00015 radians per unit of elapsedTime, so a full turn (2π)
			// takes about 41,888 units.
			m_rotation += 0.00015f*elapsedTime;
			MovingBackground.Transform3D = Matrix4.RotationXyz(0.0f, 0.0f, m_rotation);
			MovingBackground1.Transform3D = Matrix4.RotationXyz(0.0f, 0.0f, m_rotation + 0.5f*(float)Math.PI);
			MovingBackground2.Transform3D = Matrix4.RotationXyz(0.0f, 0.0f, m_rotation + 1.0f*(float)Math.PI);
			MovingBackground3.Transform3D = Matrix4.RotationXyz(0.0f, 0.0f, m_rotation + 1.5f*(float)Math.PI);
			
			// Each update reapplies the same centre along with the new rotation.
			MovingBackground.SetPosition(MovingBackgroundPanel.Width/2,
				MovingBackgroundPanel.Y + 0.87f*MovingBackgroundPanel.Height);
			MovingBackground1.SetPosition(MovingBackgroundPanel.Width/2,
				MovingBackgroundPanel.Y + 0.87f*MovingBackgroundPanel.Height);
			MovingBackground2.SetPosition(MovingBackgroundPanel.Width/2,
				MovingBackgroundPanel.Y + 0.87f*MovingBackgroundPanel.Height);
			MovingBackground3.SetPosition(MovingBackgroundPanel.Width/2,
				MovingBackgroundPanel.Y + 0.87f*MovingBackgroundPanel.Height);
			
			// In soak test mode there is a one in ten chance (Next(0,10)==0) of queuing a return
			// to the menu. Otherwise a random difficulty in [0, NUM_DIFFICULTIES) is stored and
			// level select is queued, in both cases through NextAction rather than by switching
			// here.
			if (Game.SOAK_TEST)
			{
				System.Console.Write ("Difficulty select screen\n");
				
				if (Game.Instance.Rand.Next (0, 10) == 0)
				{
					ScreenManager.Instance.NextAction = ScreenManager.Instance.SwitchToMenuScreen;
					return;
				}
				
				Game.Instance.CurrentDifficulty = Game.Instance.Rand.Next (0, Game.NUM_DIFFICULTIES);
				ScreenManager.Instance.NextAction = ScreenManager.Instance.SwitchToLevelSelectScreen;
			}
		}
	}
}
