/*
 * Plays a two-phase screen transition. A full-screen sprite holding a snapshot of the outgoing
 * scene fades out over the first half of Time. It is then swapped for a snapshot of the incoming
 * scene, which fades in over the second half. The fading is done on TransitionUIElement's alpha,
 * the element that holds whichever snapshot is current. Each snapshot is disposed as soon as its
 * phase ends, and OnStop frees any that remain if the transition stops early.
 */
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Imaging;
using Sce.PlayStation.HighLevel.UI;

namespace SamuraiBeatdown
{
	public class CrossFadeTransitionViaWhite : Sce.PlayStation.HighLevel.UI.Transition
	{
		/// <summary>
		/// Default duration used by the parameterless constructor, in the same units as
		/// TotalElapsedTime.
		/// </summary>
		private const float defaultTime = 300.0f;
		private Sce.PlayStation.HighLevel.UI.UISprite prevSprt;
		private Sce.PlayStation.HighLevel.UI.UISprite nextSprt;

		public float Time { get; set; }

		public CrossFadeTransitionViaWhite()
			: this(defaultTime)
		{
		}

		public CrossFadeTransitionViaWhite(float time)
		{
			Time = time;
			// Selects drawing of TransitionUIElement, the element that holds the snapshot sprites
			// and whose alpha OnUpdate animates.
			DrawOrder = Sce.PlayStation.HighLevel.UI.TransitionDrawOrder.TransitionUIElement;
		}

		/// <summary>
		/// Public so the outgoing scene can be captured before the transition starts; OnStart only
		/// captures it when prevSprt is still null. The unit is shifted back by half the
		/// framebuffer and the sprite is placed at the framebuffer centre, so the image covers
		/// exactly 0..width by 0..height.
		/// </summary>
		public void SetPrevSprite()
		{
			prevSprt = new Sce.PlayStation.HighLevel.UI.UISprite(1);
			prevSprt.Image = GetCurrentSceneRenderedImage();

			prevSprt.ShaderType = ShaderType.ColorTexture;
			prevSprt.BlendMode = Sce.PlayStation.HighLevel.UI.BlendMode.Normal;

			Sce.PlayStation.HighLevel.UI.UISpriteUnit unit = prevSprt.GetUnit(0);

			unit.Width = UISystem.FramebufferWidth;
			unit.Height = UISystem.FramebufferHeight;

			unit.X = -UISystem.FramebufferWidth / 2.0f;
			unit.Y = -UISystem.FramebufferHeight / 2.0f;

			prevSprt.X = UISystem.FramebufferWidth / 2.0f;
			prevSprt.Y = UISystem.FramebufferHeight / 2.0f;
		}

		/// <summary>
		/// Disposes the captured image along with the sprite and clears the field, so a second
		/// call, or a call with no sprite, does nothing.
		/// </summary>
		private void CleanupPrevSprite()
		{
			if (prevSprt != null)
			{
				prevSprt.Image.Dispose();
				prevSprt.Dispose();
				prevSprt = null;
			}
		}

		private void SetNextSprite()
		{
			nextSprt = new Sce.PlayStation.HighLevel.UI.UISprite(1);
			nextSprt.Image = GetNextSceneRenderedImage();

			nextSprt.ShaderType = ShaderType.ColorTexture;
			nextSprt.BlendMode = Sce.PlayStation.HighLevel.UI.BlendMode.Normal;

			Sce.PlayStation.HighLevel.UI.UISpriteUnit unit = nextSprt.GetUnit(0);

			unit.Width = UISystem.FramebufferWidth;
			unit.Height = UISystem.FramebufferHeight;

			unit.X = -UISystem.FramebufferWidth / 2.0f;
			unit.Y = -UISystem.FramebufferHeight / 2.0f;

			nextSprt.X = UISystem.FramebufferWidth / 2.0f;
			nextSprt.Y = UISystem.FramebufferHeight / 2.0f;
		}

		private void CleanupNextSprite()
		{
			if (nextSprt != null)
			{
				nextSprt.Image.Dispose();
				nextSprt.Dispose();
				nextSprt = null;
			}
		}

		protected override void OnStart()
		{
			// Drops a next-scene snapshot left over from an earlier run before the instance is
			// reused.
			CleanupNextSprite();
			if (prevSprt == null)
				SetPrevSprite();
			TransitionUIElement.AddChildFirst(prevSprt);
			TransitionUIElement.BlendMode = Sce.PlayStation.HighLevel.UI.BlendMode.Normal;
		}

		protected override Sce.PlayStation.HighLevel.UI.TransitionUpdateResponse OnUpdate(float elapsedTime)
		{
			// First half: alpha goes from 1 to 0; with Time 300 and 75 elapsed, 75/150 gives alpha
			// 0.5.
			if (TotalElapsedTime < Time / 2)
			{
				TransitionUIElement.Alpha = AnimationUtility.LinearInterpolator(1.0f, 0.0f, TotalElapsedTime / (Time / 2));
				return Sce.PlayStation.HighLevel.UI.TransitionUpdateResponse.KeepGoing;
			}
			else if (TotalElapsedTime < Time)
			{
				if (prevSprt != null) // very first time only
				{
					TransitionUIElement.RemoveChild(prevSprt);
					CleanupPrevSprite();
					SetNextSprite();
					TransitionUIElement.AddChildLast(nextSprt);
				}
				// The second half restarts the ratio at zero: at 225 elapsed, (225-150)/150 gives
				// alpha 0.5 on the way back up.
				TransitionUIElement.Alpha = AnimationUtility.LinearInterpolator(0.0f, 1.0f, (TotalElapsedTime - Time / 2) / (Time / 2));
				return Sce.PlayStation.HighLevel.UI.TransitionUpdateResponse.KeepGoing;
			}
			// Once Time has passed, the incoming snapshot is removed and freed before Finished is
			// reported.
			TransitionUIElement.RemoveChild(nextSprt);
			CleanupNextSprite();
			return Sce.PlayStation.HighLevel.UI.TransitionUpdateResponse.Finished;
		}

		/// <summary>
		/// Frees whichever snapshot is still held if the transition is stopped midway.
		/// </summary>
		protected override void OnStop()
		{
			CleanupPrevSprite();
			CleanupNextSprite();
		}
	}
}
