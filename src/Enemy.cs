/*
 * A pooled enemy or projectile sprite that is switched on and off rather than recreated. Start and
 * Stop toggle Active, which pauses the sprite, and they attach or detach it and its optional
 * shadow from sprite lists the owner assigns. BeAttacked and Escape play sounds or spawn particles
 * at the sprite's quad and then call Stop, so each of them ends the enemy's current run.
 */
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Input;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.HighLevel.GameEngine2D;
using SamuraiBeatdown;
using Sce.PlayStation.HighLevel.GameEngine2D.Base;

namespace SamuraiBeatdown
{
	public class Enemy : AnimatedSprite
	{
		public Enemy (TextureInfo texture, AnimationDictionary animations) : base(texture, animations, false)
		{
			Active = false;
			DefaultAnimation = "run";
			SpriteCentre = new Vector2(0, 0);
			ParticleColours = new Vector4[] { };
		}
		
		/////////////
		// Animation
		/////////////
		
		public void Start()
		{
			// Resets any spin left from a previous run as a rotating projectile back to the
			// unrotated direction.
			Rotation = new Vector2(1, 0);
			Active = true;
			DefaultAnimation = "run";
			SetCurrentFrame(m_animations.Get("run").GetFrame(0, 10));
			if (SpriteList != null)
			{
				SpriteList.AddChild(this);				
			}
			if (ShadowSpriteList != null && ShadowSprite != null)
			{
				ShadowSpriteList.AddChild(ShadowSprite);
			}
		}
		
		public void Stop()
		{
			StopCurrentAnimation();
			// Parks the sprite far off screen so a stopped enemy cannot appear at its last place.
			ScreenPosition = new Vector2(-1000, -1000);
			Active = false;
			if (SpriteList != null)
			{
				SpriteList.RemoveChild(this, false);
			}
			if (ShadowSpriteList != null && ShadowSprite != null)
			{
				ShadowSpriteList.RemoveChild(ShadowSprite, false);
			}
		}
		
		public void Attack()
		{
			DefaultAnimation = null;
			RunAnimation("attack", false);
		}
		
		public bool IsRunningAttack()
		{
			return (CurrentAnimationName == "attack");
		}
		
		private void PlayGlassSound()
		{
			int rand = Game.Instance.Rand.Next(0, 4);
			SoundEffectManager.Instance.PlaySound("Kill" + rand + ".wav");
			// The Kill index starts at 0, but this index starts at 1, so the smash file name is
			// EnemySmash0 followed by a nonzero digit.
			rand = Game.Instance.Rand.Next(1, 4);
			SoundEffectManager.Instance.PlaySound("EnemySmash0" + rand + ".wav");
		}
		
		public void BeAttacked()
		{
			PlayGlassSound();
			if (IsProjectile)
			{
				ParticleEffectsManager.Instance.AddProjectileKilledEffect(TOTAL_PARTICLES, new Bounds2(Position, Position + Quad.S));
			}
			else
			{
				// The 20 particles are split by integer division: with 3 colours each gets 6, for
				// 18 in all.
				int particlesPerColour = TOTAL_PARTICLES / ParticleColours.Length;
				foreach(Vector4 col in ParticleColours)
				{
					ParticleEffectsManager.Instance.AddEnemyKilledEffect(particlesPerColour, new Bounds2(Position, Position + Quad.S), col);
				}
			}
			Stop();
		}
		
		public void Escape()
		{
			int numBirds = 40;
			// A box half the quad's size, shifted a quarter of the width along X and 60 along Y. A
			// 200 by 160 quad gives a 100 by 80 box starting at Position plus (50, 60).
			Bounds2 positionBounds = new Bounds2(Vector2.Zero, Quad.S / 2) + Position + Vector2.UnitX * Quad.S / 4 + Vector2.UnitY * 60;
			if (IsProjectile)
			{
				ParticleEffectsManager.Instance.AddProjectileEscapeEffect(numBirds, positionBounds);
			}
			else
			{
				ParticleEffectsManager.Instance.AddBirds(numBirds, positionBounds);
				ParticleEffectsManager.Instance.AddSmoke(numBirds, positionBounds);
			}
			Stop();
		}

		public override void Update (float dt)
		{
			if (Active)
			{
				base.Update (dt);
				if (IsRotatingProjectile)
				{
					// Rotating projectiles are never mirrored, and they are re-centred each frame
					// so they turn about their middle by 20 × dt, positive when coming from the
					// right and negative otherwise.
					FlipU = false;
					this.CenterSprite(Vector2.One * 0.5f);
					Rotate(20 * dt  * (ProjectileFromRight ? 1 : -1));									
				}
			}
		}

		public bool Active {
			// Pausing follows activity, so an inactive sprite does not advance its animation.
			private set{
				m_active = value;
				Paused = !m_active;
			}
			get{
				return m_active;
			}
		}

		///////
		// GET/SET
		///////
		
		public Vector4[] ParticleColours { get; set; }
		
		public Vector4[] EscapeParticleColours { get; set; }
		
		public SpriteList SpriteList { get; set; }
		
		public bool IsProjectile { get; set; }
		public bool IsRotatingProjectile { get; set; }
		public bool ProjectileFromRight { get; set; }
		
		public StaticSprite ShadowSprite { get; set; }
		public SpriteList ShadowSpriteList { get; set; }
		
		private bool m_active;
		
		private const int TOTAL_PARTICLES = 20;

	}
}
