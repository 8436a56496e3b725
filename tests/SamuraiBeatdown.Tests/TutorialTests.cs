using System.IO;
using System.Text.RegularExpressions;
using Xunit;

namespace SamuraiBeatdown.Tests
{
	public class TutorialTests
	{
		// With no save, Play asks "first time?"; the tick writes the save and starts the tutorial
		[Fact]
		public void FirstPlayTickWritesSaveAndStartsTutorial()
		{
			// 796,303 is the tick on the first-time panel, and 164,303 the cross.
			string output = GameRun.Play("wait 50\ntap 480 417\nwait 1\nscreen\ntap 796 303\nwait 1\nscreen");

			Assert.Contains("\"First time? Play the tutorial?\"", output);
			Assert.Contains("scene TutorialIntroScene\nscreen TutorialIntroScene", output);
			Assert.True(File.Exists(GameRun.SaveFile));
		}

		// Menu > Tutorial, intro, a prompt at each enemy (a wrong-side tap shows the hint), combo, frenzy and end
		// panels, back to the menu (level and difficulty at 0); then Play > Easy opens the level select
		[Fact]
		public void TutorialRunsThroughItsPanelsBackToMenu()
		{
			// 752,415 on the menu is Tutorial. The 760 taps are right side and the 200 taps left.
			// The waits of 13 and 1 cover the combo and frenzy stretches and the end panels.
			string output = GameRun.Play(GameRun.SkipToMenu + "tap 752 415\nwait 1\nscreen\ntap 480 272\nwait 5.5\nscreen\n"
				+ "tap 760 272\nwait 0.2\nscreen\ntap 200 272\nwait 1.5\nscreen\ntap 760 272\nwait 1.5\ntap 200 272\nwait 1.5\n"
				+ "tap 760 272\nwait 13\ntap 480 272\nwait 1\ntap 480 272\nwait 1\ntap 480 272\nwait 1\n"
				+ "tap 480 417\nwait 1\ntap 224 134\nwait 1", GameRun.Save(0.5f));

			// Unlike Screens, screens[0] here is the text before the first screen.
			string[] screens = Regex.Split(output, "\nscreen ");
			Assert.StartsWith("TutorialIntroScene", screens[1]);
			Assert.DoesNotContain("Tap to start", screens[1]);
			Assert.Contains("\"Tap the left side!\"", screens[2]);
			// The "Too early!" hint sits hidden at alpha 0.00 before any wrong tap.
			Assert.Matches("alpha=0.00\n[^\n]*\n[^\n]*\"Too early!\"", screens[2]);
			// After the right-side tap the hint shows, with no alpha or one from 0.10 to 0.99.
			Assert.Matches("Panel \\S+ \\S+( alpha=0\\.[1-9]\\d)?\n[^\n]*\n[^\n]*\"Too early!\"", screens[3]);
			Assert.Contains("\"Tap the left side!\"", screens[3]);
			Assert.Contains("\"Tap the right side!\"", screens[4]);
			Assert.Contains("\nscene TutorialComboScene\nscene TutorialFrenzyScene\nscene TutorialEndScene\nscene MenuScene\n"
				+ "scene DifficultySelectScene\nscene LevelSelectScene\n", output);
		}
	}
}
