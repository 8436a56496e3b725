/*
 * Runs one level of gameplay as a scene. InitScene sets up the camera, either loads or restarts
 * the parallax layers depending on whether the level changed, initialises the game singletons,
 * resets the score, and attaches the layers as children the first time. Update then works as a
 * per-frame state machine: it waits for a touch to start, then picks one branch from the death,
 * dying, finishing and playing cases, in that priority. Background and atlas textures are cached
 * on first request and released by the two Clear methods, and DeinitScene releases everything and
 * resets m_initialised so that the next InitScene rebuilds the scene from scratch.
 */
using System;
using System.Collections.Generic;
using Sce.PlayStation.Core.Environment;
using Sce.PlayStation.HighLevel.GameEngine2D;
using Sce.PlayStation.HighLevel.GameEngine2D.Base;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Audio;
using Sce.PlayStation.Core.Imaging;

namespace SamuraiBeatdown
{
	public class GameScreen : Scene, InitableSceneOrScreen
	{		
		// Fields
		public static GameScreen Instance;
		private bool m_finished = false;
		private bool m_initialised = false;
		private TextureInfo m_generalTexture = null;
		private TextureInfo m_whiteTexture = null;
		private TextureCoordsDictionary m_generalTextureCoords = null;
		private int m_level = 0;
		private int m_difficulty = 0;
		private Dictionary<string, TextureInfo> m_backgroundTextures = new Dictionary<string, TextureInfo>();
		private Dictionary<string, TextureCoordsDictionary> m_backgroundTextureCoords = new Dictionary<string, TextureCoordsDictionary>();
		
		// Properties
		public Vector2 TitleCameraCenter
		{
			get;
			set;
		}
		
		public Vector2 CameraTarget
		{
			get;
			set;
		}

		/// <summary>
		/// Loads a texture the first time a filename is asked for and returns that same cached
		/// instance afterwards, until ClearBackgroundTextures disposes the cache.
		/// </summary>
		public TextureInfo GetBackgroundTexture(string filename)
		{
			if (!m_backgroundTextures.ContainsKey(filename))
			{
				m_backgroundTextures[filename] = new TextureInfo(new Texture2D(filename, false));
			}
			return m_backgroundTextures[filename];
		}
		
		/// <summary>
		/// Coordinates are cached per filename in the same way and are cleared together with the
		/// background textures.
		/// </summary>
		public TextureCoordsDictionary GetBackgroundTextureCoords(string filename)
		{
			if (!m_backgroundTextureCoords.ContainsKey(filename))
			{
				m_backgroundTextureCoords[filename] = PackedTextureReader.Read(filename);
			}
			return m_backgroundTextureCoords[filename];
		}
		
		/// <summary>
		/// Loaded on first access; after ClearTextures nulls the field, the next access loads it
		/// again.
		/// </summary>
		public TextureInfo GeneralTexture
		{
			get
			{
				if (m_generalTexture == null)
				{
					m_generalTexture = new TextureInfo(new Texture2D("/Application/Content/General/Textures1.png", false));
				}
				return m_generalTexture;
			}
		}
		
		public TextureInfo WhiteTexture
		{
			get
			{
				if (m_whiteTexture == null)
				{
					m_whiteTexture = new TextureInfo(new Texture2D("/Application/Content/General/white.png", false));
				}
				return m_whiteTexture;
			}
		}

		public TextureCoordsDictionary GeneralTextureCoords
		{
			get 
			{
				if (m_generalTextureCoords == null)
				{
					m_generalTextureCoords = PackedTextureReader.Read("/Application/Content/General/Textures1.xml");
				}
				return m_generalTextureCoords; 
			}
		}
		
		
		// Constructor
		public GameScreen()
		{
			m_initialised = false;
			m_level = 0;
			m_difficulty = 0;
			m_finished = false;
		}
		
		// Methods
		public void InitScene()
		{
			// In the soak test, Next(0, 10) returns 0 to 9, so only one start in ten plans to die.
			if (Game.SOAK_TEST)
			{
				Console.Write("Playing level {0}, difficulty {1}\n", Game.Instance.CurrentLevel, Game.Instance.CurrentDifficulty);
				if (Game.Instance.Rand.Next(0, 10) == 0)
				{
					Game.PLAY_PERFECTLY = false;
					Console.Write("Planning to die\n");
				}
				else
				{
					Game.PLAY_PERFECTLY = true;
					Console.Write("Playing perfectly\n");
				}
			}

			Director.Instance.GL.Context.SetClearColor(Colors.Black);
			SetupCamera();

			// Resources are reloaded only on the first init or after a level change, and the old
			// level's cached backgrounds are disposed first. Replaying the same level only
			// restarts the already loaded layers.
			if (!m_initialised || Game.Instance.CurrentLevel != m_level)
			{
				ClearBackgroundTextures();
				ParallaxBackground.Instance.LoadResources(Game.Instance.CurrentLevel);
				ParallaxForeground.Instance.LoadResources(Game.Instance.CurrentLevel);
				ParallaxFrenzyBackground.Instance.LoadResources(Game.Instance.CurrentLevel);
			}
			else
			{
				ParallaxBackground.Instance.Restart();
				ParallaxForeground.Instance.Restart();
				ParallaxFrenzyBackground.Instance.Restart();
			}
			Level.Instance.Init(Game.Instance.CurrentLevel, Game.Instance.CurrentDifficulty);
			ParticleEffectsManager.Instance.Init();
			Player.Instance.EffectManager.Init();
			AttackTextManager.Instance.Init();
			ScreenPulser.Instance.Init();
			ScreenFlasher.Instance.Init();
			UILayer.Instance.Init();
			// The score for the current level and difficulty is reset on every init, so a replay
			// starts from zero.
			Game.Instance.GameData.LevelsData[Game.Instance.CurrentLevel].DifficultiesData[Game.Instance.CurrentDifficulty].ResetScore();
			// Children are attached only once, because the flag survives replays. The sequence
			// sets the layering, from the parallax background at the back to the screen flasher in
			// front.
			if (!m_initialised)
			{
				AddChild(ParallaxBackground.Instance);
				AddChild(ParallaxFrenzyBackground.Instance);
				AddChild(ParticleEffectsManager.Instance);
				AddChild(Level.Instance);
				AddChild(Player.Instance.EffectManager);
				AddChild(AttackTextManager.Instance);
				AddChild(ParallaxForeground.Instance);
				AddChild(ScreenPulser.Instance);
				AddChild(UILayer.Instance);
				AddChild(ScreenFlasher.Instance);
			}
			// Stored so that the next InitScene can tell whether the level has changed.
			m_level = Game.Instance.CurrentLevel;
			m_difficulty = Game.Instance.CurrentDifficulty;
			m_initialised = true;
			m_finished = false;
		}

		/// <summary>
		/// Disposes both the underlying Texture2D and its TextureInfo. The coordinate dictionaries
		/// hold no textures and are simply dropped.
		/// </summary>
		public void ClearBackgroundTextures()
		{
			foreach (TextureInfo texInfo in m_backgroundTextures.Values)
			{
				texInfo.Texture.Dispose();
				texInfo.Dispose();
			}
			m_backgroundTextures.Clear();
			m_backgroundTextureCoords.Clear();
		}
		
		public void ClearTextures()
		{
			if (m_generalTexture != null)
			{
				m_generalTexture.Texture.Dispose();
				m_generalTexture.Dispose();
				m_generalTexture = null;
			}
			
			if (m_whiteTexture != null)
			{
				m_whiteTexture.Texture.Dispose();
				m_whiteTexture.Dispose();
				m_whiteTexture = null;
			}
			
			if (m_generalTextureCoords != null)
			{
				m_generalTextureCoords = null;
			}
		}
		
		/// <summary>
		/// Clearing m_initialised makes the next InitScene reload the resources and add the
		/// children again after RemoveAllChildren.
		/// </summary>
		public void DeinitScene()
		{
			ClearTextures();
			ClearBackgroundTextures();
			
			Player.Instance.Deinit();
			Level.Instance.Deinit();
			UILayer.Instance.Deinit();
			AttackTextManager.Instance.Deinit();
			
			ParticleEffectsManager.Instance.Deinit();

			ScreenPulser.Instance.Deinit();
			ScreenFlasher.Instance.Deinit();
			ParallaxBackground.Instance.Deinit();
			ParallaxForeground.Instance.Deinit();
			ParallaxFrenzyBackground.Instance.Deinit();
			
			RemoveAllChildren(false);
			m_initialised = false;
		}
		
		/// <summary>
		/// Fits the view to the actual screen height and centres it on half the screen size. For
		/// example, a 960 by 544 screen gives a centre of (480, 272), which both camera properties
		/// start from.
		/// </summary>
		private void SetupCamera()
		{
			Camera.SetViewFromViewport();
			var cam = Camera as Camera2D;
			cam.SetViewFromHeightAndCenter(Game.Instance.ActualScreenSize.Y, Game.Instance.ActualScreenSize / 2f);
			this.TitleCameraCenter = cam.Center;
			CameraTarget = TitleCameraCenter;
		}

		/// <summary>
		/// Each tap is keyed by touch, and its value tells the side to defend from (true means from
		/// the right). It is then marked used so that it is not handled twice.
		/// </summary>
		private void UpdateInput()
		{
			var touches = PlayerInput.Instance.GetTaps();
			foreach (var t in touches.Keys)
			{
				bool fromRight = touches[t];
				
				Level.Instance.Defend(fromRight);
				
				PlayerInput.Instance.SetTouchAsAlreadyUsed(t);
			}			
		}
		
		private void SwitchToLevelStats()
		{
			// Play time is recorded and the run marked complete before writing the data, so the
			// saved file includes this run.
			Game.Instance.GameData.AddTimePlayed(Level.Instance.CurrentTime);
			Game.Instance.GameData.LevelsData[Game.Instance.CurrentLevel].DifficultiesData[Game.Instance.CurrentDifficulty].Complete();
			GameDataWriter.Write(Game.Instance.GameData);
			ScreenManager.Instance.SwitchToLevelStatsScene();
		}

		public void PauseGame()
		{
			Level.Instance.Pause();
			Player.Instance.PauseSchedulerAndActions();
			ScreenManager.Instance.PauseGameScreen();
			// Input is reset on both pause and unpause, so touches made during the switch don't
			// carry over into play.
			PlayerInput.Instance.Reset();
		}

		public void UnpauseGame()
		{
			Level.Instance.Unpause();
			Player.Instance.ResumeSchedulerAndActions();
			ScreenManager.Instance.UnpauseGameScreen();
			PlayerInput.Instance.Reset();
		}
		
		/// <summary>
		/// After this, Update sees Finishing together with PlayerOffScreen and moves on to the
		/// stats screen.
		/// </summary>
		public void BackgroundsFinishedEnding()
		{
			// Called when the backgrounds have finished scrolling
			Level.Instance.MovePlayerOffScreen();
		}

		// Update the game state
		public override void Update(float dt)
		{
			if (!Level.Instance.Started)
			{
				// The starting touch is cleared by Reset so that it isn't also read as a defend
				// tap. Until a touch comes, only the UI and the flasher animate.
				if (PlayerInput.Instance.AnyTouch() || Game.SOAK_TEST)
				{
					PlayerInput.Instance.Reset();
					Level.Instance.Start();
				}
				else
				{
					UILayer.Instance.Update(dt);
					ScreenFlasher.Instance.Update(dt);
					return;
				}
			}
			
			// Once m_finished is set, nothing more is updated, so the death handling runs only
			// once.
			if (!m_finished)
			{
				// Soak-test random pause: only between 5 and 60 seconds into the level, with a 1
				// in 5000 chance per frame.
				if (Game.SOAK_TEST && !Level.Instance.Paused && 60f > Level.Instance.CurrentTime && Level.Instance.CurrentTime > 5f && Game.Instance.Rand.Next(0, 5000) == 0)
				{
					Console.Write("pause\n");
					PauseGame();
				}
				else if (Level.Instance.Dead)
				{
					m_finished = true;
					Level.Instance.Pause();
					Game.Instance.GameData.AddTimePlayed(Level.Instance.CurrentTime);
					GameDataWriter.Write(Game.Instance.GameData);
					ScreenManager.Instance.SwitchToDeathScreen();
				}
				else if (Level.Instance.Dying)
				{
					base.Update(dt);
					Level.Instance.Update(dt);
					ParticleEffectsManager.Instance.Tick(dt);
					AttackTextManager.Instance.Update(dt);
					return;
				}
				else if (Level.Instance.Finishing && Level.Instance.PlayerOffScreen)
				{
					SwitchToLevelStats();
				}
				else if (Level.Instance.Finishing)
				{
					base.Update(dt);
					Level.Instance.Update(dt);
					ParticleEffectsManager.Instance.Tick(dt);
					AttackTextManager.Instance.Update(dt);
					if (!ParallaxBackground.Instance.Ended)
					{
						ParallaxBackground.Instance.Update(dt);
						ParallaxForeground.Instance.Update(dt);
						ParallaxFrenzyBackground.Instance.Update(dt);
					}
				}
				else if (!Level.Instance.Paused)
				{
					// Zero health starts the dying sequence. Frenzy is stopped and the frenzy
					// background is updated once in that same frame.
					if (Player.Instance.Health <= 0 && !Level.Instance.Dying)
					{
						Player.Instance.StopFrenzy(true);
						ParallaxFrenzyBackground.Instance.Update(dt);
						Level.Instance.Die();
					}
					else if (Level.Instance.MusicFinished())
					{				
						Player.Instance.StopFrenzy(true);
						ParallaxFrenzyBackground.Instance.Update(dt);
						Level.Instance.Finish();
						ParallaxBackground.Instance.End();
					}
					else
					{
						base.Update(dt);
						UILayer.Instance.UpdateInput();
						UpdateInput();
						// The parallax layers scroll only while the player is on screen.
						if (Level.Instance.PlayerOnScreen)
						{
							ParallaxBackground.Instance.Update(dt);
							ParallaxFrenzyBackground.Instance.Update(dt);
							ParallaxForeground.Instance.Update(dt);
						}
						Level.Instance.Update(dt);
						AttackTextManager.Instance.Update(dt);
						ParticleEffectsManager.Instance.Tick(dt);
						UILayer.Instance.Update(dt);
						ScreenFlasher.Instance.Update(dt);
					}
				}
			}
		}
	}
}
