/*
 * Runs one playable level as a layer. Init loads the curves, the enemy data and two timed attack
 * lists, one per side. It swaps the enemy pool to the needed types and reloads music only on the
 * first Init or a level change. Start resets the attacks and the music. Update takes time from the
 * music and advances each side's attacks from the first unfinished one. Defend sends a strike to
 * the first on-screen attack on one side.
 */
using System;
using System.Collections.Generic;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Imaging;
using Sce.PlayStation.Core.Input;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Environment;
using Sce.PlayStation.HighLevel.UI;
using Sce.PlayStation.HighLevel.GameEngine2D;
using Sce.PlayStation.HighLevel.GameEngine2D.Base;

using Sce.PlayStation.Core.Audio;

namespace SamuraiBeatdown
{
	public class Level : Layer
	{
		public static Level Instance;

		public bool Paused { get; private set;}
		public double CurrentTime { get; private set; }
		public bool Dead { get; private set; }
		public bool Dying { get; private set; }
		public bool Started { get; private set;}
		public bool PlayerOnScreen { get { return Player.Instance.Position.X >= Game.Instance.XCentre + 300.0f * Game.Instance.ProportionalScreenSizeScaling; } }
		public bool Finishing { get; private set; }
		public bool PlayerOffScreen { get { return Player.Instance.Position.X > 1.5f * Game.Instance.ActualScreenSize.X; } }
		
		private bool m_initialised;
		
		private EnemyAttack[] m_leftAttacks;
		private EnemyAttack[] m_rightAttacks;
		
		/// <summary>
		/// This is the index of the first attack on each side that is not yet FINISHED;
		/// UpdateAttacks returns the next value, so finished attacks are not revisited.
		/// </summary>
		private int m_unfinishedLeftAttacksStartIndex;
		private int m_unfinishedRightAttacksStartIndex;
		
		private int m_levelNumber;
		private int m_levelDifficulty;
		
		/// <summary>
		/// EnemyPool places each shadow no higher than this, less the sprite's height.
		/// </summary>
		public static int FLOOR_HEIGHT = 50;
		
		public Level()
		{
			// Constructing a Level replaces the shared Player, EnemyPool and MusicPlayer
			// instances.
			Player.Instance = new Player();
			EnemyPool.Instance = new EnemyPool();
			MusicPlayer.Instance = new MusicPlayer();
			
			AddChild(Player.Instance);
			AddChild(EnemyPool.Instance);
			
			m_initialised = false;
		}
		
		public void Init(int levelNumber, int levelDifficulty)
		{
			// Music is stopped, and reloaded below, only on the first Init or a level change;
			// replaying the same level keeps the loaded track.
			if (!m_initialised || m_levelNumber != levelNumber)
			{
				MusicPlayer.Instance.Stop();
			}
			
			m_leftAttacks = null;
			m_rightAttacks = null;

			CurveList curveList = new CurveList(levelNumber, false);
			Dictionary<String, EnemyInfo> enemyInfoDict = EnemyInfoReader.Read();
			
			String[] enemyList = AttacksReader.Load(levelNumber, levelDifficulty,
			                                        ref curveList, ref enemyInfoDict,
			                                        out m_leftAttacks, out m_rightAttacks);

			Dictionary<String, Dictionary<String, Object>> enemies = EnemyReader.Read(enemyList, enemyInfoDict);
			
			// Enemy textures that are no longer needed are released and collected before the track
			// and the new textures load.
			EnemyPool.Instance.UnloadAllBut(enemies);
			System.GC.Collect();
			
			if (!m_initialised || m_levelNumber != levelNumber)
			{
				bool gotTrack = false;
				// Retries without limit, forcing a collection after each OutOfMemoryException
				// until the track loads.
				while (!gotTrack)
				{
					try
					{
						MusicPlayer.Instance.LoadTrack("/Application/Content/Levels/Level" + levelNumber + "/Level" + levelNumber + ".mp3");
						gotTrack = true;
					}
					catch (OutOfMemoryException)
					{
						System.Console.Write("Out of memory loading track - GC is {0}, collecting...\n",
						    System.GC.GetTotalMemory(true));
						System.GC.Collect();
						System.Console.Write("Collected, now {0}\n", System.GC.GetTotalMemory(true));
					}
				}
			}
			
			EnemyPool.Instance.AddEnemy(enemies);
			Player.Instance.Init(Game.Instance.CurrentLevel, Game.Instance.CurrentDifficulty);
			Player.Instance.StopAllActions();
			Player.Instance.Position = new Vector2(0.0f, 30.0f * Game.Instance.ProportionalScreenSizeScaling);
			
			CurrentTime = 0;
			
			m_levelNumber = levelNumber;
			m_levelDifficulty = levelDifficulty;
			Dead = false;
			Dying = false;
			Started = false;
			Finishing = false;
			
			m_initialised = true;
		}
		
		public void MovePlayerOnScreen()
		{
			Player.Instance.Position = new Vector2(0.0f, 20.0f * Game.Instance.ProportionalScreenSizeScaling);
			// Moves the player right by half the screen width plus 340 scaled units over 2 s at
			// constant speed, starting from X 0.
			MoveBy moveBy = new MoveBy(Vector2.UnitX * (Game.Instance.ActualScreenSize.X / 2.0f + 340.0f * Game.Instance.ProportionalScreenSizeScaling), 2.0f);
			moveBy.Tween = new DTween(t => Sce.PlayStation.HighLevel.GameEngine2D.Base.Math.Linear(t));
			Player.Instance.RunAction(moveBy);
		}
		
		public void MovePlayerOffScreen()
		{
			MoveBy moveBy = new MoveBy(Vector2.UnitX * Game.Instance.ActualScreenSize.X * 1.1f, 2.0f);
			moveBy.Tween = new DTween(t => Sce.PlayStation.HighLevel.GameEngine2D.Base.Math.Linear(t));
			Player.Instance.RunAction(moveBy);
		}
		
		public void Die()
		{
			Dying = true;
			MusicPlayer.Instance.Pause();
			// Every attack on both sides escapes and becomes FINISHED while the music pauses.
			foreach (EnemyAttack attack in m_leftAttacks)
			{
				attack.Escape();
			}
			foreach (EnemyAttack attack in m_rightAttacks)
			{
				attack.Escape();
			}
			Player.Instance.Die();
		}
		
		public void Finish()
		{
			Finishing = true;
		}
		
		public void Deinit()
		{
			if (MusicPlayer.Instance != null)
			{
				MusicPlayer.Instance.Stop();
			}
			
			EnemyPool.Instance.Deinit();
			Player.Instance.Deinit();
			
			m_leftAttacks = null;
			m_rightAttacks = null;
			
			m_initialised = false;
		}
		
		public void Start()
		{
			Paused = false;
			CurrentTime = 0.0f;
			
			foreach (EnemyAttack attack in m_leftAttacks)
			{
				attack.Restart();
			}
			
			foreach (EnemyAttack attack in m_rightAttacks)
			{
				attack.Restart();
			}
			
			m_unfinishedLeftAttacksStartIndex = 0;
			m_unfinishedRightAttacksStartIndex = 0;
			
			MusicPlayer.Instance.Restart();
			
			Started = true;
			MovePlayerOnScreen();
		}
		
		public void Pause()
		{
			Paused = true;
			MusicPlayer.Instance.Pause();
		}
		
		public void Unpause()
		{
			Paused = false;
			MusicPlayer.Instance.Play();
		}
		
		public bool MusicFinished()
		{
			return MusicPlayer.Instance.Status() == BgmStatus.Stopped;
		}
		
		public override void Update (float dt)
		{
			// Once finishing, only the player moves; attacks, enemies and time stop advancing.
			if (Finishing)
			{
				Player.Instance.Update(dt);
				return;
			}
			
			// While paused nothing updates, including child nodes through base.Update.
			if (!Paused)
			{
				// Time follows the music rather than summed dt, so attacks stay in step with the
				// track: 12500 ms gives 12.5 s.
				CurrentTime = MusicPlayer.Instance.Position().TotalMilliseconds / 1000.0;
				if (!Dying)
				{
					m_unfinishedLeftAttacksStartIndex = UpdateAttacks(ref m_leftAttacks, m_unfinishedLeftAttacksStartIndex);
					m_unfinishedRightAttacksStartIndex = UpdateAttacks(ref m_rightAttacks, m_unfinishedRightAttacksStartIndex);
					EnemyPool.Instance.Update(dt);
				}
				
				// During death the player keeps updating until its death run ends; then Dead is
				// set and the player stops updating.
				if (Dying && !Player.Instance.IsRunningDeath)
				{
					Dead = true;
				}
				else
				{
					Player.Instance.Update(dt);
				}
				
				base.Update (dt);
			}
		}
		
		/// <summary>
		/// Calls SetProgress from startIndex up to and including the first NOT_STARTED attack;
		/// later entries wait for it, so the arrays are expected in start-time order. Statuses
		/// FINISHED, FINISHED, APPROACHING, NOT_STARTED return 2, and all finished returns Length.
		/// </summary>
		private int UpdateAttacks(ref EnemyAttack[] attacks, int startIndex)
		{
			int result = attacks.Length;
			for (int i = startIndex; i < attacks.Length; ++i)
			{
				EnemyAttackStatus progress = attacks[i].SetProgress(CurrentTime);
				if (progress == EnemyAttackStatus.NOT_STARTED)
				{
					result = System.Math.Min(result, i);
					break;
				}
				if (progress != EnemyAttackStatus.FINISHED)
				{
					result = System.Math.Min(result, i);
				}
			}
			
			return result;
		}
		
		/// <summary>
		/// Returns true on both paths. With no active attack on screen the player swings at
		/// nothing; otherwise Player.Attack receives the attack and the current time.
		/// </summary>
		private bool Defend(ref EnemyAttack[] attacks, int startIndex, bool fromRight)
		{
			EnemyAttack attack = GetFirstUnfinished(ref attacks, startIndex);
			
			if (attack == null || !IsOnscreen(attack.CurrentPosition))
			{
			 	Player.Instance.AttackNothing(fromRight);
				return true;
			}
			
			Player.Instance.Attack(attack, CurrentTime, fromRight);
			return true;
		}

		public bool Defend(bool fromRight)
		{
			if (fromRight)
			{
				return Defend(ref m_rightAttacks, m_unfinishedRightAttacksStartIndex, true);
			}
			
			return Defend(ref m_leftAttacks, m_unfinishedLeftAttacksStartIndex, false);
		}
		
		private EnemyAttack GetFirstUnfinished(ref EnemyAttack[] attacks, int startIndex)
		{
			// Stops at the first NOT_STARTED attack and skips finished or off-screen ones,
			// returning the first APPROACHING or ATTACKING attack inside the strike zone.
			for (int i = startIndex; i < attacks.Length; ++i)
			{
				if (attacks[i].CurrentStatus == EnemyAttackStatus.NOT_STARTED)
				{
					return null;
				}
				if (attacks[i].CurrentStatus == EnemyAttackStatus.APPROACHING || attacks[i].CurrentStatus == EnemyAttackStatus.ATTACKING)
				{
					if (IsOnscreen(attacks[i].CurrentPosition))
					{
						return attacks[i];
					}
				}
			}
			
			return null;
		}
		
		private bool IsOnscreen(Vector2 pos)
		{
			// The strike zone is the middle 40 percent of the width, inside the screen height: on
			// a screen 960 wide, X must lie between 288 and 672.
			return pos.X > 0.3f * Game.Instance.ActualScreenSize.X && pos.X < 0.7f * Game.Instance.ActualScreenSize.X && pos.Y > 0 && pos.Y < Game.Instance.ActualScreenSize.Y;
		}
	}
}
