using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Xunit;

namespace SamuraiBeatdown.Tests
{
	// The menu jobs, run as a player does (widget centres as `screen` prints them)
	public class MenuTests
	{
		/// <summary>
		/// Tap spots on the menu: Options at 208,415 and Play at 480,417. Back taps the same spot
		/// as Options.
		/// </summary>
		const string Options = GameRun.SkipToMenu + "tap 208 415\nwait 0.5\n";
		const string Play = GameRun.SkipToMenu + "tap 480 417\nwait 0.5\n";
		const string Tick = "tap 752 415\nwait 0.5\n", Back = "tap 208 415\nwait 0.5\n";
		const string Easy = "tap 224 134\nwait 0.5\n", Medium = "tap 480 134\nwait 0.5\n", Hard = "tap 736 134\nwait 0.5\n";
		/// <summary>
		/// A 400 px drag to the left moves to the next page.
		/// </summary>
		const string NextPage = "drag 700 250 300 250\nwait 1\n";
		/// <summary>
		/// Group 1 is the fill width. A volume of 0.3 gives 115 and 0.5 gives 192.
		/// </summary>
		const string SoundFill = "ImageBox 125,103 (\\d+)x38 \\[assets/SliderBar/Slider Fill", MusicFill = "ImageBox 125,217 (\\d+)x38 \\[assets/SliderBar/Slider Fill";

		// Level 0 completed on Hard with 1000 points (3 medals there), volumes at 0.3
		static readonly string Progress = GameRun.Save(0.3f, (0, 2, 1000, true));

		// The screens printed by `screen`, each up to its last widget line
		static List<string> Screens(string output)
		{
			// The leading "\n" lets a first "screen" at the very start split too, and Skip(1)
			// drops what came before it. Keeps the header line and the indented widget lines.
			return ("\n" + output).Split("\nscreen ").Skip(1)
				.Select(s => string.Join("\n", s.Split('\n').TakeWhile((line, i) => i == 0 || line.StartsWith("  ")))).ToList();
		}

		static int Width(string screen, string widget)
		{
			// With no match the group is empty and int.Parse throws, which fails the test.
			return int.Parse(Regex.Match(screen, widget).Groups[1].Value);
		}

		static float Saved(string name)
		{
			// The save writes decimals with a point whatever the locale.
			return float.Parse(XDocument.Load(GameRun.SaveFile).Descendants(name).First().Value, CultureInfo.InvariantCulture);
		}

		// With no save, Play asks about the tutorial; the cross writes the save and opens difficulty select
		[Fact]
		public void FirstPlayAsksAboutTutorialAndCrossOpensDifficultySelect()
		{
			// Without a save the splash can't be skipped, so it waits out splash and story.
			// 164,303 is the cross.
			string output = GameRun.Play("wait 48\ntap 480 417\nwait 0.5\nscreen\ntap 164 303\nwait 0.5");

			Assert.Contains("Label 58,107 844x165 \"First time? Play the tutorial?\"", Screens(output)[0]);
			Assert.EndsWith("\nscene DifficultySelectScene\n", output);
			Assert.Equal(0.5f, Saved("MusicVolume"));
		}

		// Dragging the sliders moves them; the tick saves both volumes, back leaves the saved ones
		[Fact]
		public void OptionsTickSavesVolumesAndBackLeavesThem()
		{
			// Sound is dragged right and music left, then saved with the tick. The panel is opened
			// again, sound is dragged left and Back is used, then Options opens once more.
			string output = GameRun.Play(Options + "drag 317 119 520 119\ndrag 317 233 130 233\nwait 0.3\nscreen\n" + Tick
				+ "tap 208 415\nwait 0.5\ndrag 482 119 200 119\nwait 0.3\n" + Back + "tap 208 415\nwait 0.5\nscreen", GameRun.Save(0.5f));

			List<string> screens = Screens(output);
			// Over 345 px is above about 0.9 at the 115-per-0.3 rate.
			Assert.True(Width(screens[0], SoundFill) > 345 && Width(screens[0], MusicFill) < 60);
			Assert.True(Saved("SoundEffectsVolume") > 0.9f && Saved("MusicVolume") < 0.15f);
			// The fill after Back matches the one saved with the tick.
			Assert.Equal(Width(screens[0], SoundFill), Width(screens[1], SoundFill));
		}

		// Options > Delete: the cross keeps the save as it was, the tick clears scores and unlocks and rewrites it
		[Fact]
		public void DeleteClearsScoresAndUnlocksOnlyOnTick()
		{
			// 739,131 is Delete and 626,321 its cross. The file must match byte for byte.
			GameRun.Play(Options + "tap 739 131\nwait 0.5\ntap 626 321\nwait 0.5", Progress);
			Assert.Equal(Progress, File.ReadAllText(GameRun.SaveFile));

			// 334,321 is the confirm tick.
			string output = GameRun.Play(Options + "tap 739 131\nwait 0.5\ntap 334 321\nwait 0.5\nscreen", Progress);
			string save = File.ReadAllText(GameRun.SaveFile);
			Assert.DoesNotContain("Confirmation panel", Screens(output)[0]);
			Assert.DoesNotContain("<Completed", save);
			Assert.DoesNotContain("<HighScore>1000", save);
			// All six levels are still written, only emptied.
			Assert.Equal(6, Regex.Matches(save, "<LevelNumber>").Count);
		}

		// The credits scroll up and come back to Options by themselves; Back returns at once
		[Fact]
		public void CreditsScrollBackToOptions()
		{
			string output = GameRun.Play(Options + "tap 739 267\nwait 0.5\nscreen\nwait 1\nscreen\nwait 35\nscreen\n"
				+ "tap 739 267\nwait 0.5\ntap 74 470\nwait 0.5\nscreen", GameRun.Save(0.5f));

			List<string> screens = Screens(output);
			// A smaller y means the panel moved up.
			int y0 = int.Parse(Regex.Match(screens[0], "Panel 0,(-?\\d+) 960x").Groups[1].Value);
			int y1 = int.Parse(Regex.Match(screens[1], "Panel 0,(-?\\d+) 960x").Groups[1].Value);
			Assert.True(y1 < y0);
			Assert.StartsWith("OptionsScene", screens[2]);
			// Options comes back once when the credits end and once from Back.
			Assert.Equal(2, Regex.Matches(output, "scene OptionsScene\nscreen OptionsScene").Count);
		}

		// Easy, Medium and Hard each open level select for that difficulty with its scores; Back goes back to the menu
		[Fact]
		public void DifficultiesOpenTheirLevelSelect()
		{
			string output = GameRun.Play(Play + Easy + "screen\n" + Back + Medium + "screen\n" + Back + Hard + "screen\n"
				+ Back + Back + "screen", Progress);

			List<string> screens = Screens(output);
			Assert.Contains("[assets/Novice Bar.png]", screens[0]);
			Assert.Contains("[assets/Adept Bar.png]", screens[1]);
			Assert.Contains("[assets/Master Bar.png]", screens[2]);
			// Easy has no score, so its label is empty. Hard shows the saved 1000.
			Assert.Contains("Label 300,361 360x38 \"\"", screens[0]);
			Assert.Contains("Label 300,361 360x38 \"1000\"", screens[2]);
			Assert.StartsWith("MenuScene", screens[3]);
		}

		// The pages move with a drag; a locked level's tick is disabled and does nothing, an unlocked one's loads it
		[Fact]
		public void LevelSelectPagesAndTick()
		{
			// Two pages on to the locked level 2, a tick that must do nothing, one page back to
			// level 1 and its tick.
			string output = GameRun.Play(Play + Hard + "screen\n" + NextPage + NextPage + "screen\n" + Tick
				+ "drag 300 250 700 250\nwait 1\nscreen\n" + Tick + "wait 2", Progress);

			List<string> screens = Screens(output);
			Assert.Equal(3, Regex.Matches(screens[0], "\\[assets/Medal.png\\]").Count);
			Assert.Contains("[assets/LockedLevelPreviews/Level 2.png]", screens[1]);
			Assert.Contains("\"Locked\"", screens[1]);
			// Pages are 544 px apart: level 2 sits at -881 and level 1 at -337.
			Assert.Contains("Panel -881,82 2720x272", screens[1]);
			Assert.Contains("[assets/Buttons/Tick.png] disabled", screens[1]);
			Assert.Contains("Panel -337,82 2720x272", screens[2]);
			Assert.DoesNotContain("[assets/Medal.png]", screens[2]);
			Assert.DoesNotContain("disabled", screens[2]);
			// Only the loading scene change follows the last screen, so the tick on the locked
			// level changed nothing.
			Assert.EndsWith("screen " + screens[2] + "\nscene LoadingScene\nscene EmptyScene\n", output);
		}

		// Volumes, unlocks and high scores the game saved come back at the next start
		[Fact]
		public void SavedProgressComesBackAtNextStart()
		{
			GameRun.Play(Options + Tick, Progress);
			string saved = File.ReadAllText(GameRun.SaveFile);
			Assert.Contains("<SaveVersion>", saved);

			// The save the game wrote is fed back as the next start's save.
			string output = GameRun.Play(Options + "screen\n" + Back + "tap 480 417\nwait 0.5\n" + Hard + "screen\n" + NextPage + "screen", saved);
			List<string> screens = Screens(output);
			Assert.Equal(115, Width(screens[0], SoundFill));
			Assert.Equal(115, Width(screens[0], MusicFill));
			Assert.Contains("\"1000\"", screens[1]);
			Assert.Contains("\"Level 2\"", screens[2]);
			Assert.DoesNotContain("disabled", screens[2]);
		}

		// A save with a bad number shows the bad-save panel with the reason; a tap goes on to the splash, fresh data
		[Fact]
		public void UnreadableSaveShowsReasonThenFreshData()
		{
			// The letter O in "1O00" makes the number unreadable. The tap at 480,272 dismisses the
			// panel.
			string output = GameRun.Play("wait 1\nscreen\ntap 480 272\n" + Options + "screen",
				Progress.Replace("<HighScore>1000", "<HighScore>1O00"));

			List<string> screens = Screens(output);
			Assert.Contains("\"The save data could not be read: System.FormatException", screens[0]);
			Assert.Contains("\"Tap to start\"", screens[0]);
			Assert.Contains("\"Tap to start\"\nscene BeatnikSplashScene\n", output);
			// 192 px is the fresh 0.5 volume, not the saved 0.3.
			Assert.Equal(192, Width(screens[1], SoundFill));
		}

		// The system language picks the strings
		[Fact]
		public void FrenchSystemShowsFrench()
		{
			// The third argument is the LANG the game starts under.
			string output = GameRun.Play(GameRun.SkipToMenu + "screen", GameRun.Save(0.5f), "fr_FR.UTF-8");

			Assert.Contains("\"Jouer\"", output);
			Assert.Contains("\"Tutoriel\"", output);
		}
	}
}
