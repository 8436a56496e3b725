using System;
using System.Diagnostics;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Environment;
using Sce.PlayStation.Core.Input;
using Sce.PlayStation.HighLevel.GameEngine2D;
using Sce.PlayStation.HighLevel.UI;


	namespace SamuraiBeatdown
	{
		public class Layer : Node
		{
			public Layer()
			{
			}
		}
	
		public static class EntryPoint
		{
			/// <summary>
			/// Never returns. Each frame updates in a fixed order: scene switches, system events,
			/// touch input, scene logic, then audio. Rendering comes after all updates.
			/// </summary>
			public static void Run(string[] args)
			{
				// Director must come first. UISystem takes its GL context, and the Game
				// constructor reads the screen size from it.
				Director.Initialize(500, 400, null);
				UISystem.Initialize(Director.Instance.GL.Context);
			
				Game.Instance = new Game();
				Game.Instance.Init();
			
				Stopwatch sw = new Stopwatch();			
				
				// Must exist before the loop, because every frame feeds touch data into it.
				PlayerInput.Instance = new PlayerInput();
				while(true)
				{
					sw.Reset();
					sw.Start();
					
					///////////////////////////////////////////////////////////////////////////
					/////////////////////////////////////////////////////////////////////////// 
					/// First do all updating:
						
					// Let the screen manager perform any pending scene switches
					ScreenManager.Instance.Update();
					
					// Handle other system events 
					SystemEvents.CheckEvents();
					
					// Pass that input to the controller and the ui
					var touchData = Touch.GetData(0);
					UISystem.Update(touchData);
					// Touch data is read once per frame and shared, so the UI and gameplay see the
					// same touches.
					PlayerInput.Instance.Update(touchData);
			
					// Update the scene
					Director.Instance.Update();
					
					MenuMusicPlayer.Instance.Update();
					SoundEffectManager.Instance.Update();
					
					///////////////////////////////////////////////////////////////////////////
					/////////////////////////////////////////////////////////////////////////// 
					///// Next do all Rendering		
					// Clear the render Buffer and set the blend mode
					Director.Instance.GL.Context.Clear();
					// Additive blending is set before every scene render.
					Director.Instance.GL.SetBlendMode(BlendMode.Additive);
					Director.Instance.Render();

					// Render the UI and flip the screen.
					UISystem.Render();
					Director.Instance.GL.Context.SwapBuffers();
					Director.Instance.PostSwap();
					
					///////////////////////////////////////////////////////////////////////////
					/////////////////////////////////////////////////////////////////////////// 
					/// Finally sort out framerate options
					
					// Frame time, at least 1ms
					sw.Stop();
					// The 1 ms floor keeps the division below finite. A 0 ms frame counts as 1 ms,
					// which gives 1000 fps.
					float frameMs = (float) Math.Max (sw.ElapsedMilliseconds, 1.0);
					
					// Calculate the actual FPS
					float fps = 1000.0f / frameMs;
				}
			}
		}
	}
