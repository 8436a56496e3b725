/*
 * Builds and animates the end-of-level stats screen from the current level and difficulty record
 * in Game.Instance.GameData. CreateWidgets makes the title, rating, medal and button widgets and
 * runs SetWidgetLayout to place them against a centred background. It then adds one row per
 * statistic through AddStat and prepares the medal zoom effects. OnUpdate plays a flute once,
 * reveals earned medals one after another and turns four sunray images. DeinitScene stops the
 * effects, unhooks both button handlers and drops the widget references before calling the base;
 * the buttons replay the level or go to level select through ScreenManager.
 */
using System;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Environment;
using Sce.PlayStation.HighLevel.UI;

namespace SamuraiBeatdown
{
	public class LevelStatsScene : BaseScene
	{
		public static LevelStatsScene  Instance;
		Panel sceneBackgroundPanel;

		/// <summary>
		/// Angle in radians added to each sunray's fixed quarter-turn offset; reset in
		/// CreateWidgets and increased every OnUpdate.
		/// </summary>
		float                   m_rotation;
		Panel                   MovingBackgroundPanel;
		/// <summary>
		/// Four copies of one sunray image sharing one position, each turned a further quarter
		/// turn, so together they fan around a full circle.
		/// </summary>
		ImageBox                MovingBackground, MovingBackground1, MovingBackground2, MovingBackground3;
		ImageBox                Background;
		ImageBox                StatsBox;
		ImageBox                TitleBox;
		Label                   LevelNameLabel, LevelCompleteLabel;
		Button                  RetryButton, ContinueButton;
		ImageBox ScoreCircle, HighScoreCircle;
		ImageBox CoinHolder, Coin3, Coin2, Coin1;
		/// <summary>
		/// Whether the earned star count reaches each medal; set once in CreateWidgets from
		/// NumberStars.
		/// </summary>
		bool coin3Visible;
		bool coin2Visible;
		bool coin1Visible;
		Effect Coin1Effect, Coin2Effect, Coin3Effect;
		/// <summary>
		/// Whether each medal's reveal has started; cleared by InitialiseEffects and set in
		/// OnUpdate so each reveal fires once.
		/// </summary>
		bool coin1Run;
		bool coin2Run;
		bool coin3Run;
		Label ScoreDescriptionLabel;
		Label DifficultyLabel;
		/// <summary>
		/// Stat rows start at statsStart, and their numbers are right-aligned to statsEnd.X.
		/// </summary>
		Vector2 statsStart, statsEnd;
		/// <summary>
		/// Count of stat rows added so far; each new row sits this many line heights below
		/// statsStart.Y.
		/// </summary>
		int m_numStats;
		/// <summary>
		/// Cleared on every InitScene so the flute plays again on the first update after entry.
		/// </summary>
		bool m_playedFlute;

		public LevelStatsScene()
		{

		}

		public override void InitScene()
		{
			// Widgets are built and handlers subscribed only when Initialised is false, so a
			// repeat call adds no second set of children and no duplicate subscriptions.
			if (!Initialised)
			{
				base.InitScene();

				CreateWidgets();

				ContinueButton.ButtonAction += continue_pressed;
				RetryButton.ButtonAction += retry_pressed;
			}
			m_playedFlute = false;
		}

		public override void DeinitScene()
		{
			coin1Visible = false;
			coin2Visible = false;
			coin3Visible = false;

			// Each effect is stopped before its reference is dropped; the null checks let
			// DeinitScene run even when CreateWidgets never ran.
			if (Coin1Effect != null)
			{
				Coin1Effect.Stop();
				Coin1Effect = null;
			}
			if (Coin2Effect != null)
			{
				Coin2Effect.Stop();
				Coin2Effect = null;
			}
			if (Coin3Effect != null)
			{
				Coin3Effect.Stop();
				Coin3Effect = null;
			}

			sceneBackgroundPanel = null;
			Background = null;

			// The sunray images are detached from their panel before the references go; both
			// panels were put in disposables in CreateWidgets.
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

			// remove event handlers completely from objects that will remain
			if (ContinueButton != null)
			{
				ContinueButton.ButtonAction -= continue_pressed;
			}
			if (RetryButton != null)
			{
				RetryButton.ButtonAction -= retry_pressed;
			}

			StatsBox = null;
			TitleBox = null;
			LevelNameLabel = null;
			LevelCompleteLabel = null;
			RetryButton = null;
			ContinueButton = null;
			ScoreCircle = null;
			HighScoreCircle = null;
			CoinHolder = null;
			Coin3 = null;
			Coin2 = null;
			Coin1 = null;
			ScoreDescriptionLabel = null;
			DifficultyLabel = null;
			// Reset so rows added on the next visit start again at the top of the stats box.
			m_numStats = 0;

			base.DeinitScene();
		}

		/// <summary>
		/// Builds every widget from the current level record and adds them back to front. It lays
		/// them out, then adds the stat rows, which read StatsBox's laid-out bounds. The effects
		/// come last because they read each medal's laid-out width.
		/// </summary>
		void CreateWidgets()
		{
			UIColor shadowColor = new UIColor(0.0f, 0.0f, 0.0f, 1.0f);
			UIColor titleBrown = new UIColor(0.2313725f, 0.0f, 0.0f, 1.0f);
			UIColor titleRed = new UIColor(0.5098039f, 0.03921569f, 0.0f, 1.0f);
			UIColor white = new UIColor(1.0f, 1.0f, 1.0f, 1.0f);
			TextShadowSettings shadowSettings = new TextShadowSettings { Color = shadowColor, HorizontalOffset = 0.0f, VerticalOffset = 2.0f };
			//Text
			LevelNameLabel = GetLabel(30);
			// The string key is "#" followed by the current level's LevelName.
			LevelNameLabel.Text = Game.StringTable["#" + Game.Instance.GameData.LevelsData[Game.Instance.CurrentLevel].LevelName];
			LevelNameLabel.TextColor = white;
			LevelNameLabel.TextShadow = shadowSettings;
			TitleBox = GetImageBox("/Application/assets/Title box.png");
			// A language code of "G" gets font size 27; every other code gets 30.
			LevelCompleteLabel = GetLabel((Game.Instance.Language=="G")?27:30);
			LevelCompleteLabel.Text = Game.StringTable["#levelcomplete"];
			LevelCompleteLabel.TextColor = titleRed;
			LevelCompleteLabel.TextShadow = shadowSettings;
			DifficultyLabel = GetLabel(25);
			DifficultyLabel.Text = Game.StringTable["#" + Game.Instance.GameData.LevelsData[Game.Instance.CurrentLevel].DifficultiesData[Game.Instance.CurrentDifficulty].DifficultyName];
			DifficultyLabel.TextColor = white;
			DifficultyLabel.TextShadow = shadowSettings;
			// buttons
			RetryButton = GetButton("/Application/assets/Buttons/Retry.png", "/Application/assets/Buttons/Retry Pressed.png");
			ContinueButton = GetButton("/Application/assets/Buttons/Forward.png", "/Application/assets/Buttons/Forward Pressed.png");
			ScoreCircle = GetImageBox("/Application/assets/Compliment spot BLUE.png");
			HighScoreCircle = GetImageBox("/Application/assets/Compliment spot RED.png");
			// Coins
			CoinHolder = GetImageBox("/Application/assets/StatsMedalBox.png");
			// The current difficulty's NumberStars is applied to its own Score; the result picks
			// which medals appear and which rating text is shown.
			int numberstars = Game.Instance.GameData.LevelsData[Game.Instance.CurrentLevel].DifficultiesData[Game.Instance.CurrentDifficulty].NumberStars((Game.Instance.GameData.LevelsData[Game.Instance.CurrentLevel].DifficultiesData[Game.Instance.CurrentDifficulty].Score));
			Coin3 = GetImageBox("/Application/assets/Medal.png");
			// Coin2 and Coin1 reuse Coin3's loaded image.
			Coin2 = GetImageBox(Coin3.Image);
			Coin1 = GetImageBox(Coin3.Image);
			// For example, two stars sets coin1Visible and coin2Visible to true and coin3Visible
			// to false. All medals start hidden until OnUpdate reveals them.
			coin3Visible = numberstars >= 3;
			coin2Visible = numberstars >= 2;
			coin1Visible = numberstars >= 1;
			Coin3.Visible = false;
			Coin2.Visible = false;
			Coin1.Visible = false;
			// Font size by language code: "G" 26, "F" or "I" 28, "E" 32, "S" 31, anything else 33.
			ScoreDescriptionLabel = GetLabel((Game.Instance.Language == "G")? 26 : (Game.Instance.Language == "F" || Game.Instance.Language == "I") ? 28 :(Game.Instance.Language == "E") ? 32 : (Game.Instance.Language == "S") ? 31 : 33);
			// A new high score shows the red circle with "#newhighscore". Otherwise the blue
			// circle shows a rating: three or more stars "#amazing", two "#excellent", one
			// "#good", none "#poor". Both circles share one spot, so exactly one is visible.
			if ((Game.Instance.GameData.LevelsData[Game.Instance.CurrentLevel].DifficultiesData[Game.Instance.CurrentDifficulty].IsNewHighScore))
			{
				ScoreDescriptionLabel.Text = Game.StringTable["#newhighscore"];
				ScoreCircle.Visible = false;
			}
			else
			{
				ScoreDescriptionLabel.Text 
				= (numberstars > 2) ? Game.StringTable["#amazing"]
				: (numberstars > 1) ? Game.StringTable["#excellent"]
				: (numberstars > 0) ? Game.StringTable["#good"]
				: Game.StringTable["#poor"];
				HighScoreCircle.Visible = false;
			}
			ScoreDescriptionLabel.LineBreak = LineBreak.Word;
			ScoreDescriptionLabel.TextColor = white;
			ScoreDescriptionLabel.TextShadow = shadowSettings;

			// screen background
			sceneBackgroundPanel = new Panel();
			sceneBackgroundPanel.BackgroundColor = titleBrown;
			disposables.Add(sceneBackgroundPanel);

			// Background is centred here with its current size; the sunray panel takes 99% of that
			// size. SetWidgetLayout later resizes Background but leaves the panel alone.
			Background = GetImageBox("/Application/assets/Menu BG + window.png");

			MovingBackground = GetImageBox("/Application/assets/sunrays corner.png");
			MovingBackground1 = GetImageBox(MovingBackground.Image);
			MovingBackground2 = GetImageBox(MovingBackground.Image);
			MovingBackground3 = GetImageBox(MovingBackground.Image);
			m_rotation = 0.0f;

			MovingBackgroundPanel = new Panel();
			disposables.Add(MovingBackgroundPanel);

			// Clipping keeps the rotating rays inside the panel's rectangle.
			MovingBackgroundPanel.Clip = true;
			MovingBackgroundPanel.AddChildLast(MovingBackground);
			MovingBackgroundPanel.AddChildLast(MovingBackground1);
			MovingBackgroundPanel.AddChildLast(MovingBackground2);
			MovingBackgroundPanel.AddChildLast(MovingBackground3);

			Background.SetPosition(Game.Instance.ActualScreenSize.X / 2 - Background.Width / 2, Game.Instance.ActualScreenSize.Y / 2 - Background.Height / 2);

			MovingBackgroundPanel.SetSize(0.99f * Background.Width, 0.99f * Background.Height);

			MovingBackgroundPanel.SetPosition(Background.X + Background.Width / 2 - MovingBackgroundPanel.Width / 2, Background.Y + Background.Height/2 - MovingBackgroundPanel.Height / 2);

			// Each ray turns about its bottom-right corner. Because all four share one position,
			// the offsets 0, π/2, π and 3π/2 spread them around a common point.
			MovingBackground.PivotType = PivotType.BottomRight;
			MovingBackground1.PivotType = PivotType.BottomRight;
			MovingBackground2.PivotType = PivotType.BottomRight;
			MovingBackground3.PivotType = PivotType.BottomRight;

			MovingBackground.Transform3D = Matrix4.RotationXyz(0, 0, 0);
			MovingBackground1.Transform3D = Matrix4.RotationXyz(0, 0, (float)System.Math.PI * 0.5f);
			MovingBackground2.Transform3D = Matrix4.RotationXyz(0, 0, (float)System.Math.PI);
			MovingBackground3.Transform3D = Matrix4.RotationXyz(0, 0, (float)System.Math.PI * 1.5f);

			MovingBackground.SetPosition(MovingBackgroundPanel.Width / 2.0f, MovingBackgroundPanel.Y + 0.87f * MovingBackgroundPanel.Height);
			MovingBackground1.SetPosition(MovingBackgroundPanel.Width / 2.0f, MovingBackgroundPanel.Y + 0.87f * MovingBackgroundPanel.Height);
			MovingBackground2.SetPosition(MovingBackgroundPanel.Width / 2.0f, MovingBackgroundPanel.Y + 0.87f * MovingBackgroundPanel.Height);
			MovingBackground3.SetPosition(MovingBackgroundPanel.Width / 2.0f, MovingBackgroundPanel.Y + 0.87f * MovingBackgroundPanel.Height);

			StatsBox = GetImageBox("/Application/assets/Stats box.png");

			// Children are added from backmost to frontmost, so the buttons and labels sit over
			// the boxes and backgrounds.
			AddChild(sceneBackgroundPanel);
			AddChild(MovingBackgroundPanel);
			AddChild(Background);
			AddChild(StatsBox);
			AddChild(TitleBox);
			AddChild(LevelNameLabel);
			AddChild(LevelCompleteLabel);
			AddChild(ScoreCircle);
			AddChild(HighScoreCircle);
			AddChild(CoinHolder);
			AddChild(Coin3);
			AddChild(Coin2);
			AddChild(Coin1);
			AddChild(DifficultyLabel);
			AddChild(ScoreDescriptionLabel);			
			AddChild(RetryButton);
			AddChild(ContinueButton);

			// Layout must run before the stat rows and effects below, which read the final
			// positions and sizes.
			SetWidgetLayout();

			LevelDifficultyData levelData = Game.Instance.GameData.LevelsData[Game.Instance.CurrentLevel].DifficultiesData[Game.Instance.CurrentDifficulty];
			m_numStats = 0;
			// Rows begin 8% across and 27% down the stats box; numbers end 60% across it.
			statsStart = new Sce.PlayStation.Core.Vector2(StatsBox.X + 0.08f * StatsBox.Width, StatsBox.Y + 0.27f * StatsBox.Height);
			statsEnd = new Sce.PlayStation.Core.Vector2(StatsBox.X + 0.6f * StatsBox.Width, StatsBox.Y + 0.8f * StatsBox.Height);
			AddStat(Game.StringTable["#score"], levelData.Score);
			AddStat(Game.StringTable["#longeststreak"], levelData.LongestCombo);
			// Enemies killed is perfects plus goods plus poors; misses are not counted.
			AddStat(Game.StringTable["#enemieskilled"], levelData.NumberPerfects + levelData.NumberGoods + levelData.NumberPoors);
			AddStat(Game.StringTable["#perfecthits"], levelData.NumberPerfects);
			AddStat(Game.StringTable["#goodhits"], levelData.NumberGoods);
			AddStat(Game.StringTable["#poorhits"], levelData.NumberPoors);
			AddStat(Game.StringTable["#missedattacks"], levelData.NumberMisses);			

			// Runs after layout because each zoom target is the medal's laid-out width.
			InitialiseEffects();
		}
	
		protected override void OnUpdate(float elapsedTime)
		{
			base.OnUpdate(elapsedTime);

			if (!m_playedFlute)
			{
				m_playedFlute = true;
				UISoundEffectManager.Instance.PlaySound("Flute.wav");
			}

			// The reveals are chained. Medal 1 starts on the first update; medal 2 waits until
			// medal 1 has started and its effect is no longer Playing; medal 3 waits on medal 2
			// the same way. With two stars, medal 2 follows about 1000 ms after medal 1, and medal
			// 3 never shows.
			if (coin1Visible && !coin1Run)
			{
				Coin1.Visible = true;
				coin1Run = true;
				Coin1Effect.Start();
				UISoundEffectManager.Instance.PlaySound("Medal.wav");
			}
			if (coin2Visible && !coin2Run && coin1Run && !Coin1Effect.Playing)
			{
				Coin2.Visible = true;
				coin2Run = true;
				Coin2Effect.Start();
				UISoundEffectManager.Instance.PlaySound("Medal.wav");
			}
			if (coin3Visible && !coin3Run && coin2Run && !Coin2Effect.Playing)
			{
				Coin3.Visible = true;
				coin3Run = true;
				Coin3Effect.Start();
				UISoundEffectManager.Instance.PlaySound("Medal.wav");
			}

			// The angle grows by 0.00015 per unit of elapsedTime; an elapsedTime of 16 adds 0.0024
			// rad.
			m_rotation += 0.00015f * elapsedTime;
			MovingBackground.Transform3D = Matrix4.RotationXyz(0, 0, m_rotation);
			MovingBackground1.Transform3D = Matrix4.RotationXyz(0, 0, m_rotation + (float)System.Math.PI * 0.5f);
			MovingBackground2.Transform3D = Matrix4.RotationXyz(0, 0, m_rotation + (float)System.Math.PI);
			MovingBackground3.Transform3D = Matrix4.RotationXyz(0, 0, m_rotation + (float)System.Math.PI * 1.5f);
			// The position is reapplied every frame after the transform changes.
			MovingBackground.SetPosition(MovingBackgroundPanel.Width / 2.0f, MovingBackgroundPanel.Y + 0.87f * MovingBackgroundPanel.Height);
			MovingBackground1.SetPosition(MovingBackgroundPanel.Width / 2.0f, MovingBackgroundPanel.Y + 0.87f * MovingBackgroundPanel.Height);
			MovingBackground2.SetPosition(MovingBackgroundPanel.Width / 2.0f, MovingBackgroundPanel.Y + 0.87f * MovingBackgroundPanel.Height);
			MovingBackground3.SetPosition(MovingBackgroundPanel.Width / 2.0f, MovingBackgroundPanel.Y + 0.87f * MovingBackgroundPanel.Height);

			// For soak testing, each update draws 0 to 4. A 0 (one chance in five) queues a replay
			// and any other value queues level select, both through NextAction rather than an
			// immediate switch.
			if (Game.SOAK_TEST)
			{
				//decide whether to replay or move to next level
				System.Console.Write("Stats screen\n");
				int action = Game.Instance.Rand.Next(0, 5);
				if (action == 0)
				{
					System.Console.Write("Replay\n");
					ScreenManager.Instance.NextAction = ScreenManager.Instance.SwitchToGameScreen;
				}
				else
				{
					System.Console.Write("Next\n");
					ScreenManager.Instance.NextAction = ScreenManager.Instance.SwitchToLevelSelectScreen;
				}
			}
		}
	
		/// <summary>
		/// Each medal gets centre pivot and aspect-inside scaling. Its current width is read as the
		/// 1000 ms zoom target before it is shrunk to 1x1, so the zoom grows it from a point about
		/// its centre. The run flags are cleared so OnUpdate can reveal each medal once.
		/// </summary>
		void InitialiseEffects()
		{
			Coin1.ImageScaleType = ImageScaleType.AspectInside;
			Coin1.PivotType = PivotType.MiddleCenter;
			int Coin1AnimDuration = 1000;
			Coin1Effect = new ZoomEffect(Coin1, Coin1AnimDuration, Coin1.Width, ZoomEffectInterpolator.EaseOutQuad);
			Coin1.SetSize(1.0f, 1.0f);
			coin1Run = false;

			Coin2.ImageScaleType = ImageScaleType.AspectInside;
			Coin2.PivotType = PivotType.MiddleCenter;
			int Coin2AnimDuration = 1000;
			Coin2Effect = new ZoomEffect(Coin2, Coin2AnimDuration, Coin2.Width, ZoomEffectInterpolator.EaseOutQuad);
			Coin2.SetSize(1.0f, 1.0f);
			coin2Run = false;

			Coin3.ImageScaleType = ImageScaleType.AspectInside;
			Coin3.PivotType = PivotType.MiddleCenter;
			int Coin3AnimDuration = 1000;
			Coin3Effect = new ZoomEffect(Coin3, Coin3AnimDuration, Coin3.Width, ZoomEffectInterpolator.EaseOutQuad);
			Coin3.SetSize(1.0f, 1.0f);
			coin3Run = false;
		}

		/// <summary>
		/// Sizes are design pixel sizes times ProportionalScreenSizeScaling, and Background is
		/// centred on the screen. Everything else is placed as fractions of Background; for
		/// example, scaling 1.0 on a 960x544 screen puts Background at (0,0).
		/// </summary>
		void SetWidgetLayout()
		{
			DesignWidth = Game.Instance.ActualScreenSize.X;
			DesignHeight = Game.Instance.ActualScreenSize.Y;

			sceneBackgroundPanel.SetPosition(0, 0);
			sceneBackgroundPanel.SetSize(Game.Instance.ActualScreenSize.X, Game.Instance.ActualScreenSize.Y);

			Background.SetSize(960.0f * Game.Instance.ProportionalScreenSizeScaling, 544.0f * Game.Instance.ProportionalScreenSizeScaling);
			Background.SetPosition(sceneBackgroundPanel.Width / 2 - Background.Width / 2, sceneBackgroundPanel.Height / 2 - Background.Height / 2);

			StatsBox.SetSize((755.0f) * Game.Instance.ProportionalScreenSizeScaling, (311.0f) * Game.Instance.ProportionalScreenSizeScaling);
			StatsBox.SetPosition(Background.X + Background.Width/2 - StatsBox.Width/2, Background.Y + 0.09f * Background.Height);

			TitleBox.SetSize((419.0f) * Game.Instance.ProportionalScreenSizeScaling, (101.0f) * Game.Instance.ProportionalScreenSizeScaling);
			TitleBox.SetPosition(Background.X + Background.Width / 2 - TitleBox.Width / 2, Background.Y + 0.07f * Background.Height);

			LevelNameLabel.SetSize(TitleBox.Width, LevelNameLabel.Font.Size);
			LevelNameLabel.SetPosition(TitleBox.X, TitleBox.Y + 0.5f * TitleBox.Height);

			LevelCompleteLabel.SetSize(TitleBox.Width, LevelCompleteLabel.Font.Size);
			LevelCompleteLabel.SetPosition(TitleBox.X, TitleBox.Y + 0.1f * TitleBox.Height);

			RetryButton.SetPosition(Background.X + 0.15f * Background.Width, Background.Y + 0.645f * Background.Height);
			// Continue's right edge sits at 85% of the background width, level with Retry.
			ContinueButton.SetPosition(Background.X + 0.85f * Background.Width - ContinueButton.Width, RetryButton.Y);

			CoinHolder.SetPosition(Background.X + Background.Width / 2 - CoinHolder.Width / 2, Background.Y + 0.66f * Background.Height);
			// Coin3's right edge is at 87.5% of the holder, Coin2 is centred, and Coin1's left
			// edge is at 12.5%; all three share Coin3's Y.
			Coin3.SetPosition(CoinHolder.X + 0.875f * CoinHolder.Width - Coin3.Width, CoinHolder.Y + 0.307f * CoinHolder.Height);
			Coin2.SetPosition(CoinHolder.X + CoinHolder.Width / 2 - Coin2.Width / 2, Coin3.Y);  
			Coin1.SetPosition(CoinHolder.X + 0.125f * CoinHolder.Width, Coin3.Y);

			DifficultyLabel.SetSize(CoinHolder.Width, DifficultyLabel.Font.Size);
			DifficultyLabel.SetPosition(CoinHolder.X, CoinHolder.Y + 0.06f * CoinHolder.Height);

			ScoreCircle.SetSize(206.0f * Game.Instance.ProportionalScreenSizeScaling, 206.0f * Game.Instance.ProportionalScreenSizeScaling);
			ScoreCircle.SetPosition(Background.X + 0.62f * Background.Width, Background.Y + 0.20f * Background.Height);
			HighScoreCircle.SetSize(206.0f * Game.Instance.ProportionalScreenSizeScaling, 206.0f * Game.Instance.ProportionalScreenSizeScaling);
			HighScoreCircle.SetPosition(Background.X + 0.62f * Background.Width, Background.Y + 0.20f * Background.Height);
			// The rating text is 90% of the circle's width and is centred at 52% across it, so
			// word wrapping stays inside the circle.
			ScoreDescriptionLabel.SetSize(0.9f * ScoreCircle.Width, ScoreCircle.Height);
			ScoreDescriptionLabel.SetPosition(ScoreCircle.X + 0.52f * ScoreCircle.Width - ScoreDescriptionLabel.Width/2, ScoreCircle.Y);
		}

		/// <summary>
		/// Replays the current level by switching straight back to the game screen.
		/// </summary>
		void retry_pressed(object sender, TouchEventArgs e)
		{
			UISoundEffectManager.Instance.PlayBackClick();
			ScreenManager.Instance.SwitchToGameScreen();
		}

		/// <summary>
		/// Leaves for level select.
		/// </summary>
		void continue_pressed(object sender, TouchEventArgs e)
		{
			UISoundEffectManager.Instance.PlayClick();
			ScreenManager.Instance.SwitchToLevelSelectScreen();
		}		

		/// <summary>
		/// Adds one row of three labels: the name on the left, the value right-aligned to
		/// statsEnd.X, and a dotted leader filling the gap. The row's Y is statsStart.Y plus
		/// m_numStats line heights.
		/// </summary>
		void AddStat(string name, int statvalue)
		{
			TextShadowSettings shadowSettings = new TextShadowSettings { Color = new UIColor(0.0f, 0.0f, 0.0f, 1.0f), HorizontalOffset = 0.0f, VerticalOffset = 2.0f };
			Label statNameLabel = GetLabel(25);
			statNameLabel.Text = name;
			statNameLabel.HorizontalAlignment = HorizontalAlignment.Left;
			statNameLabel.SetSize(500, 100);
			// The label narrows one pixel at a time until the text wraps taller or the width
			// reaches 30, then gets one pixel back. That leaves the narrowest single-line width: a
			// name needing 180 px stops at 179, then becomes 180.
			float lineheight = statNameLabel.TextHeight;
			while (statNameLabel.TextHeight <= lineheight && statNameLabel.Width > 30)
			{
				statNameLabel.SetSize(statNameLabel.Width - 1, statNameLabel.Height);
			}
			statNameLabel.SetSize(statNameLabel.Width + 1, lineheight);
			statNameLabel.SetPosition(statsStart.X, statsStart.Y + m_numStats * lineheight);
			statNameLabel.TextShadow = shadowSettings;
			AddChild(statNameLabel);

			Label numlabel = GetLabel(25);
			numlabel.Text = (statvalue == 0) ? "0" : statvalue.ToString();
			numlabel.HorizontalAlignment = HorizontalAlignment.Right;
			numlabel.TextTrimming = TextTrimming.None;
			numlabel.SetSize(500, 100);
			lineheight = numlabel.TextHeight;
			// The same search is used for the number, with a floor of 15 and 10 scaled pixels of
			// padding added afterwards.
			while (numlabel.TextHeight <= lineheight && numlabel.Width > 15)
			{
				numlabel.SetSize(numlabel.Width - 1, numlabel.Height);
			}
			numlabel.SetSize(numlabel.Width + 10.0f * Game.Instance.ProportionalScreenSizeScaling, lineheight);
			// The number's right edge lands on statsEnd.X, on the name's row.
			numlabel.SetPosition(statsEnd.X - (numlabel.Width), statNameLabel.Y);
			numlabel.TextShadow = shadowSettings;
			AddChild(numlabel);

		
			Label stopslabel = GetLabel(20);
			stopslabel.Text = ". . . . . . . . . . . . . . . . . . . . . . . . . . . . . . . . . . . . . . . . . . ";
			stopslabel.HorizontalAlignment = HorizontalAlignment.Right;
			stopslabel.TextTrimming = TextTrimming.Character;
			// The dots take whatever width is left between name and number. Character trimming
			// cuts the long dot string to fit, and right alignment keeps the dots against the
			// number.
			stopslabel.SetSize(statsEnd.X - statsStart.X - statNameLabel.Width - numlabel.Width, numlabel.Height);
			stopslabel.SetPosition(statNameLabel.X + statNameLabel.Width, statNameLabel.Y);
			stopslabel.TextShadow = shadowSettings;
			AddChild(stopslabel);
			// Moves the next row down by one line height.
			m_numStats++;
		}
	}
}
