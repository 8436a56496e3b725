using System.IO;
using Xunit;

namespace SamuraiBeatdown.Tests
{
	public class StartTests
	{
		// Splash, the four story slides, then the menu with its buttons
		[Fact]
		public void FirstStartShowsSplashStoryThenMenu()
		{
			// 48 seconds covers the splash and all four slides, since without a save none can be
			// skipped.
			string output = GameRun.Play("wait 48\nscreen");

			Assert.Contains("scene BeatnikSplashScene\nscene NarrativeScene\nscene MenuScene\nscreen MenuScene", output);
			Assert.Contains("Label 384,306 192x192 \"Play\"", output);
			Assert.Contains("\"Options\"", output);
			Assert.Contains("\"Tutorial\"", output);
			// Reaching the menu alone writes no save.
			Assert.False(File.Exists(GameRun.SaveFile));
		}

		// With a save, taps on the logo and on a slide reach the menu within seconds
		[Fact]
		public void ReturningPlayerSkipsSplashAndStory()
		{
			string output = GameRun.Play(GameRun.SkipToMenu + "screen", GameRun.Save(0.5f));

			Assert.Contains("scene NarrativeScene\nscene MenuScene\nscreen MenuScene", output);
		}

		// Without a save the splash can't be skipped: a tap on the logo leaves it up
		[Fact]
		public void FirstStartCannotSkipSplash()
		{
			// The same taps that skip with a save.
			string output = GameRun.Play(GameRun.SkipToMenu + "screen");

			Assert.Contains("screen BeatnikSplashScene", output);
		}
	}
}
