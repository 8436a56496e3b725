/*
 * Times one enemy's strike against the player and grades the player's counter. Each frame,
 * SetProgress maps the music time to a parameter t that reaches 1 at EndTime. When t reaches 0 it
 * borrows an Enemy from EnemyPool and moves it along the Curve, and it hits the player once t
 * passes the widest window. BeAttacked grades a player strike by t and releases the enemy on
 * success.
 */
using System;
using System.Linq;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Imaging;
using Sce.PlayStation.Core.Input;
using Sce.PlayStation.HighLevel.GameEngine2D;
using Sce.PlayStation.HighLevel.GameEngine2D.Base;

namespace SamuraiBeatdown
{
	public class EnemyAttack
	{
		private static float SPLINE_TIME = 2.0f;
		
		public static float POOR_ATTACK_MIN = 0.75f;
		public static float POOR_ATTACK_MAX = 1.15f;
		public static float GOOD_ATTACK_MIN = 0.85f;
		public static float GOOD_ATTACK_MAX = 1.1f;
		public static float PERFECT_ATTACK_MIN = 0.95f;
		public static float PERFECT_ATTACK_MAX = 1.05f;
		
		/// <summary>
		/// Static initialisers run in source order, so these must follow the constants they read;
		/// they come to 0.75 and 1.15.
		/// </summary>
		private static float ATTACK_MIN = System.Math.Min(POOR_ATTACK_MIN, System.Math.Min(GOOD_ATTACK_MIN, PERFECT_ATTACK_MIN));
		private static float ATTACK_MAX = System.Math.Max(POOR_ATTACK_MAX, System.Math.Max(GOOD_ATTACK_MAX, PERFECT_ATTACK_MAX));

		public double EndTime { get; set; }
		public String EnemyName { get; set; }
		public Curve Curve { get; set; }
		public bool IsProjectile { get; set; }
		public bool IsFrenzyEnemy { get; set; }
		public Enemy Enemy { get; set; }
		public Vector2 CurrentPosition { get; private set; }
		public EnemyAttackStatus CurrentStatus { get; private set; }
		private bool HasRunAttackAnim { get; set; }
		public bool IsFromRight { get; set; }
		
		private Vector2 RIGHT_TEXT_POSITON = new Vector2(320.0f, 0.0f);
		private Vector2 LEFT_TEXT_POSITON = new Vector2(0.0f, 0.0f);

		public EnemyAttack(String name, Curve curve, double end)
		{
			this.EndTime = end;
			this.EnemyName = name;
			this.Curve = curve;

			CurrentStatus = EnemyAttackStatus.NOT_STARTED;
			HasRunAttackAnim = false;
			Restart();
		}

		public void Restart()
		{
			if (Enemy != null)
			{
				Enemy.Stop();
				Enemy = null;
			}
			CurrentStatus = EnemyAttackStatus.NOT_STARTED;
			HasRunAttackAnim = false;
		}

		public void Escape()
		{
			CurrentStatus = EnemyAttackStatus.FINISHED;
			if (Enemy != null)
			{
				Enemy.Escape();
			}
		}

		public EnemyAttackStatus SetProgress(double currentTime)
		{
			switch (CurrentStatus)
			{
			case EnemyAttackStatus.FINISHED:
				return CurrentStatus;

			// The attack stays ATTACKING while the enemy's attack animation plays, then escapes
			// and finishes.
			case EnemyAttackStatus.ATTACKING:
				if (Enemy != null && Enemy.IsRunningAttack())
				{
					return CurrentStatus;
				}
				Escape();
				return CurrentStatus;

			case EnemyAttackStatus.NOT_STARTED:
			case EnemyAttackStatus.APPROACHING:
				float t = getT(currentTime);
				
				if (t < 0.0f)
				{
					return CurrentStatus;
				}
				
				// PERFECT_ATTACK_MIN + 0.05 is t = 1.0, which is EndTime itself.
				if (Game.PLAY_PERFECTLY && (t > PERFECT_ATTACK_MIN + 0.05))
				{
					Player.Instance.Attack(this, currentTime, IsFromRight);
					return CurrentStatus;
				}

				if (ScreenManager.Instance.m_tutorial && t > PERFECT_ATTACK_MIN + 0.05 && TutorialScreen.Instance != null)
				{
					TutorialScreen.Instance.TapCue(IsFromRight);
				}
				
				// Past 1.15 the player can no longer score, so the hit lands once and the attack
				// moves to ATTACKING.
				if (t > ATTACK_MAX)
				{
					CurrentStatus = EnemyAttackStatus.ATTACKING;
					Player.Instance.BeAttacked(IsFromRight);
					if (HasRunAttackAnim && !Enemy.IsRunningAttack())
					{
						Console.Write("Attack anim has already finished!\n");
					}
					if (!HasRunAttackAnim && Enemy != null)
					{
						Enemy.Attack();
						HasRunAttackAnim = true;
					}
					return CurrentStatus;
				}

				// The enemy is taken from the pool lazily on the first frame with t at 0 or above,
				// and it is parked far off screen before its curve position is set.
				CurrentStatus = EnemyAttackStatus.APPROACHING;
				if (Enemy == null)
				{
					Enemy = EnemyPool.Instance.GetFirstUnused(EnemyName);
					Enemy.FlipU = Enemy.ProjectileFromRight = Curve.IsComingFromRight();
					Enemy.Start();
					Enemy.ScreenPosition = Vector2.One * -1000.0f;
				}

				// The clamp keeps the curve parameter below 1, so between t 1 and 1.15 the enemy
				// holds near the curve's end.
				CurrentPosition = Curve.GetPosition(System.Math.Min(0.9999f, t));

				Enemy.ScreenPosition = CurrentPosition;
				
				// Starts the attack animation 0.1 s before EndTime, at most once per run.
				if (t >= 0.95 && !HasRunAttackAnim)
				{
					Enemy.Attack();
					HasRunAttackAnim = true;
				}

				return CurrentStatus;

			default:
				return EnemyAttackStatus.FINISHED;
			}
		}


		/// <summary>
		/// With a two-second SPLINE_TIME and EndTime 10, time 8 gives t 0, time 9 gives 0.5 and
		/// time 10.3 gives 1.15.
		/// </summary>
		private float getT(double currentTime)
		{
			return (float)(currentTime - this.EndTime) / SPLINE_TIME + 1.0f;
		}

		public PlayerAttackSuccessLevel BeAttacked(double currentTime)
		{
			PlayerAttackSuccessLevel result = PlayerAttackSuccessLevel.FAILED;
			
			float t = getT(currentTime);
			// The windows are nested, so the narrowest match wins. With EndTime 10, a strike at
			// 10.08 (t 1.04) is PERFECT, 9.8 (t 0.9) is GOOD, 9.6 (t 0.8) is POOR and 10.4 (t 1.2)
			// is FAILED.
			if (ATTACK_MIN < t && t< ATTACK_MAX)
			{
				if (PERFECT_ATTACK_MIN < t && t < PERFECT_ATTACK_MAX)
				{
					result = PlayerAttackSuccessLevel.PERFECT;
				}
				else if (GOOD_ATTACK_MIN < t && t < GOOD_ATTACK_MAX)
				{
					result = PlayerAttackSuccessLevel.GOOD;
				}
				else
				{
					result = PlayerAttackSuccessLevel.POOR;
				}
			}
			
			if (Enemy != null)
			{
				AttackTextManager.Instance.AddPlayerAttackText(result,
				                                               CurrentPosition +
				                                               (Vector2.UnitX * (IsFromRight ? 190.0f * Game.Instance.ProportionalScreenSizeScaling: -270.0f * Game.Instance.ProportionalScreenSizeScaling)) +
				                                               Vector2.UnitY * Enemy.Quad.S.Y / 2.0f,
				                                               IsFromRight);
			}
			
			// A failed strike leaves the attack running, so the enemy keeps approaching.
			if (result != PlayerAttackSuccessLevel.FAILED)
			{
				Enemy.BeAttacked();
				Enemy = null;
				CurrentStatus = EnemyAttackStatus.FINISHED;
			}
			
			return result;
		}
	}
}
