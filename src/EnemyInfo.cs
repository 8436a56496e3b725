/*
 * Holds the settings for each enemy type and maps a graded player strike to a health change and a
 * score.
 */
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Imaging;
using Sce.PlayStation.Core.Input;
using Sce.PlayStation.HighLevel.GameEngine2D;
using Sce.PlayStation.HighLevel.GameEngine2D.Base;

namespace SamuraiBeatdown
{
	public class EnemyInfo
	{
		public Vector2 SpriteCentre { get; set; }
		public Vector4[] ParticleColours { get; set; }
		public bool IsProjectile { get; set; }
		public bool IsRotatingProjectile { get; set; }
		public bool IsFrenzyEnemy { get; set; }
		/// <summary>
		/// EnemyPool turns this into each enemy's FrameTime as 1 / FramesPerSec, so 12 gives about
		/// 0.083 s per frame.
		/// </summary>
		public int FramesPerSec { get; set; }
		
		public EnemyInfo(Vector2 spriteCentre, Vector4[] particleColours, bool isProjectile, bool isRotatingProjectile, bool isFrenzyEnemy, int framesPerSec)
		{
			this.SpriteCentre = spriteCentre;
			this.ParticleColours = particleColours;
			this.IsProjectile = isProjectile;
			this.IsRotatingProjectile = isRotatingProjectile;
			this.IsFrenzyEnemy = isFrenzyEnemy;
			this.FramesPerSec = framesPerSec;
		}
	}
	
	public static class PlayerAttackLevelExtensions
	{
		/// <summary>
		/// A failed strike costs 5 health, and the better grades restore 5, 10 or 15; any other
		/// value changes nothing.
		/// </summary>
		public static int GetHealthChange(this PlayerAttackSuccessLevel level)
		{
			switch (level)
			{
			case PlayerAttackSuccessLevel.FAILED:
				return -5;
			case PlayerAttackSuccessLevel.POOR:
				return 5;
			case PlayerAttackSuccessLevel.GOOD:
				return 10;
			case PlayerAttackSuccessLevel.PERFECT:
				return 15;
			default:
				return 0;
			}
		}
		
		/// <summary>
		/// FAILED falls to the default and scores 0 points, like any unlisted value.
		/// </summary>
		public static int GetPoints(this PlayerAttackSuccessLevel level)
		{
			switch (level)
			{
			case PlayerAttackSuccessLevel.POOR:
				return 25;
			case PlayerAttackSuccessLevel.GOOD:
				return 50;
			case PlayerAttackSuccessLevel.PERFECT:
				return 100;
			default:
				return 0;
			}
		}
	}
}
