/*
 * Plays named animations on a sprite and, when a timed one ends, falls back to a looping default
 * animation. Update advances a clock and stops the current animation once that clock passes its
 * total time. StopCurrentAnimation then calls ResumeDefaultAnimation. The default animation keeps
 * its own clock, which runs all the time, so it resumes mid-cycle rather than from its first
 * frame. When no animation is set at all, the sprite is moved off-screen.
 */
using System;
using Sce.PlayStation.Core;
using Sce.PlayStation.HighLevel.GameEngine2D;
using Sce.PlayStation.HighLevel.GameEngine2D.Base;

using Sce.PlayStation.Core.Graphics;

namespace SamuraiBeatdown
{
	public class AnimatedSprite : StaticSprite
	{
		public bool Running { get; set; }
		public float FrameTime { get; set; }

		protected AnimationDictionary m_animations;
		public string CurrentAnimationName;
		private Animation m_currentAnimation;
		private float m_currentAnimationTotalTime;
		private float m_currentAnimationTime;
		
		private string m_defaultAnimation;
		private float m_defaultAnimationTime;

		public string DefaultAnimation
		{
			set
			{
				m_defaultAnimation = value;
				// Choosing a new default restarts its own clock from zero.
				m_defaultAnimationTime = 0;
			}
		}

		protected bool Paused 
		{ 
			get; set; 
		}

		public AnimatedSprite (TextureInfo texture, AnimationDictionary animations, bool inList=false): base(texture)
		{
			m_animations = animations;
			Running = false;
			Paused = false;
			FrameTime = 1.0f / 15.0f; // we usually run on 15fps
		}

		public override void Update (float dt)
		{
			if (!Paused)
			{
				m_currentAnimationTime += dt;
				// This clock advances even while another animation plays, so the default can pick
				// up where it would have been.
				m_defaultAnimationTime += dt;
				// Looping and default animations have an infinite total time, so only timed
				// animations ever stop here.
				if (m_currentAnimationTime > m_currentAnimationTotalTime)
				{
					StopCurrentAnimation();
				}

				if (m_currentAnimation != null)
				{
					SetCurrentFrame(m_currentAnimation.GetFrame(m_currentAnimationTime,FrameTime));
				} else {
					// Parks the sprite far outside the visible area, because there is nothing to
					// draw.
					ScreenPosition = new Vector2(-1000,-1000);
				}
			}
			base.Update (dt);
		}

		public TextureCoords GetCurrentFrame()
		{
			return m_currentFrame;
		}

		public float RunAnimation(string actionName, bool loop)
		{
			return RunAnimation(actionName, m_animations.Get(actionName.ToLower()), loop);
		}
		public float RunAnimation(string actionName, float totalActionTime)
		{
			return RunAnimation(actionName, m_animations.Get(actionName.ToLower()), totalActionTime);
		}
		protected float RunAnimation(string name, Animation animation, bool loop)
		{
			// A non-looping run lasts one pass over its frames; for example, 6 frames at 1/15 s
			// gives 0.4 s.
			return RunAnimation(name, animation, loop ? float.PositiveInfinity : animation.NumFrames()*FrameTime);
		}

		protected float RunAnimation(string name, Animation animation, float totalActionTime)
		{
			// Position is read before StopCurrentAnimation and written back afterwards, so the new
			// animation starts where the sprite was.
			var currentPosition = this.Position;
			StopCurrentAnimation();
			this.Position = currentPosition;
			CurrentAnimationName = name;
			m_currentAnimation = animation;
			m_currentAnimationTotalTime = totalActionTime;
			m_currentAnimationTime = 0;
			Running = true;
			Visible = true;
			// Callers get the run length back (infinity for loops), which lets them schedule what
			// follows.
			return m_currentAnimationTotalTime;
		}
		
		public void StopCurrentAnimation()
		{
			CurrentAnimationName = null;
			m_currentAnimation = null;
			Running = false;
			ResumeDefaultAnimation();
		}

		public void ResumeDefaultAnimation()
		{
			if (m_defaultAnimation != null)
			{
				CurrentAnimationName = m_defaultAnimation;
				m_currentAnimation = m_animations.Get(m_defaultAnimation);
				// Continues from the default's own running clock, not from zero.
				m_currentAnimationTime = m_defaultAnimationTime;
				m_currentAnimationTotalTime = float.PositiveInfinity;
				Running = true;
			}
		}
		
	}
}
