/*
 * Loads saved settings and statistics into a fresh GameData. Read first replaces
 * Game.Instance.GameData, then ReadFile copies values from the save XML. ReadLevelData and
 * ReadDifficultyData fill the matching level and difficulty records, which must already exist from
 * GameInfo.xml. Any exception leaves a new default GameData in place and is returned as text,
 * while success returns null.
 */
using System;
using Sce.PlayStation.HighLevel.GameEngine2D;
using SamuraiBeatdown;
using System.IO;
using System.Globalization;
using System.Xml.Linq;
using System.Linq;

namespace SamuraiBeatdown
{
	public class GameDataReader
	{
		public GameDataReader ()
		{
		}
		
		public static string Read()
		{			
			Game.Instance.GameData = new GameData();
			
			string fileName = "/Documents/GameData.xml";
			try
			{
            	ReadFile(fileName);
			}
			catch (Exception e)
			{
                System.Console.Write("Could not read save data from file {0} - may be corrupted. Error was {1}\n", fileName, e);
				// Replaces data that may have been partly filled before the failure, so the game
				// continues with defaults only.
				Game.Instance.GameData = new GameData();
				return e.ToString();
			}
			return null;
		}
		
		private static void ReadFile(string filename)
		{
			FileInfo fi = new FileInfo(filename);
			// With no save file nothing is read, the defaults stay, and no error is returned.
			if (fi.Exists)
			{
				// Set as soon as a save exists, before parsing, and left set even if parsing later
				// fails.
				Game.Instance.SkipSplashScreens = true;
				XDocument doc = XDocument.Load(filename);

				try
				{
					// A missing volume element makes FirstOrDefault return null, and the
					// NullReferenceException is swallowed so the constructor's 0.5 volumes stay.
					// If the sound element is missing, the music line is skipped too.
					Game.Instance.SoundEffectVolume = (float) Convert.ToDouble(doc.Descendants("SoundEffectsVolume").FirstOrDefault().Value, CultureInfo.InvariantCulture);
					Game.Instance.MusicVolume = (float) Convert.ToDouble(doc.Descendants("MusicVolume").FirstOrDefault().Value, CultureInfo.InvariantCulture);
				}
				catch(NullReferenceException) {} // In case this is the old version of the save file format
				
				Game.Instance.GameData.NumberFrenzies = Convert.ToInt32(doc.Descendants("NumFrenzies").FirstOrDefault().Value);
				Game.Instance.GameData.TotalTimePlayed = Convert.ToDouble(doc.Descendants("TotalPlayTime").FirstOrDefault().Value, CultureInfo.InvariantCulture);
				Game.Instance.GameData.NumberEnemiesKilled = Convert.ToInt32(doc.Descendants("NumEnemiesKilled").FirstOrDefault().Value);
				Game.Instance.GameData.NumberTimesAttacked = Convert.ToInt32(doc.Descendants("NumTimesAttacked").FirstOrDefault().Value);
				
				// Each child of EnemiesKilled is one enemy name holding its count, the shape
				// GameDataWriter produces.
				foreach (XElement e in doc.Descendants("EnemiesKilled").FirstOrDefault().Descendants())
				{
					Game.Instance.GameData.EnemyTypesKilled[e.Name.ToString()] = Convert.ToInt32(e.Value);
				}

				foreach (XElement e in doc.Descendants("LevelStats").FirstOrDefault().Descendants("Level"))
				{
					int levelNumber = Convert.ToInt32(e.Descendants("LevelNumber").FirstOrDefault().Value);
					
					ReadLevelData(e, levelNumber);
				}
			}
		}
		
		private static void ReadLevelData(XElement levelElement, int levelNumber)
		{
			foreach (XElement e in levelElement.Descendants("Difficulty"))
			{
				int difficulty = Convert.ToInt32(e.Descendants("DifficultyNumber").FirstOrDefault().Value);

				ReadDifficultyData(e, levelNumber, difficulty);
			}
		}
		
		private static void ReadDifficultyData(XElement levelDifficultyElement, int levelNumber, int difficulty)
		{
			Game.Instance.GameData.LevelsData[levelNumber].DifficultiesData[difficulty].HighScore = Convert.ToInt32(levelDifficultyElement.Descendants("HighScore").FirstOrDefault().Value);
			// Completed is true whenever a Completed element exists; its content is not read.
			Game.Instance.GameData.LevelsData[levelNumber].DifficultiesData[difficulty].Completed = (levelDifficultyElement.Descendants("Completed").Count() > 0);
		}
	}
}
