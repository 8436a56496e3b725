/*
 * Serializes the settings and GameData statistics into the XML layout that GameDataReader parses.
 * The document is written to a temporary file first and copied over the save file only after the
 * writer is closed, so a failure while writing leaves the previous save as it was. Levels and
 * difficulties are written with their array indexes, which the reader uses to put them back in
 * place.
 */
using System;
using Sce.PlayStation.HighLevel.GameEngine2D;
using SamuraiBeatdown;
using System.Xml;
using System.Xml.Serialization;
using System.Collections.Generic;
using System.Xml.Linq;
using System.IO;

namespace SamuraiBeatdown
{
	public class GameDataWriter
	{
		public GameDataWriter ()
		{
		}
		
		public static void Write(GameData data)
		{
			string saveFile = "/Documents/GameData.xml";
			string saveTempFile = "/Documents/GameData.xml.tmp";
			
			var xmlWriteSettings = new System.Xml.XmlWriterSettings() { Indent = true, IndentChars = "\t", NewLineChars = "\r\n", NewLineHandling = NewLineHandling.Replace, NewLineOnAttributes = true };
	        using (XmlWriter writer = XmlWriter.Create(saveTempFile, xmlWriteSettings))
	        {
				XDocument doc = new XDocument();
				
				XElement root = new XElement("root");
				root.Add(new XElement("SaveVersion", 1)); // If we change the format of the save file this number should be incremented
				root.Add(new XElement("SoundEffectsVolume", Game.Instance.SoundEffectVolume));
				root.Add(new XElement("MusicVolume", Game.Instance.MusicVolume));
				root.Add(new XElement("NumFrenzies", data.NumberFrenzies));
				root.Add(new XElement("TotalPlayTime", data.TotalTimePlayed));
				root.Add(new XElement("NumEnemiesKilled", data.NumberEnemiesKilled));
				root.Add(new XElement("NumTimesAttacked", data.NumberTimesAttacked));
				
				XElement enemies = new XElement("EnemiesKilled");
				foreach(var item in data.EnemyTypesKilled)
				{
					// Each enemy name becomes an element name, so it must be a legal XML name for
					// the save to be written.
					enemies.Add(new XElement(item.Key, item.Value));
				}
				root.Add(enemies);
				
				XElement levelStats = new XElement("LevelStats");
				
				for (int i = 0; i < data.LevelsData.Length; ++i)
				{
					levelStats.Add(WriteLevelStat(i, data.LevelsData[i]));
				}

				root.Add(levelStats);
				
		        doc.Add(root);

		        doc.Save(writer);
	        }
			// Runs after the using block has disposed the writer, so the copied file is complete.
			// Passing true overwrites the existing save.
			new FileInfo(saveTempFile).CopyTo(saveFile, true);
		}
		
		private static XElement WriteLevelStat(int levelNumber, LevelData levelData)
		{
			XElement element = new XElement("Level");
			
			element.Add(new XElement("LevelNumber", levelNumber));

			for (int i = 0; i < levelData.DifficultiesData.Length; ++i)
			{
				element.Add(WriteLevelDifficultyStat(i, levelData.DifficultiesData[i]));
			}
			
			return element;
		}
		
		private static XElement WriteLevelDifficultyStat(int difficulty, LevelDifficultyData difficultyData)
		{
			XElement element = new XElement("Difficulty");
			
			element.Add(new XElement("DifficultyNumber", difficulty));
			element.Add(new XElement("HighScore", difficultyData.HighScore));
			// Only completed difficulties get an empty Completed element, and the reader treats
			// its presence as true.
			if (difficultyData.Completed)
			{
				element.Add(new XElement("Completed"));
			}
			
			return element;
		}
	}
}
