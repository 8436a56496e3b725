using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Text;
using Sce.PlayStation.HighLevel.GameEngine2D;
using Sce.PlayStation.HighLevel.UI;
using Xunit;

// The tests share the device's /Documents folder, so none run in parallel
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SamuraiBeatdown.Tests
{
	// Runs the game as a player does: the program, with a script of touch commands on standard input
	public static class GameRun
	{
		/// <summary>
		/// Under the /Documents link made by MakeDeviceFolders, so the test and the game process
		/// read the same file.
		/// </summary>
		public const string SaveFile = "/Documents/GameData.xml";

		// From a start with a save file: taps on the splash logo and the first story slide, to the menu
		public const string SkipToMenu = "wait 1\ntap 480 272\nwait 3\ntap 480 272\nwait 1.5\ntap 100 450\nwait 1\n";

		// Runs the script, then quits; returns what the program printed. The save file is replaced by the given one
		public static string Play(string script, string save = null, string language = "C", int timeoutSeconds = 150)
		{
			// A leftover .tmp from an earlier run is removed too, so each run starts from the
			// given save or from none.
			MakeDeviceFolders();
			File.Delete(SaveFile);
			File.Delete(SaveFile + ".tmp");
			if (save != null)
				File.WriteAllText(SaveFile, save);

			var start = new ProcessStartInfo("dotnet", "\"" + Path.Combine(AppContext.BaseDirectory, "SamuraiBeatdown.dll") + "\"")
			{
				RedirectStandardInput = true,
				RedirectStandardOutput = true,
				RedirectStandardError = true,
				UseShellExecute = false,
			};
			// The stub reads the language from LANG; "C" gives "en-US".
			start.Environment["LANG"] = language;
			using (var game = Process.Start(start))
			{
				// Both streams are read before any input is written, so a full output pipe cannot
				// stall the game while the test waits on it.
				var output = game.StandardOutput.ReadToEndAsync();
				var errors = game.StandardError.ReadToEndAsync();
				// The added quit ends the game even if the script does not; closing input gives it
				// end of file after that.
				game.StandardInput.Write(script + "\nquit\n");
				game.StandardInput.Close();
				if (!game.WaitForExit(timeoutSeconds * 1000))
				{
					// Kills the whole process tree; the untimed wait after it lets both reads
					// finish before their text goes in the message.
					game.Kill(true);
					game.WaitForExit();
					throw new TimeoutException("The game did not quit:\n" + output.Result + errors.Result);
				}
				game.WaitForExit();
				if (game.ExitCode != 0)
					throw new Exception("The game failed (" + game.ExitCode + "):\n" + output.Result + errors.Result);
				return output.Result;
			}
		}

		// A save file: both volumes, and for each (level, difficulty) given, its high score and whether it was completed
		public static string Save(float volume, params (int level, int difficulty, int highScore, bool completed)[] stats)
		{
			// Save(0.5f, (0, 2, 0, true)) writes level 0, difficulty 2, high score 0, completed,
			// and both volumes 0.5.
			var xml = new StringBuilder("<root><SoundEffectsVolume>" + volume + "</SoundEffectsVolume><MusicVolume>" + volume
				+ "</MusicVolume><NumFrenzies>0</NumFrenzies><TotalPlayTime>0</TotalPlayTime><NumEnemiesKilled>0</NumEnemiesKilled>"
				+ "<NumTimesAttacked>0</NumTimesAttacked><EnemiesKilled /><LevelStats>");
			foreach (var s in stats)
				xml.Append("<Level><LevelNumber>" + s.level + "</LevelNumber><Difficulty><DifficultyNumber>" + s.difficulty
					+ "</DifficultyNumber><HighScore>" + s.highScore + "</HighScore>" + (s.completed ? "<Completed />" : "")
					+ "</Difficulty></Level>");
			return xml.Append("</LevelStats></root>").ToString();
		}

		// Starts the game in this process as EntryPoint does, for tests that call its classes
		public static void StartInProcess()
		{
			MakeDeviceFolders();
			Director.Initialize(500, 400, null);
			UISystem.Initialize(Director.Instance.GL.Context);
			Game.Instance = new Game();
			Game.Instance.Init();
			PlayerInput.Instance = new PlayerInput();
		}

		// Runs the action as on a device whose locale writes decimals with a comma and groups thousands with a point
		public static void InCommaLocale(Action action)
		{
			// A clone of the invariant culture, so only the two separators change: 1234.5 prints
			// as 1234,5.
			CultureInfo was = CultureInfo.CurrentCulture, comma = (CultureInfo)CultureInfo.InvariantCulture.Clone();
			comma.NumberFormat.NumberDecimalSeparator = ",";
			comma.NumberFormat.NumberGroupSeparator = ".";
			CultureInfo.CurrentCulture = comma;
			try { action(); }
			finally { CultureInfo.CurrentCulture = was; }
		}

		// /Application is the game's folder and /Documents its save folder, as on the device; run.sh makes them too
		static void MakeDeviceFolders()
		{
			string root = AppContext.BaseDirectory;
			// Climbs from the build output to the folder holding run.sh; if none up to the root
			// holds it, root becomes null and Path.Combine throws.
			while (!File.Exists(Path.Combine(root, "run.sh")))
				root = Path.GetDirectoryName(root);
			// Existing links are kept, so repeated calls do nothing.
			if (!Directory.Exists("/Application"))
				File.CreateSymbolicLink("/Application", Path.Combine(root, "src"));
			if (!Directory.Exists("/Documents"))
			{
				Directory.CreateDirectory(Path.Combine(root, "Documents"));
				File.CreateSymbolicLink("/Documents", Path.Combine(root, "Documents"));
			}
		}
	}
}
