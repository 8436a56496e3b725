using System;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Xunit;

namespace SamuraiBeatdown.Tests
{
	// Playing a level as a player does: from level select to the game screen, taps timed to the level's attack
	// file (Level0 Easy: ninjas due 4, 6.5, 9, 11.5, 14 and 16.5 s after the start tap, left first, then
	// alternating; Level0 Hard: one a second from 4 s; Level1 Hard: 34 alternating, 0.72 s apart from 4 s)
	public class GameplayTests
	{
		const string Left = "tap 200 300", Right = "tap 760 300", Pause = "tap 800 48", FrenzyIcon = "tap 67 60";
		const int Easy = 224, Hard = 736;

		// From the start to the level select of a difficulty (its Play button's x), on its first level
		static string ToLevelSelect(int difficulty)
		{
			return GameRun.SkipToMenu + "tap 480 417\nwait 1.5\ntap " + difficulty + " 134\nwait 1.5\n";
		}

		// The level-select tick, then the tap that starts the level
		const string TickAndStart = "tap 752 415\nwait 2\ntap 480 272\n";

		// Each command at its time on the level's music clock, in s after the start tap. The game runs a frame each
		// 1/60 s; a command starts the frame after the one before ends (a tap takes two frames, `screen` none), so
		// each wait ends half a frame before the frame due
		static string AtMusicTimes(params (double time, string command)[] commands)
		{
			var script = new StringBuilder();
			// The start tap takes frames 1 and 2. A command at 4 s is due in frame 240: wait (240
			// - 2 - 0.5) / 60 = 3.9583 s; a tap then brings the count to 242.
			int frame = 2;
			foreach (var c in commands)
			{
				int due = (int)Math.Round(c.time * 60);
				script.Append("wait " + ((due - frame - 0.5) / 60).ToString("F4") + "\n" + c.command + "\n");
				frame = due + (c.command.StartsWith("tap") ? 2 : 0);
			}
			return script.ToString();
		}

		// What each `screen` printed
		static string[] Screens(string output)
		{
			// Each screen's text runs to the next scene change; Skip(1) drops what came before the
			// first screen.
			return output.Split("\nscreen ").Skip(1).Select(s => s.Split("\nscene ")[0]).ToArray();
		}

		// The game screen's labels (each with its shadow): judgements, streak, multiplier, score, "Tap to start"
		static string[] Labels(string screen)
		{
			return Regex.Matches(screen, "  game label \"(.*)\"").Select(m => m.Groups[1].Value).ToArray();
		}

		/// <summary>
		/// The multiplier's single digit comes before the score, so the last all-digit label is the
		/// score.
		/// </summary>
		static int Score(string screen) { return int.Parse(Labels(screen).Last(l => l.All(char.IsDigit))); }

		static int Points(string judgement) { return judgement == "Perfect" ? 100 : judgement == "Good" ? 50 : judgement == "Poor" ? 25 : 0; }

		// The judgement shown, which must be one of those given
		static string Judged(string screen, params string[] allowed)
		{
			// Distinct, since each label is printed twice, once for its shadow.
			string judgement = Assert.Single(Labels(screen).Where(l => Points(l) > 0 || l == "Miss").Distinct());
			Assert.Contains(judgement, allowed);
			return judgement;
		}

		// The screen is the UI scene's, and shows these texts
		static void Shows(string screen, string scene, params string[] texts)
		{
			Assert.StartsWith(scene, screen);
			foreach (string text in texts)
				Assert.Contains("\"" + text + "\"", screen);
		}

		// A value on the stats screen, the label after its name's
		static int Stat(string screen, string name)
		{
			return int.Parse(Regex.Match(screen, "\"" + name + "\"\n  Label [^\"]*\"(\\d+)\"").Groups[1].Value);
		}

		[Fact]
		public void LevelSelectTickLoadsTheLevelWaitingForATap()
		{
			string output = GameRun.Play(ToLevelSelect(Easy) + "tap 752 415\nwait 3\nscreen", GameRun.Save(0.5f));

			Assert.Contains("scene LevelSelectScene\nscene LoadingScene\nscene EmptyScene\nscreen EmptyScene", output);
			Assert.Contains("Tap to start", Labels(Screens(output).Last()));
			Assert.Equal(0, Score(Screens(output).Last()));
		}

		[Fact]
		public void TapsAreJudgedByTheMusicAndScoreTheirPoints()
		{
			// 8.6 is 0.4 s early for the ninja due at 9, a Poor. The ninja due at 11.5 comes from
			// the right, so the tap on the left misses it.
			string output = GameRun.Play(ToLevelSelect(Easy) + TickAndStart + AtMusicTimes((4, Left + "\nscreen"), (6.5, Right + "\nscreen"),
				(8.6, Left + "\nscreen"), (11.5, Left), (12.2, "screen")), GameRun.Save(0.5f));

			string[] screens = Screens(output);
			string first = Judged(screens[0], "Perfect", "Good"), second = Judged(screens[1], "Perfect", "Good");
			Assert.Equal("Poor", Judged(screens[2], "Poor"));
			// A Poor adds 25; the streak is still under the 15 that doubles points.
			Assert.Equal(new[] { Points(first), Points(first) + Points(second), Points(first) + Points(second) + 25 }, screens.Take(3).Select(Score));
			Assert.Equal(new[] { "Streak: 1", "Streak: 2", "Streak: 3" }, screens.Take(3).Select(s => Labels(s).First(l => l.StartsWith("Streak"))));
			// The tap on the left let the ninja on the right through: streak broken, no points
			Assert.Contains("Streak: 0", Labels(screens[3]));
			Assert.Equal(Score(screens[2]), Score(screens[3]));
		}

		[Fact]
		public void ThirtyHitsInARowFillTheFrenzyMeterForDoublePoints()
		{
			// The thirty taps run from 4 to 24.88 s, sides alternating from the left. 25.6 is the
			// 31st ninja's time (4 + 0.72 x 30), on the left again.
			var taps = Enumerable.Range(0, 30).Select(i => (4 + 0.72 * i, i % 2 == 0 ? Left : Right + (i == 29 ? "\nscreen" : ""))).ToList();
			taps.Add((25.2, FrenzyIcon + "\nscreen"));
			taps.Add((25.6, Left + "\nscreen"));
			// The drag turns to level 2's page; the save marks level 1 Hard completed so that
			// level is open.
			string output = GameRun.Play(ToLevelSelect(Hard) + "drag 700 200 300 200\nwait 1.5\n" + TickAndStart + AtMusicTimes(taps.ToArray()),
				GameRun.Save(0.5f, (0, 2, 0, true)));

			string[] screens = Screens(output);
			// Thirty hits give x3; frenzy doubles it to x6.
			Assert.Equal(new[] { "Streak: 30", "x", "3" }, Labels(screens[0]).Where(l => l.StartsWith("Streak") || l.Length == 1).Distinct());
			Assert.Equal(new[] { "Streak: 30", "x", "6" }, Labels(screens[1]).Where(l => l.StartsWith("Streak") || l.Length == 1).Distinct());
			Assert.Contains("Streak: 31", Labels(screens[2]));
			// x6 makes a Perfect 600, a Good 300 and a Poor 150.
			Assert.Contains(Score(screens[2]) - Score(screens[1]), new[] { 600, 300, 150 });
		}

		[Fact]
		public void PauseFreezesTheLevelAndItsTrackThenRestartAndExitLeaveIt()
		{
			// Resume acts on its tap's second frame, a frame before the wait starts: 59 frames on, the music is at 4 s
			string output = GameRun.Play(ToLevelSelect(Easy) + TickAndStart + AtMusicTimes((3, Pause + "\nscreen")) + "wait 2\nscreen\ntap 754 299\n"
				+ "wait 0.975\n" + Left + "\nscreen\n" + Pause + "\nwait 0.5\ntap 480 299\nwait 2\nscreen\n"
				+ "tap 480 272\nwait 1\n" + Pause + "\nwait 0.5\ntap 206 299\nwait 1.5\nscreen", GameRun.Save(0.5f));

			string[] screens = Screens(output);
			Shows(screens[0], "PauseScene", "Paused", "Resume", "Restart", "Exit");
			Assert.Equal(screens[0], screens[1]);
			// After 2 s paused the ninja due at 4 s is struck on time 1 s after Resume
			Assert.StartsWith("EmptyScene", screens[2]);
			Judged(screens[2], "Perfect", "Good");
			Assert.Contains("Streak: 1", Labels(screens[2]));
			// Restart: the level again, waiting for a tap; Exit: level select
			Assert.Contains("scene PauseScene\nscene LoadingScene\nscene EmptyScene\nscreen EmptyScene", output);
			Assert.Contains("Tap to start", Labels(screens[3]));
			Assert.Equal(0, Score(screens[3]));
			Assert.StartsWith("LevelSelectScene", screens[4]);
		}

		[Fact]
		public void PlayerDiesWhenEnemiesGetThroughAndTheSaveIsWritten()
		{
			// On Hard the fifth ninja through, at 8.3 s, takes the last of the health
			string output = GameRun.Play(ToLevelSelect(Hard) + TickAndStart + "wait 10\nscreen\ntap 711 306\nwait 2\nscreen\n"
				+ "tap 480 272\nwait 10\ntap 249 306\nwait 1.5\nscreen", GameRun.Save(0.5f));

			string[] screens = Screens(output);
			Shows(screens[0], "PlayerDeathScene", "Game over", "Retry", "Menu");
			Assert.StartsWith("EmptyScene", screens[1]);
			Assert.Contains("Tap to start", Labels(screens[1]));
			Assert.Contains("scene PlayerDeathScene\nscene LevelSelectScene\nscreen LevelSelectScene", output);
			XElement save = XElement.Load(GameRun.SaveFile);
			// Five attacks in each of the two runs. About 8.3 s of play each gives 16 to 18 s in
			// all.
			Assert.Equal(10, (int)save.Element("NumTimesAttacked"));
			Assert.InRange((double)save.Element("TotalPlayTime"), 16, 18);
		}

		[Fact]
		public void FinishingTheTrackShowsTheStatsAndUnlocksTheNextLevel()
		{
			// The sixth ninja, due at 16.5 s, is left to attack: one time attacked, yet no tap
			// missed, so Missed attacks stays 0.
			string output = GameRun.Play(ToLevelSelect(Easy) + TickAndStart + AtMusicTimes((4, Left), (6.5, Right), (9, Left), (11.5, Right), (14, Left),
				(27, "screen\ntap 752 415\nwait 1.5\nscreen\ndrag 700 250 300 250\nwait 1.5\nscreen")), GameRun.Save(0.5f, (0, 0, 200, false)));

			string stats = Screens(output)[0];
			Shows(stats, "LevelStatsScene", "Level complete", "New high score!");
			int score = Stat(stats, "Score"), perfects = Stat(stats, "Perfect hits"), goods = Stat(stats, "Good hits");
			Assert.Equal(5, perfects + goods);
			// At least 250 (five Goods), above the saved 200, and above 240, so never fewer than
			// two medals.
			Assert.Equal(100 * perfects + 50 * goods, score);
			Assert.Equal(new[] { 5, 5, 0, 0 }, new[] { "Longest streak", "Enemies killed", "Poor hits", "Missed attacks" }.Select(n => Stat(stats, n)));
			// Medals above 90, 240 and 420 points (GameInfo.xml)
			Assert.Equal(score > 420 ? 3 : 2, Regex.Matches(stats, @"\[assets/Medal\.png\]").Count);

			XElement save = XElement.Load(GameRun.SaveFile);
			XElement easy = save.Descendants("Level").First(l => (int)l.Element("LevelNumber") == 0).Elements("Difficulty").First();
			Assert.Equal(score, (int)easy.Element("HighScore"));
			Assert.NotNull(easy.Element("Completed"));
			Assert.Equal(1, (int)save.Element("NumTimesAttacked"));
			Assert.InRange((double)save.Element("TotalPlayTime"), 19, 21);

			// Continue: level select, with the new high score, and level 2 unlocked on the next page
			Shows(Screens(output)[1], "LevelSelectScene", "Level 1", score.ToString());
			// The drag shows level 2's page; no "disabled" on it means its button is enabled.
			Shows(Screens(output)[2], "LevelSelectScene", "Level 2");
			Assert.DoesNotContain("disabled", Screens(output)[2]);
		}
	}
}
