/*
 * Drives the level-select screen: a one-time widget build lays out the sun rays, difficulty
 * banner, paged level list, medal/score box and Back/Continue buttons relative to a centred
 * background image. Swiping pages reports the new page through PageChangedEvent, which sets
 * Game.Instance.CurrentLevel and refreshes the score, medals and Continue state from saved game
 * data. Continue plays a sound and locks input, and OnUpdate, which also spins the rays every
 * frame, waits for that sound to end before queueing the game screen. Under Game.SOAK_TEST,
 * OnUpdate instead picks random screens, levels and difficulties.
 */
using System;

using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.HighLevel.GameEngine2D.Base;
using Sce.PlayStation.HighLevel.UI;

namespace SamuraiBeatdown
{
	public class LevelSelectScene : BaseScene
	{
		/// <summary>
		/// Static slot for a scene instance; nothing in this class assigns it.
		/// </summary>
		public static LevelSelectScene Instance;
		
		private Panel sceneBackgroundPanel;
	
		/// <summary>
		/// Shared rotation angle, in radians, of the four sun-ray images; OnUpdate grows it each
		/// frame.
		/// </summary>
		private float m_rotation;
		
		private Panel MovingBackgroundPanel;
		private ImageBox MovingBackground, MovingBackground1, MovingBackground2, MovingBackground3;
		
		private ImageBox Background;
		
		private ImageBox EasyDifficultyFlash, MediumDifficultyFlash, HardDifficultyFlash;
		
		private ImageBox DifficultyBackground;
		private Label DifficultyLabel;
		
		private MyPagePanel LevelSelectPanel;

		private Button MedalBox;
		private Label ScoreNameLabel;
		private Label ScoreLabel;
		private ImageBox Medal1, Medal2, Medal3;
		
		private Button BackButton, ContinueButton;
		
		/// <summary>
		/// True from the moment Continue is pressed; OnUpdate polls it to know when to leave for
		/// the game screen.
		/// </summary>
		public bool wasPlayingOKSound;
		
		public LevelSelectScene() { }
		
		/// <summary>
		/// Widgets are built only on the first call, but every call re-enables touch, because
		/// ok_pressed turns touch off on the buttons and page panel.
		/// </summary>
		public override void InitScene()
		{
			if (!Initialised) {
				base.InitScene();

				InitializeWidget();
			}

			wasPlayingOKSound = false;
			
			ContinueButton.TouchResponse = true;
			BackButton.TouchResponse = true;
			LevelSelectPanel.TouchResponse = true;
		}

		/// <summary>
		/// Unhooks the button handlers, deinitialises and disposes the page panel, then drops every
		/// widget reference so the scene can be rebuilt later.
		/// </summary>
		public override void DeinitScene()
		{
			if (BackButton != null) {
				BackButton.ButtonAction -= back_pressed;
			}
			
			if (ContinueButton != null) { 
				ContinueButton.ButtonAction -= ok_pressed;
			}
			
			if ((LevelSelectPanel != null))
			{
				LevelSelectPanel.Deinit();
				LevelSelectPanel.Dispose();
			}
			sceneBackgroundPanel = null;
			Background = null;
			MovingBackgroundPanel = null;
			MovingBackground = null;
			MovingBackground1 = null;
			MovingBackground2 = null;
			MovingBackground3 = null;
			EasyDifficultyFlash = null;
			MediumDifficultyFlash = null;
			HardDifficultyFlash = null;
			DifficultyBackground = null;
			DifficultyLabel = null;
			LevelSelectPanel = null;
			MedalBox = null;
			ScoreNameLabel = null;
			ScoreLabel = null;
			Medal1 = null;
			Medal2 = null;
			Medal3 = null;
			BackButton = null;
			ContinueButton = null;
			wasPlayingOKSound = false;
			
			base.DeinitScene();
		}
		
		/// <summary>
		/// Sizes and positions are derived from the screen size and from Background's bounds, so
		/// Background must be placed before anything that reads its X, Y, Width or Height.
		/// </summary>
		private void InitializeWidget()
		{
			UIColor black = new UIColor(0.000f, 0.000f, 0.000f, 1.0f);
			UIColor white = new UIColor(1.0f, 1.0f, 1.0f, 1.0f);
			UIColor grey100 = new UIColor(0.5f, 0.5f, 0.5f, 1.0f);
			// Dark red backdrop behind the whole screen.
			UIColor sceneBackgroundColor = new UIColor(0.23137255f, 0.000f, 0.000f, 1.0f);
			UIColor darkRed = new UIColor(0.50980395f, 0.039215688f, 0.000f, 1.0f);

			TextShadowSettings darkShadow = new TextShadowSettings() {
				Color = black,
				HorizontalOffset = 0.0f,
				VerticalOffset = 2.0f,
			};
			
			DesignWidth = Game.Instance.ActualScreenSize.X;
			DesignHeight = Game.Instance.ActualScreenSize.Y;
			
			sceneBackgroundPanel = new Panel();
			disposables.Add(sceneBackgroundPanel);
			sceneBackgroundPanel.BackgroundColor = sceneBackgroundColor;
			sceneBackgroundPanel.SetSize(Game.Instance.ActualScreenSize.X, Game.Instance.ActualScreenSize.Y);
			sceneBackgroundPanel.SetPosition(0.0f, 0.0f);
			
			Background = GetImageBox("/Application/assets/Menu BG + window.png");
			Background.TouchResponse = false;
			
			MovingBackground = GetImageBox("/Application/assets/sunrays corner.png");
			// Three more boxes reuse the same image; with the quarter-turn offsets below, the four
			// copies make a full circle of rays.
			MovingBackground1 = GetImageBox(MovingBackground.Image);
			MovingBackground2 = GetImageBox(MovingBackground.Image);
			MovingBackground3 = GetImageBox(MovingBackground.Image);
			m_rotation = 0.0f;		
			
			MovingBackgroundPanel = new Panel();
			disposables.Add(MovingBackgroundPanel);
			// Clipping keeps the rotating rays inside a panel sized at 99% of the background
			// window.
			MovingBackgroundPanel.Clip = true;
			MovingBackgroundPanel.AddChildLast(MovingBackground);
			MovingBackgroundPanel.AddChildLast(MovingBackground1);
			MovingBackgroundPanel.AddChildLast(MovingBackground2);
			MovingBackgroundPanel.AddChildLast(MovingBackground3);
			
			Background.SetPosition(Game.Instance.ActualScreenSize.X / 2.0f - Background.Width / 2.0f, Game.Instance.ActualScreenSize.Y / 2.0f - Background.Height / 2.0f);
			
			MovingBackgroundPanel.SetSize(0.99f * Background.Width, 0.99f * Background.Height);
			// Centres the ray panel on the background image.
			MovingBackgroundPanel.SetPosition(Background.X + Background.Width / 2.0f - MovingBackgroundPanel.Width / 2.0f, Background.Y + Background.Height / 2.0f - MovingBackgroundPanel.Height / 2.0f);
			
			MovingBackground.PivotType = PivotType.MiddleCenter;
			MovingBackground1.PivotType = PivotType.MiddleCenter;
			MovingBackground2.PivotType = PivotType.MiddleCenter;
			MovingBackground3.PivotType = PivotType.MiddleCenter;
			
			MovingBackground.Transform3D = Matrix4.RotationXyz(0.0f, 0.0f, m_rotation);
			MovingBackground1.Transform3D = Matrix4.RotationXyz(0.0f, 0.0f, m_rotation + MathHelper.PiOver2);
			MovingBackground2.Transform3D = Matrix4.RotationXyz(0.0f, 0.0f, m_rotation + MathHelper.Pi);
			MovingBackground3.Transform3D = Matrix4.RotationXyz(0.0f, 0.0f, m_rotation + MathHelper.PiOver2*3);
			
			// All four pivot on the same point: horizontally centred, 87% of the way down the
			// panel.
			MovingBackground.SetPosition(MovingBackgroundPanel.Width / 2.0f, MovingBackgroundPanel.Y + 0.87f * MovingBackgroundPanel.Height);
			MovingBackground1.SetPosition(MovingBackgroundPanel.Width / 2.0f, MovingBackgroundPanel.Y + 0.87f * MovingBackgroundPanel.Height);
			MovingBackground2.SetPosition(MovingBackgroundPanel.Width / 2.0f, MovingBackgroundPanel.Y + 0.87f * MovingBackgroundPanel.Height);
			MovingBackground3.SetPosition(MovingBackgroundPanel.Width / 2.0f, MovingBackgroundPanel.Y + 0.87f * MovingBackgroundPanel.Height);
			
			EasyDifficultyFlash = GetImageBox("/Application/assets/Novice Bar.png");
			MediumDifficultyFlash = GetImageBox("/Application/assets/Adept Bar.png");
			HardDifficultyFlash = GetImageBox("/Application/assets/Master Bar.png");
			
			EasyDifficultyFlash.SetPosition(Background.X + Background.Width / 2.0f - EasyDifficultyFlash.Width / 2.0f, Background.Y + 0.05f * Background.Height);
			// All three difficulty bars share one spot; SetDifficulty shows at most one of them.
			MediumDifficultyFlash.SetPosition(EasyDifficultyFlash.X, EasyDifficultyFlash.Y);
			HardDifficultyFlash.SetPosition(EasyDifficultyFlash.X, EasyDifficultyFlash.Y);
		
			DifficultyBackground = GetImageBox("/Application/assets/Difficulty Box.png");
			DifficultyBackground.SetSize(296.0f * Game.Instance.ProportionalScreenSizeScaling, 76.0f * Game.Instance.ProportionalScreenSizeScaling);
			DifficultyBackground.SetPosition(Background.X + Background.Width / 2.0f - DifficultyBackground.Width / 2.0f, Background.Y + 0.05f * Background.Height);
			
			DifficultyLabel = GetLabel(40);
			DifficultyLabel.TextColor = darkRed;
			DifficultyLabel.TextShadow = darkShadow;
			DifficultyLabel.SetSize(DifficultyBackground.Width, DifficultyBackground.Height);
			// Lifted by 11% of the box height so the text sits slightly above centre in the
			// difficulty box.
			DifficultyLabel.SetPosition(DifficultyBackground.X, DifficultyBackground.Y - 0.11f * DifficultyBackground.Height);
			
			LevelSelectPanel = new MyPagePanel();
			disposables.Add(LevelSelectPanel);
			LevelSelectPanel.Width = 0.81f * Background.Width;
			LevelSelectPanel.Height = 0.50f * Background.Height;
			// Each page is 70% of the panel width, truncated to an int; for example a 500-wide
			// panel gives 350.
			LevelSelectPanel.PageWidth = (int)(0.7f * LevelSelectPanel.Width);
			LevelSelectPanel.SetPosition(Background.X + Background.Width / 2.0f - LevelSelectPanel.Width / 2.0f, Background.Y + 0.15f * Background.Height);
			// A swipe reports the new page index, which is used directly as the level number.
			LevelSelectPanel.PageChangedEvent += delegate(System.Object sender, MyPagePanel.PageChangedArgs args) {
				SwitchToLevel (args.PageNumber);
			};

			// Creates NUM_LEVELS-1 pages, indices 0 to NUM_LEVELS-2; with NUM_LEVELS of 5 that is
			// four pages, 0 to 3. The soak-test level pick in OnUpdate uses the same range.
			for (int i = 0; i < Game.NUM_LEVELS-1; i++) {
				LevelSelectPage page = new LevelSelectPage(i, LevelSelectPanel.PageWidth, (int)LevelSelectPanel.Height);
				disposables.Add(page);
				LevelSelectPanel.AddPage(page);
			}
			LevelSelectPanel.SetCurrentPageIndex (Game.Instance.CurrentLevel);
			
			MedalBox = GetButton("/Application/assets/Medal Box - End Level Screen.png", "/Application/assets/Medal Box - End Level Screen.png", "/Application/assets/Score + Medal Box - GREY.png");
			MedalBox.SetPosition(Game.Instance.ActualScreenSize.X / 2.0f - MedalBox.Width / 2.0f, Background.Y + 0.66f * Background.Height);

			Medal1 = GetImageBox ("/Application/assets/Medal.png");
			Medal2 = GetImageBox (Medal1.Image);
			Medal3 = GetImageBox (Medal1.Image);
			// Medals sit at 12.5% of the box width, centred, and flush against 87.5%, all on one
			// row at 30.7% of the height.
			Medal1.SetPosition(MedalBox.X + 0.125f * MedalBox.Width, MedalBox.Y + 0.307f*MedalBox.Height);
			Medal2.SetPosition(MedalBox.X + MedalBox.Width / 2.0f - Medal2.Width / 2.0f, Medal1.Y);
			Medal3.SetPosition(MedalBox.X + 0.875f * MedalBox.Width - Medal3.Width, Medal1.Y);
			
			ScoreNameLabel = GetLabel(25);
			ScoreNameLabel.TextShadow = darkShadow;
			ScoreNameLabel.HorizontalAlignment = HorizontalAlignment.Left;
			ScoreNameLabel.SetSize(MedalBox.Width/3.0f,MedalBox.Height/4.0f);
			ScoreNameLabel.SetPosition(MedalBox.X + 0.2f*MedalBox.Width, MedalBox.Y + 0.025f*MedalBox.Height);
			ScoreLabel = GetLabel(ScoreNameLabel.Font);
			ScoreLabel.TextColor = white;
			ScoreLabel.TextShadow = darkShadow;
			// Starts with the raw saved high score; ResetLevel later blanks it when the score is
			// zero.
			ScoreLabel.Text = Game.Instance.GameData.LevelsData[Game.Instance.CurrentLevel].DifficultiesData[Game.Instance.CurrentDifficulty].HighScore.ToString();
			ScoreLabel.HorizontalAlignment = HorizontalAlignment.Center;
			ScoreLabel.SetSize(MedalBox.Width, MedalBox.Height/4.0f);
			ScoreLabel.SetPosition(MedalBox.X, MedalBox.Y + 0.015f*MedalBox.Height);

			BackButton = GetButton("/Application/assets/Buttons/Back.png", "/Application/assets/Buttons/Back Pressed.png", null);
			BackButton.SetPosition(Background.X + 0.15f*Background.Width, Background.Y + 0.645f*Background.Height);
			BackButton.ButtonAction += back_pressed;
			
			ContinueButton = GetButton("/Application/assets/Buttons/Tick.png", "/Application/assets/Buttons/Tick Pressed.png", "/Application/assets/Buttons/Tick Disabled.png");
			ContinueButton.SetPosition(Background.X + 0.85f*Background.Width - ContinueButton.Width, BackButton.Y);
			ContinueButton.ButtonAction += ok_pressed;
			
			AddChild (sceneBackgroundPanel);
			AddChild (MovingBackgroundPanel);
			AddChild (EasyDifficultyFlash);
			AddChild (MediumDifficultyFlash);
			AddChild (HardDifficultyFlash);
			AddChild (DifficultyBackground);
			AddChild (DifficultyLabel);
			AddChild (LevelSelectPanel);
			AddChild (Background);
			AddChild (MedalBox);
			AddChild (Medal1);	AddChild (Medal2);	AddChild (Medal3);
			AddChild (ScoreNameLabel);
			AddChild (ScoreLabel);
			AddChild (BackButton);
			AddChild (ContinueButton);
			// Applies the saved score, medals and unlock state for the level the pages were set
			// to.
			ResetLevel();
		}
		
		/// <summary>
		/// level defaults to 0, so callers that omit it land on the first level.
		/// </summary>
		public void SetDifficulty(int difficulty, int level = 0)
		{
			Game.Instance.CurrentLevel = level;
			
			// Casts each child of the page panel to LevelSelectPage, so the panel must hold only
			// such pages.
			foreach (LevelSelectPage page in LevelSelectPanel.Panels) {
				page.SetDifficulty(difficulty);
			}
			
			// Label text comes from the string table under "#" plus the difficulty name of the
			// current level at Game.Instance.CurrentDifficulty.
			DifficultyLabel.Text = Game.StringTable["#" + Game.Instance.GameData.LevelsData[Game.Instance.CurrentLevel].DifficultiesData[Game.Instance.CurrentDifficulty].DifficultyName];

			// Values 0, 1 and 2 each show one bar; any other value hides all three.
			EasyDifficultyFlash.Visible = difficulty == 0;
			MediumDifficultyFlash.Visible = difficulty == 1;
			HardDifficultyFlash.Visible = difficulty == 2;
			
			Game.Instance.CurrentLevel = level;
			// Moves the page panel to the chosen level.
			LevelSelectPanel.SetCurrentPageIndex (Game.Instance.CurrentLevel);
			
			// Refreshes the score, medals and Continue state for the chosen level.
			ResetLevel();
		}
		
		/// <summary>
		/// Ignored during soak tests and when the level has not changed, so a swipe back onto the
		/// same page does no work.
		/// </summary>
		private void SwitchToLevel(int level)
		{
			if (!Game.SOAK_TEST && Game.Instance.CurrentLevel != level) {
				Game.Instance.CurrentLevel = level;	
				ResetLevel();
			} 
		}
			
		/// <summary>
		/// Reads the high score and star count for the current level and difficulty, then updates
		/// the display. A score of 0 shows empty text, and 2 stars shows Medal1 and Medal2 only.
		/// </summary>
		private void ResetLevel()
		{
			int level = Game.Instance.CurrentLevel;
			int difficulty = Game.Instance.CurrentDifficulty;
			int highScore = Game.Instance.GameData.LevelsData[level].DifficultiesData[difficulty].HighScore;
			int numStars = Game.Instance.GameData.LevelsData[level].DifficultiesData[difficulty].NumberStars(highScore);
			
			// Continue is enabled only for unlocked levels, and this is set even before the check
			// below lets the labels update.
			bool enabled = ContinueButton.Enabled = Game.Instance.GameData.LevelIsUnlocked(level);
	
			// The score label, medals and medal box update only once the scene reports Initialised
			// and ScoreLabel exists.
			if (Initialised && ScoreLabel != null) {
				ScoreLabel.Text = highScore == 0 ? "" : highScore.ToString();
	
				Medal1.Visible = numStars >= 1;
				Medal2.Visible = numStars >= 2;
				Medal3.Visible = numStars >= 3;
				MedalBox.Enabled = enabled;
	
				ContinueButton.Enabled = enabled;
			}
		}
		
		private void back_pressed (object sender, TouchEventArgs e)
		{
			UISoundEffectManager.Instance.PlayBackClick();
			
			// Back goes straight to difficulty select with no wait for its click sound.
			ScreenManager.Instance.SwitchToDifficultySelectScreen();
		}

		/// <summary>
		/// Does not switch screens itself: it starts the confirm sound, raises the flag and blocks
		/// further touches until OnUpdate sees the sound finish.
		/// </summary>
		private void ok_pressed (object sender, TouchEventArgs e)
		{
			UISoundEffectManager.Instance.PlaySound ("LevelSelectOK.wav");
			wasPlayingOKSound = true;
			
			ContinueButton.TouchResponse = false;
			BackButton.TouchResponse = false;
			LevelSelectPanel.TouchResponse = false;
		}
		
		protected override void OnUpdate (float elapsedTime)
		{
			base.OnUpdate(elapsedTime);
										
			// The angle grows linearly with elapsed time; an elapsedTime of 16 adds 0.0024
			// radians.
			m_rotation += 0.00015f*elapsedTime;		
			
			// Each copy keeps a fixed quarter-turn offset from the shared angle, so the four stay
			// evenly spaced as they turn.
			MovingBackground.Transform3D = Matrix4.RotationXyz(0.0f, 0.0f, m_rotation);
			MovingBackground1.Transform3D = Matrix4.RotationXyz(0.0f, 0.0f, m_rotation + MathHelper.PiOver2);
			MovingBackground2.Transform3D = Matrix4.RotationXyz(0.0f, 0.0f, m_rotation + MathHelper.Pi);
			MovingBackground3.Transform3D = Matrix4.RotationXyz(0.0f, 0.0f, m_rotation + MathHelper.PiOver2*3);
			
			// The same anchor point as at build time is set again after the new transforms.
			MovingBackground.SetPosition(MovingBackgroundPanel.Width / 2.0f, MovingBackgroundPanel.Y + 0.87f * MovingBackgroundPanel.Height);
			MovingBackground1.SetPosition(MovingBackgroundPanel.Width / 2.0f, MovingBackgroundPanel.Y + 0.87f * MovingBackgroundPanel.Height);
			MovingBackground2.SetPosition(MovingBackgroundPanel.Width / 2.0f, MovingBackgroundPanel.Y + 0.87f * MovingBackgroundPanel.Height);
			MovingBackground3.SetPosition(MovingBackgroundPanel.Width / 2.0f, MovingBackgroundPanel.Y + 0.87f * MovingBackgroundPanel.Height);			
						
			// Once the confirm sound has stopped, touch is restored and the game screen is queued
			// through NextAction instead of being switched to right away.
			if (wasPlayingOKSound && !UISoundEffectManager.Instance.IsPlaying ("LevelSelectOK.wav")) {
				ContinueButton.TouchResponse = true;
				BackButton.TouchResponse = true;
				LevelSelectPanel.TouchResponse = true;
				
				ScreenManager.Instance.NextAction = ScreenManager.Instance.SwitchToGameScreen;	
			} else
			if (Game.SOAK_TEST) {
				System.Console.Write("Level select screen\n");
				// Next(0, 10) returns 0 to 9, so about one update in ten goes back to difficulty
				// select.
				if (Game.Instance.Rand.Next(0, 10) == 0) {
					ScreenManager.Instance.NextAction = ScreenManager.Instance.SwitchToDifficultySelectScreen;
				} else {
					// Pick a random level and play it
					Game.Instance.CurrentDifficulty = Game.Instance.Rand.Next(0, Game.NUM_DIFFICULTIES);
					// The upper bound is exclusive, giving levels 0 to NUM_LEVELS-2, the same
					// range as the pages built in InitializeWidget.
					Game.Instance.CurrentLevel = Game.Instance.Rand.Next(0, Game.NUM_LEVELS - 1);
					System.Console.Write("Selecting level {0}, difficulty {1}\n", Game.Instance.CurrentLevel, Game.Instance.CurrentDifficulty);
					ScreenManager.Instance.NextAction = ScreenManager.Instance.SwitchToGameScreen;
				}
			}
		}
	}
}
