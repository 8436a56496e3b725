/*
 * Checks scoring, judgement, health, medal and file-reading rules by calling the game's classes
 * directly in this process. xUnit builds a new instance for each fact, so the constructor restarts
 * the game and its scene every time. Each fact then drives Player, EnemyAttack,
 * LevelDifficultyData or the readers and asserts the values that follow. The timing facts depend
 * on one ninja that is due at 10 s.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using Sce.PlayStation.Core;
using Xunit;

namespace SamuraiBeatdown.Tests
{
	// The rules play rests on, through the game's own classes in this process, with level 1 (Level0) on Easy loaded
	public class GameplayRuleTests
	{
		public GameplayRuleTests()
		{
			// Player.Instance, Level.Instance and Game.Instance are fresh here, so points, combo
			// and health start anew for each fact.
			GameRun.StartInProcess();
			GameScreen.Instance.InitScene();
		}

		// A ninja due at 10 s of music, running in from the left and in reach at 9.5 s
		static EnemyAttack Approaching()
		{
			var attack = new EnemyAttack("ninja", new CurveList(0).GetCurve("Left"), 10);
			// Progress 9.5 s puts the ninja in reach, so the taps below are judged rather than
			// ignored.
			attack.SetProgress(9.5);
			return attack;
		}

		/// <summary>
		/// A new attack for each call keeps every tap judged on its own, while the Player's combo,
		/// points and health carry over.
		/// </summary>
		static void Hit(double time) { Player.Instance.Attack(Approaching(), time, false); }

		[Fact]
		public void TapsAreJudgedByHowNearTheAttackTimeTheyFall()
		{
			// Keys are offsets from the 10 s attack time. The windows are lopsided: 0.25 s early
			// is still Good, but 0.25 s late is only Poor.
			var judged = new Dictionary<double, PlayerAttackSuccessLevel> {
				{ 0, PlayerAttackSuccessLevel.PERFECT }, { -0.08, PlayerAttackSuccessLevel.PERFECT }, { 0.08, PlayerAttackSuccessLevel.PERFECT },
				{ -0.25, PlayerAttackSuccessLevel.GOOD }, { 0.15, PlayerAttackSuccessLevel.GOOD },
				{ -0.45, PlayerAttackSuccessLevel.POOR }, { 0.25, PlayerAttackSuccessLevel.POOR },
				{ -0.6, PlayerAttackSuccessLevel.FAILED }, { 0.35, PlayerAttackSuccessLevel.FAILED } };
			foreach (var tap in judged)
				Assert.Equal(tap.Value, Approaching().BeAttacked(10 + tap.Key));

			// A miss leaves the enemy coming; a hit ends its attack
			EnemyAttack attack = Approaching();
			// At 0.6 s early the tap fails, yet the attack stays live for a later hit.
			Assert.Equal(PlayerAttackSuccessLevel.FAILED, attack.BeAttacked(9.4));
			Assert.Equal(EnemyAttackStatus.APPROACHING, attack.CurrentStatus);
			Assert.Equal(PlayerAttackSuccessLevel.PERFECT, attack.BeAttacked(10));
			Assert.Equal(EnemyAttackStatus.FINISHED, attack.CurrentStatus);
		}

		[Fact]
		public void HitsScoreTheirPointsTimesTheComboDoubledInFrenzy()
		{
			Player player = Player.Instance;
			// A miss takes from the frenzy meter, which stops at empty
			Hit(10.35);
			Assert.Equal(0, player.FrenzyPercent);
			for (int i = 0; i < 14; ++i)
				Hit(10);
			Assert.Equal(1400, player.Points);
			// The fifteenth hit scores 200, not 100, so the multiplier is already 2: 1400 + 200 =
			// 1600.
			Hit(10);
			Assert.Equal(2, player.ComboMultiplier);
			Assert.Equal(1600, player.Points);
			// A Good tap (0.15 s late) then a Poor one (0.4 s early), each doubled: 1600 + 100 +
			// 50 = 1750.
			Hit(10.15);
			Hit(9.6);
			Assert.Equal(1750, player.Points);
			// Frenzy doubles the doubled Perfect: 100 × 2 × 2 = 400, so the total reaches 2150.
			player.StartFrenzy();
			Hit(10);
			Assert.Equal(2150, player.Points);
			Hit(10.35);
			Assert.Equal(2150, player.Points);
			Assert.Equal(0, player.RawCombo);
		}

		[Fact]
		public void HealthRisesWithHitsAndFallsWithMissesAndAttacksOutsideFrenzy()
		{
			Player player = Player.Instance;
			// The false argument means outside frenzy, so the hit costs 20 of the starting health.
			player.BeAttacked(false);
			Assert.Equal(80, player.Health);
			Hit(10);
			Hit(10.35);
			Hit(9.6);
			Assert.Equal(95, player.Health);
			Hit(10.15);
			Assert.Equal(Player.MAX_HEALTH, player.Health);

			player.StartFrenzy();
			// In frenzy an attack costs nothing, and health stays at the maximum.
			player.BeAttacked(true);
			Assert.Equal(Player.MAX_HEALTH, player.Health);
			// An update of 15.1 s is long enough for the frenzy to end.
			player.Update(15.1f);
			Assert.False(player.InFrenzy);

			for (int i = 0; i < 6; ++i)
				player.BeAttacked(true);
			Assert.Equal(0, player.Health);
			// Health at 0 only turns into Dying once a started level runs a frame.
			Level.Instance.Start();
			GameScreen.Instance.Update(1 / 60f);
			Assert.True(Level.Instance.Dying);
		}

		[Fact]
		public void MedalsAndHighScoresFollowGameInfo()
		{
			// Level 1 Easy: medals above 90, 240 and 420; level 2 Hard: above 880, 2360 and 4130
			LevelDifficultyData easy = Game.Instance.GameData.LevelsData[0].DifficultiesData[0];
			// Each medal needs a score strictly above its threshold: 90 gives 0 medals and 91
			// gives 1.
			Assert.Equal(new[] { 0, 1, 1, 2, 2, 3 }, new[] { 90, 91, 240, 241, 420, 421 }.Select(easy.NumberStars));
			LevelDifficultyData hard = Game.Instance.GameData.LevelsData[1].DifficultiesData[2];
			Assert.Equal(new[] { 0, 1, 2, 3 }, new[] { 880, 2360, 4130, 4131 }.Select(hard.NumberStars));

			// Complete keeps the higher score, so 400 leaves 500 in place and 600 replaces it.
			easy.HighScore = 500;
			easy.SetCurrentScore(400);
			easy.Complete();
			Assert.True(easy.Completed);
			Assert.False(easy.IsNewHighScore);
			Assert.Equal(500, easy.HighScore);
			easy.SetCurrentScore(600);
			easy.Complete();
			Assert.True(easy.IsNewHighScore);
			Assert.Equal(600, easy.HighScore);
		}

		[Fact]
		public void AttackAndCurveFilesAreReadOrRefused()
		{
			string folder = Directory.CreateTempSubdirectory().FullName;
			string file = Path.Combine(folder, "Attacks.xml");
			CurveList curves = new CurveList(0);
			Dictionary<string, EnemyInfo> enemies = EnemyInfoReader.Read();
			EnemyAttack[] left = null, right = null;
			Func<string, Exception> attacks = xml =>
			{
				// Tempo is in microseconds a beat: 500000 at 480 ticks makes 960 ticks 1 s, 1440
				// ticks 1.5 s and 1920 ticks 2 s.
				File.WriteAllText(file, "<Attacks><TicksPerBeat>480</TicksPerBeat><Tempo>500000</Tempo>" + xml + "</Attacks>");
				return Record.Exception(() => AttacksReader.Load(file, ref curves, ref enemies, out left, out right));
			};

			// Ticks at 480 a beat and 120 beats a minute; each side in time order
			Assert.Null(attacks("<Enemy EnemyType=\"Ninja\" Spline=\"Left\" EndTime=\"1920\"/><Enemy EnemyType=\"shuriken\" Spline=\"Right\" EndTime=\"1440\"/>"
				+ "<Enemy EnemyType=\"ninja\" Spline=\"Left\" EndTime=\"960\"/>"));
			// The capitalised Ninja still lands on the left, and the left side is sorted even
			// though 2 s was written first.
			Assert.Equal(new[] { 1.0, 2.0 }, left.Select(a => a.EndTime));
			Assert.Equal("shuriken", right.Single().EnemyName);
			Assert.True(right.Single().IsProjectile && right.Single().IsFromRight);

			Assert.Equal("Could not find curve with name Middle", attacks("<Enemy EnemyType=\"ninja\" Spline=\"Middle\" EndTime=\"960\"/>").Message);
			Assert.IsType<KeyNotFoundException>(attacks("<Enemy EnemyType=\"dragon\" Spline=\"Left\" EndTime=\"960\"/>"));
			Assert.IsType<FormatException>(attacks("<Enemy EnemyType=\"ninja\" Spline=\"Left\" EndTime=\"soon\"/>"));
			// A missing Spline attribute shows up as NullReferenceException, not as a message.
			Assert.IsType<NullReferenceException>(attacks("<Enemy EnemyType=\"ninja\" EndTime=\"960\"/>"));

			File.Delete(file);
			File.WriteAllText(Path.Combine(folder, "Bad.xml"), "<Curve><Point X=\"left\" Y=\"0.1\"/></Curve>");
			// CurveReader reads every file in the folder, so each bad version overwrites Bad.xml.
			Assert.Throws<FormatException>(() => CurveReader.Read(folder));
			File.WriteAllText(Path.Combine(folder, "Bad.xml"), "<Curve><Point X=\"0.1\"/></Curve>");
			Assert.Throws<NullReferenceException>(() => CurveReader.Read(folder));
			File.WriteAllText(Path.Combine(folder, "Bad.xml"), "<Curve><Point");
			Assert.Throws<XmlException>(() => CurveReader.Read(folder));
			Directory.Delete(folder, true);

			// A curve runs to its last point; curves and enemy info read the same in a locale that writes decimals with a comma
			Curve curve = curves.GetCurve("Left");
			// Curve points scale with the screen width: the Left curve ends at 0.45 of it.
			Assert.Equal(0.45f * Game.Instance.ActualScreenSize.X, curve.GetPosition(1).X, 3);
			Curve point = new Curve("Point");
			point.AddPoint(new Vector2(5, 7));
			Assert.Equal(new Vector2(5, 7), point.GetPosition(1));
			GameRun.InCommaLocale(() =>
			{
				Assert.Equal(curve.GetPosition(0.5f), new CurveList(0).GetCurve("Left").GetPosition(0.5f));
				EnemyInfo ninja = EnemyInfoReader.Read()["ninja"];
				Assert.Equal(enemies["ninja"].SpriteCentre, ninja.SpriteCentre);
				Assert.Equal(enemies["ninja"].ParticleColours, ninja.ParticleColours);
			});
		}
	}
}
