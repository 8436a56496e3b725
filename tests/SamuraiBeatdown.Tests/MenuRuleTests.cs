using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Sce.PlayStation.Core.Audio;
using Xunit;

namespace SamuraiBeatdown.Tests
{
	// The rules under the menu jobs, called in this process on a game started as EntryPoint starts it
	public class MenuRuleTests
	{
		/// <summary>
		/// xUnit builds a new instance for every test, so the game is started in process before
		/// each one.
		/// </summary>
		public MenuRuleTests()
		{
			GameRun.StartInProcess();
		}

		// The volumes, counts, high scores and completions written come back as they were
		[Fact]
		public void SaveRoundTrip()
		{
			// A fresh GameData, so nothing written by an earlier test reaches the save.
			var data = Game.Instance.GameData = new GameData();
			Game.Instance.SoundEffectVolume = 0.25f;
			Game.Instance.MusicVolume = 0.75f;
			data.NumberFrenzies = 3;
			data.EnemyTypesKilled["ninja"] = 5;
			data.LevelsData[2].DifficultiesData[1].HighScore = 1234;
			data.LevelsData[2].DifficultiesData[1].Completed = true;
			GameDataWriter.Write(data);

			// Read gives null when the save was read and a reason otherwise. It replaces
			// Game.Instance.GameData, so data is fetched again below.
			Assert.Null(GameDataReader.Read());
			data = Game.Instance.GameData;
			Assert.Equal(0.25f, Game.Instance.SoundEffectVolume);
			Assert.Equal(0.75f, Game.Instance.MusicVolume);
			Assert.Equal(3, data.NumberFrenzies);
			Assert.Equal(5, data.EnemyTypesKilled["ninja"]);
			Assert.Equal(1234, data.LevelsData[2].DifficultiesData[1].HighScore);
			Assert.True(data.LevelsData[2].DifficultiesData[1].Completed);
			// A difficulty never written stays not completed.
			Assert.False(data.LevelsData[2].DifficultiesData[0].Completed);

			// A device whose locale writes decimals with a comma reads the save's decimals the same
			data.TotalTimePlayed = 12.5;
			GameDataWriter.Write(data);
			// 12.5 must come back as 12.5 and not be parsed by the comma locale.
			GameRun.InCommaLocale(() => Assert.Null(GameDataReader.Read()));
			Assert.Equal(0.75f, Game.Instance.MusicVolume);
			Assert.Equal(12.5, Game.Instance.GameData.TotalTimePlayed);
		}

		// An unreadable save gives the reason and fresh data; a save without volumes (old format) is no error
		[Fact]
		public void UnreadableSaveGivesReasonAndFreshData()
		{
			// Level 1, difficulty 2, high score 500, completed, as checked through
			// LevelsData[1].DifficultiesData[2] below.
			string good = GameRun.Save(0.3f, (1, 2, 500, true));
			// Each broken save is paired with the exception name its reason must hold. LevelNumber
			// 6 is past the six levels 0 to 5.
			var bad = new (string save, string error)[] {
				(good.Substring(0, 40), "XmlException"),
				(good.Replace("<NumFrenzies>0</NumFrenzies>", ""), "NullReferenceException"),
				(good.Replace("<LevelNumber>1<", "<LevelNumber>6<"), "IndexOutOfRangeException"),
			};
			foreach (var (save, error) in bad)
			{
				File.WriteAllText(GameRun.SaveFile, save);
				// Cleared first, so the check below shows that a failed read turns it on.
				Game.Instance.SkipSplashScreens = false;
				Assert.Contains(error, GameDataReader.Read());
				Assert.True(Game.Instance.SkipSplashScreens);
				// Fresh data: music is back at 0.5, and level 2 is locked although the file had
				// level 1 completed.
				Assert.Equal(0.5f, Game.Instance.MusicVolume);
				Assert.False(Game.Instance.GameData.LevelIsUnlocked(2));
			}

			// Only the sound volume is missing. It falls back to 0.5 and the rest of the save
			// still loads.
			File.WriteAllText(GameRun.SaveFile, good.Replace("<SoundEffectsVolume>0.3</SoundEffectsVolume>", ""));
			Assert.Null(GameDataReader.Read());
			Assert.Equal(0.5f, Game.Instance.SoundEffectVolume);
			Assert.Equal(500, Game.Instance.GameData.LevelsData[1].DifficultiesData[2].HighScore);
		}

		// Level 0 is always open; a level opens when it or the level before was completed
		[Fact]
		public void LevelIsUnlockedOnceTheLevelBeforeIsCompleted()
		{
			var data = new GameData();
			Assert.True(data.LevelIsUnlocked(0));
			Assert.False(data.LevelIsUnlocked(1));

			// Completion on any difficulty opens the next level.
			data.LevelsData[0].DifficultiesData[2].Completed = true;
			Assert.True(data.LevelIsUnlocked(1));
			Assert.False(data.LevelIsUnlocked(2));

			// Level 3 opens from its own completion while level 2 stays closed.
			data.LevelsData[3].DifficultiesData[0].Completed = true;
			Assert.True(data.LevelIsUnlocked(3));
			Assert.True(data.LevelIsUnlocked(4));
		}

		// French, Italian, German and Spanish pick their own string table, holding every English key; anything else is English
		[Fact]
		public void SystemLanguagePicksItsStrings()
		{
			var english = XDocument.Load("/Application/Content/Lang/E/Text.xml").Descendants("Text").Select(t => t.Attribute("id").Value);
			// Japanese and the plain C locale both fall back to English.
			var languages = new (string lang, string code, string play)[] {
				("fr_FR.UTF-8", "F", "Jouer"), ("it_IT.UTF-8", "I", "Gioca"), ("de_DE.UTF-8", "G", "Spielen"),
				("es_ES.UTF-8", "S", "Jugar"), ("ja_JP.UTF-8", "E", "Play"), ("C", "E", "Play"),
			};
			try
			{
				foreach (var (lang, code, play) in languages)
				{
					Environment.SetEnvironmentVariable("LANG", lang);
					Assert.Equal(code, new Game().Language);
					Assert.Equal(play, Game.StringTable["#play"]);
					// The table gives "NOSTRING" for a key it lacks.
					Assert.DoesNotContain(english, key => Game.StringTable[key] == "NOSTRING");
				}
			}
			finally
			{
				// LANG and the static string table go back to English, so later tests see English
				// even when an assert fails.
				Environment.SetEnvironmentVariable("LANG", "C");
				new Game();
			}
		}

		// The menu music plays at the music volume, not the sound one
		[Fact]
		public void MenuMusicFollowsMusicVolume()
		{
			ScreenManager.Instance.IsInMenu = true;
			Game.Instance.SoundEffectVolume = 0.2f;
			Game.Instance.MusicVolume = 0.8f;
			var music = new MenuMusicPlayer();
			music.Update();
			music.Stop();
			music.Update();
			// The player is private and read by reflection.
			var player = typeof(MenuMusicPlayer).GetField("bgmPlayer", BindingFlags.NonPublic | BindingFlags.Instance);
			// 0.24 is the 0.8 music volume times 0.3. The 0.2 sound volume plays no part. Compared
			// to 4 decimals.
			Assert.Equal(0.24f, ((BgmPlayer)player.GetValue(music)).Volume, 4);

			Game.Instance.MusicVolume = 0.1f;
			music.Update();
			// 0.1 × 0.3 = 0.03, which is taken up on the next Update.
			Assert.Equal(0.03f, ((BgmPlayer)player.GetValue(music)).Volume, 4);
			music.Stop();
		}
	}
}
