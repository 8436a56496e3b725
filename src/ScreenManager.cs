using System;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Imaging;
using Sce.PlayStation.HighLevel.GameEngine2D;
using Sce.PlayStation.HighLevel.GameEngine2D.Base;
using Sce.PlayStation.HighLevel.UI;

namespace SamuraiBeatdown
{
	public partial class ScreenManager
	{
		public static ScreenManager Instance;
		
		public bool IsInMenu { get; set; }
		
		public Action NextAction { get; set; }

		/// <summary>
		/// Every scene DeinitAllBut may tear down; a scene left out here is never deinited by a
		/// switch.
		/// </summary>
		private InitableSceneOrScreen[] m_allScenes;
		
		public bool m_tutorial;
		
		// The hack continues
		private bool m_initingGameScreen;
		/// <summary>
		/// Frames left before DisplayGameScreen; Update counts it down only while
		/// m_initingGameScreen is set.
		/// </summary>
		private int m_displayGameScreenIn;


		/// <summary>
		/// Runs once per frame. The frame that shows the game screen returns early, so a queued
		/// NextAction waits one more frame.
		/// </summary>
		public void Update()
		{
			// The second part of the whackiness to get the game screen to render and update initially
			if(m_initingGameScreen)
			{
				m_displayGameScreenIn--;
				if(m_displayGameScreenIn <= 0)
				{
					// It took long enough! Surely we have enough stuff rendered now?
					m_initingGameScreen = false;
					DisplayGameScreen();
					return;
				}
			}
			
			// This method is needed to allow scenes and screens to be changed
			// if a switch is attempted on the first loop the screen has an unpopulated list
			if(NextAction != null)
			{
				// Cleared after the call, so a NextAction set during the call is discarded.
				NextAction.DynamicInvoke();
				NextAction = null;
			}
		}
		
		
		/// <summary>
		/// Every singleton must exist before m_allScenes is built from them. The director starts on
		/// GameScreen and the UI moves straight to the splash screen.
		/// </summary>
		public ScreenManager ()
		{
			EmptyScene.Instance = new EmptyScene();
			SaveDataCorruptedScene.Instance = new SaveDataCorruptedScene();
			BeatnikSplashScene.Instance = new BeatnikSplashScene();
			MenuScene.Instance = new MenuScene();
			OptionsScene.Instance = new OptionsScene();
			CreditsScene.Instance = new CreditsScene();
			LevelSelectScene.Instance = new LevelSelectScene();
			DifficultySelectScene.Instance = new DifficultySelectScene();
			
			LoadingScene.Instance = new LoadingScene();
			GameScreen.Instance = new GameScreen();
			PauseScene.Instance = new PauseScene();
			PlayerDeathScene.Instance = new PlayerDeathScene();  // Though this is a screen it would look wrong as a layer so just keep it here
			
			LevelStatsScene.Instance = new LevelStatsScene();

			NarrativeScene.Instance = new NarrativeScene();

			TutorialScreen.Instance = new TutorialScreen();
			TutorialIntroScene.Instance = new TutorialIntroScene();
			TutorialComboScene.Instance = new TutorialComboScene();
			TutorialTapScreenPromptScene.Instance = new TutorialTapScreenPromptScene();
			TutorialFrenzyScene.Instance = new TutorialFrenzyScene();
			TutorialEndScene.Instance = new TutorialEndScene();

			
			m_allScenes = new InitableSceneOrScreen[] {
				EmptyScene.Instance,
				SaveDataCorruptedScene.Instance,
				BeatnikSplashScene.Instance,
				MenuScene.Instance,
				OptionsScene.Instance,
				CreditsScene.Instance,
				LoadingScene.Instance,
				LevelSelectScene.Instance,
				DifficultySelectScene.Instance,
				GameScreen.Instance,
				PauseScene.Instance,
				PlayerDeathScene.Instance,
				LevelStatsScene.Instance,
				NarrativeScene.Instance,
				TutorialScreen.Instance,
				TutorialIntroScene.Instance,
				TutorialComboScene.Instance,
				TutorialTapScreenPromptScene.Instance,
				TutorialFrenzyScene.Instance,
				TutorialEndScene.Instance
			};
			
			// Starting scene
			Director.Instance.RunWithScene(GameScreen.Instance, true);
			SwitchToBeatnikSplashScreen();
		}
		
		
		// Deinit all except the ones to keep
		private void DeinitAllBut(params InitableSceneOrScreen[] keepAsIs)
		{
			// Kept scenes are matched by reference; every other scene gets DeinitScene whether or
			// not it was inited.
			foreach(var curScene in m_allScenes)
			{
				bool keepThis = false;
				foreach(var keepScene in keepAsIs)
				{
					if(curScene == keepScene)
					{
						keepThis = true;
						break;
					}
				}
				
				if(!keepThis)
					curScene.DeinitScene();
			}
			
			UIFont.ClearCache();
			System.GC.Collect();
			// UnscheduleAll also drops work scheduled by kept scenes; they are inited after it, so
			// their InitScene can schedule again.
			Scheduler.Instance.UnscheduleAll();
			
			// Add any that were specified
			foreach(var keepScene in keepAsIs)
				keepScene.InitScene();
		}
		
		// Deinit all except the ones to keep
		private void DeinitAllButNoInit(params InitableSceneOrScreen[] keepAsIs)
		{
			// Same teardown as DeinitAllBut, but kept scenes are left as they are; the caller
			// inits them.
			foreach(var curScene in m_allScenes)
			{
				bool keepThis = false;
				foreach(var keepScene in keepAsIs)
				{
					if(curScene == keepScene)
					{
						keepThis = true;
						break;
					}
				}
				
				if(!keepThis)
					curScene.DeinitScene();
			}
			
			UIFont.ClearCache();
			System.GC.Collect();
			Scheduler.Instance.UnscheduleAll();
		}
		
		public void SwitchToBadSaveDataScreen(String errorMessage)
		{
			DeinitAllBut(SaveDataCorruptedScene.Instance);
			// Set after DeinitAllBut, which has just built the message widget; any earlier the
			// text would be dropped.
			SaveDataCorruptedScene.Instance.SetMessage(errorMessage);
			
			UISystem.PopScene();
			UISystem.SetScene(SaveDataCorruptedScene.Instance);

			IsInMenu = true;
		}
		
		public void SwitchToBeatnikSplashScreen()
		{
			DeinitAllBut(BeatnikSplashScene.Instance);
			
			UISystem.PopScene();
			UISystem.SetScene(BeatnikSplashScene.Instance);

			IsInMenu = true;
		}
		
		public void SwitchToNarrativeScreen()
		{
			DeinitAllBut(NarrativeScene.Instance);

			UISystem.PopScene();
			UISystem.SetScene(NarrativeScene.Instance);

			IsInMenu = true;
		}
		
		public void SwitchToMenuScreen()
		{
			// Hack for the menu
			m_tutorial = false;
			
			// These scenes aren't scenes, they are held as children in UI
			DeinitAllBut(DifficultySelectScene.Instance, LevelSelectScene.Instance, MenuScene.Instance, OptionsScene.Instance);

			UISystem.SetScene(MenuScene.Instance);
			
			IsInMenu = true;
		}
		
		public void SwitchToOptionsScene()
		{
			// These scenes aren't scenes, they are held as children in UI
			DeinitAllBut(DifficultySelectScene.Instance, LevelSelectScene.Instance, MenuScene.Instance, OptionsScene.Instance);
			
			UISystem.SetScene(OptionsScene.Instance);
			
			IsInMenu = true;
		}
		
		public void SwitchToCreditsScene()
		{
			DeinitAllBut(DifficultySelectScene.Instance, LevelSelectScene.Instance, MenuScene.Instance, OptionsScene.Instance, CreditsScene.Instance);
			UISystem.SetScene(CreditsScene.Instance);
			
			IsInMenu = true;
		}
		
		public void SwitchToDifficultySelectScreen()
		{
			// These scenes aren't scenes, they are held as children in UI
			DeinitAllBut(DifficultySelectScene.Instance, LevelSelectScene.Instance, MenuScene.Instance, OptionsScene.Instance);

			UISystem.SetScene(DifficultySelectScene.Instance);
			
			IsInMenu = true;
		}
		
		public void SwitchToLevelSelectScreen()
		{
			// These scenes aren't scenes, they are held as children in UI
			DeinitAllBut(DifficultySelectScene.Instance, LevelSelectScene.Instance, MenuScene.Instance, OptionsScene.Instance);
			// Called after DeinitAllBut has re-inited the level select scene.
			LevelSelectScene.Instance.SetDifficulty(Game.Instance.CurrentDifficulty, Game.Instance.CurrentLevel);

			UISystem.SetScene(LevelSelectScene.Instance);
			
			IsInMenu = true;
		}
		
		private static int m_numGames = 0;
		
		public void SwitchToGameScreen() {
			m_numGames++;
			
			// We need to swap in the loading screen, because heinous load times
			LoadingScene.Instance.InitScene();
			UISystem.SetScene(LoadingScene.Instance);
			QuickRender();
			
			// Stop the menu music
			MenuMusicPlayer.Instance.Stop();

			IsInMenu = false;
			
			// Pause and death scenes survive a game start; GameScreen is inited later by
			// DisplayGameScreen, not here.
			DeinitAllButNoInit(GameScreen.Instance, PauseScene.Instance, PlayerDeathScene.Instance, LoadingScene.Instance);
			
			// I'm not pleased with this, but I have to wait until the game screen is all inited before I use it to display!!
			// Need to keep the loading scene up for a while! UISystem doesn't have a concept of allowing removal of just one layer
			// so we're going to do a glorious VERY expensive hack
			// We use 5 as that gives time to init the gamescreen fully, but not too long during which game time may elapse
			m_displayGameScreenIn = 5;
			m_initingGameScreen = true;
		}
		
		/// <summary>
		/// Runs from Update when the countdown reaches zero; the UI layer becomes EmptyScene so
		/// nothing covers play.
		/// </summary>
		public void DisplayGameScreen()
		{
			GameScreen.Instance.InitScene();
			Director.Instance.ReplaceScene(GameScreen.Instance);
			GameScreen.Instance.ScheduleUpdate();
			UISystem.SetScene(EmptyScene.Instance);
			PlayerInput.Instance.Reset();
		}
		
		/// <summary>
		/// Only the UI layer changes; the game screen is not deinited.
		/// </summary>
		public void PauseGameScreen() {
			PauseScene.Instance.InitScene();
			UISystem.SetScene(PauseScene.Instance);
		}
		
		public void UnpauseGameScreen() {
			UISystem.SetScene(EmptyScene.Instance);
		}

		/// <summary>
		/// No teardown: SwitchToGameScreen kept PlayerDeathScene, so after the first death
		/// InitScene here only resets its timer.
		/// </summary>
		public void SwitchToDeathScreen()
		{
			PlayerDeathScene.Instance.InitScene();
			UISystem.SetScene(PlayerDeathScene.Instance);
		}
		
		public void SwitchToLevelStatsScene()
		{
			// There's a possibility we are in tutorial...
			m_tutorial = false;
			// These scenes aren't scenes, they are held as children in UI
			DeinitAllBut(LevelStatsScene.Instance);

			UISystem.SetScene(LevelStatsScene.Instance);
		
			IsInMenu = true;
		}
		
		/// <summary>
		/// The tutorial replaces the director's scene and shows its intro in the UI layer on top.
		/// </summary>
		public void SwitchToTutorialScene()
		{
			m_tutorial = true;
			IsInMenu = false;
			MenuMusicPlayer.Instance.Stop();
			
			DeinitAllBut(TutorialScreen.Instance, TutorialIntroScene.Instance, TutorialComboScene.Instance, TutorialTapScreenPromptScene.Instance, TutorialFrenzyScene.Instance, TutorialEndScene.Instance);
			Director.Instance.ReplaceScene(TutorialScreen.Instance);
			TutorialScreen.Instance.ScheduleUpdate();
			
			UISystem.SetScene(TutorialIntroScene.Instance);
			PlayerInput.Instance.Reset();
		}
		
		public void SwitchToTutorialPlayScene()
		{
			UISystem.SetScene(TutorialTapScreenPromptScene.Instance);
			
			TutorialScreen.Instance.Start();
		}
		
		public void SwitchToTutorialComboScene()
		{
			UISystem.SetScene(TutorialComboScene.Instance);
		}
		
		public void ExitToTutorialTapScreenPromptScene()
		{
			UISystem.SetScene(EmptyScene.Instance);
		}
		
		public void SwitchToTutorialFrenzyScene()
		{
			UISystem.SetScene(TutorialFrenzyScene.Instance);
		}
		
		public void SwitchToTutorialEndScene()
		{
			UISystem.SetScene(TutorialEndScene.Instance);
		}
		
		/// <summary>
		/// Draws one frame outside the main loop so the scene just set is visible before blocking
		/// work.
		/// </summary>
		public static void QuickRender()
		{
			Director.Instance.GL.Context.Clear();
			Director.Instance.GL.SetBlendMode(BlendMode.Additive);
			Director.Instance.Render();
			UISystem.Render();
			Director.Instance.GL.Context.SwapBuffers();
			Director.Instance.PostSwap();
			
		}
	}
}
