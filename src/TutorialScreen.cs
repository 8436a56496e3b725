/*
 * Runs the playable part of the tutorial. It hosts the level and its effect layers, pauses play at
 * tap cues until the player taps as asked, and hands over to the combo explanation once the music
 * ends. InitScene fixes level 5 at difficulty 2. It adds the shared singleton layers only on the
 * first call after construction or DeinitScene, and reinitialises them on every call. Start then
 * switches CurrentStatus from INTRO_SCENE to PLAYING. Update drives the level only while PLAYING,
 * and during a cue it only reads input.
 */
using System.Collections.Generic;
using Sce.PlayStation.HighLevel.GameEngine2D;
using Sce.PlayStation.HighLevel.GameEngine2D.Base;

namespace SamuraiBeatdown
{
	public class TutorialScreen : Scene, InitableSceneOrScreen
	{
		public static TutorialScreen Instance;
		
		public enum TutorialStatus
		{
			INTRO_SCENE,
			PLAYING,
			WAITINGFORLEFTINPUT,
			WAITINGFORRIGHTINPUT,
			COMBO,
			FRENZY,
			FINISH
		}
		
		bool m_initialised;
		TutorialStatus CurrentStatus;
		
		public Sce.PlayStation.Core.Vector2 TitleCameraCenter
	    {
	        get;
	        set;
	    }
	
	    public Sce.PlayStation.Core.Vector2 CameraTarget
	    {
	        get;
	        set;
	    }
		
		public TutorialScreen()
		{
			m_initialised = false;
		}
		
		public void InitScene()
		{
			Director.Instance.GL.Context.SetClearColor(Colors.Black);
			SetupCamera();
			
			Game.Instance.CurrentLevel = 5;
			Game.Instance.CurrentDifficulty = 2;
			
			if(!m_initialised)
			{
				AddChild(ParallaxBackground.Instance);
				AddChild(ParticleEffectsManager.Instance);
				AddChild(Level.Instance);
				AddChild(Player.Instance.EffectManager); // putting this here so the player can go behind the character heads
				AddChild(AttackTextManager.Instance);
				AddChild(ScreenPulser.Instance);
				AddChild(UILayer.Instance);
			}
			
			ParallaxBackground.Instance.LoadResources(5);
			
			Level.Instance.Init(5, 2);
			
			ParticleEffectsManager.Instance.Init();
			AttackTextManager.Instance.Init();
			ScreenPulser.Instance.Init();
			UILayer.Instance.Init();
			
			CurrentStatus = TutorialStatus.INTRO_SCENE;
			
			m_initialised = true;
		}
		
		public void Start()
		{
			CurrentStatus = TutorialStatus.PLAYING;
			ParallaxBackground.Instance.Restart();
			Game.Instance.CurrentLevel = 5;
			Game.Instance.CurrentDifficulty = 2;
			Level.Instance.Start();
		}
		
		public void DeinitScene()
		{
			if(m_initialised)
			{				
				Level.Instance.Deinit();
				UILayer.Instance.Deinit();
				AttackTextManager.Instance.Deinit();
				ParticleEffectsManager.Instance.Deinit();
				ScreenPulser.Instance.Deinit();
				ParallaxBackground.Instance.Deinit();
				// Children are removed after each singleton is deinitialised. Clearing
				// m_initialised makes the next InitScene add them again.
				RemoveAllChildren(false);
				m_initialised = false;
			}
		}
		
		void SetupCamera()
	    {
	        Camera.SetViewFromViewport();
	        
	        var camera2D = Camera as Camera2D;
	        // With the height equal to the screen height and the centre at half the screen size,
	        // one world unit matches one pixel. For example, a 960x544 screen is centred on (480,
	        // 272).
	        camera2D.SetViewFromHeightAndCenter(Game.Instance.ActualScreenSize.Y, 
		                                        Game.Instance.ActualScreenSize / 2.0f);
	        
	        TitleCameraCenter = camera2D.Center;
	        CameraTarget = TitleCameraCenter;
	    }
		
		
		void UpdateInput()
		{
			Dictionary<int, bool> newTaps = PlayerInput.Instance.GetTaps();
			
			foreach(int touchId in newTaps.Keys)
			{
				bool down = newTaps[touchId];
				
				// A press clears a right-side cue and a release clears a left-side cue. Because
				// RemoveCue sets PLAYING, only the first matching tap in a batch clears it, and
				// the clearing tap still goes on to Level.Defend.
				if(down && CurrentStatus == TutorialStatus.WAITINGFORRIGHTINPUT)
				{
					RemoveCue();
				}
				else if(!down && CurrentStatus == TutorialStatus.WAITINGFORLEFTINPUT)
				{
					RemoveCue();
				}
				
				Level.Instance.Defend(down);
				PlayerInput.Instance.SetTouchAsAlreadyUsed(touchId);
			}
		}
		
		public void TappedEarly()
		{
			TutorialTapScreenPromptScene.Instance.TappedEarly();
		}
		
		public void TapCue(bool isFromRight)
		{
			Level.Instance.Pause();
			
			if(isFromRight)
			{
				CurrentStatus = TutorialStatus.WAITINGFORRIGHTINPUT;
				TutorialTapScreenPromptScene.Instance.ShowTapOnRight();
			}
			else
			{
				CurrentStatus = TutorialStatus.WAITINGFORLEFTINPUT;
				TutorialTapScreenPromptScene.Instance.ShowTapOnLeft();
			}
			
			PlayerInput.Instance.Reset();
		}
		
		public void RemoveCue()
		{
			Level.Instance.Unpause();
			CurrentStatus = TutorialStatus.PLAYING;
			TutorialTapScreenPromptScene.Instance.HideTaps();
		}
		
		public override void Update(float dt)
		{
			if(CurrentStatus == TutorialStatus.PLAYING)
			{
				// This is checked before any update, so the frame in which the music ends does no
				// further play. The level is paused, input is reset and the status becomes COMBO,
				// which stops all later updates here.
				if(Level.Instance.MusicFinished())
				{
					Level.Instance.Pause();
					PlayerInput.Instance.Reset();
					ScreenManager.Instance.SwitchToTutorialComboScene();
					CurrentStatus = TutorialStatus.COMBO;
					return;
				}
				
				base.Update(dt);
				
				UpdateInput();
	
				if(Level.Instance.PlayerOnScreen)
				{
					ParallaxBackground.Instance.Update(dt);
				}
				Level.Instance.Update(dt);
				AttackTextManager.Instance.Update(dt);
				ParticleEffectsManager.Instance.Tick(dt);
				UILayer.Instance.Update(dt);
			}
			if((CurrentStatus == TutorialStatus.WAITINGFORLEFTINPUT) 
			        || (CurrentStatus == TutorialStatus.WAITINGFORRIGHTINPUT))
			{
				UpdateInput();
			}

		}
	}
}
