/*
 * Builds one level's description from a Level element of GameInfo.xml, reading its Number and Name
 * attributes and one record for each Difficulty child.
 */
using System;
using System.Xml.Linq;

namespace SamuraiBeatdown
{
	public class LevelData
    {
        public LevelData(XElement levelElement)
        {
            LevelNumber = Convert.ToInt32(levelElement.Attribute("Number").Value);
            LevelName = levelElement.Attribute("Name").Value;
            
            DifficultiesData = new LevelDifficultyData[Game.NUM_DIFFICULTIES];
            
            foreach (var e in levelElement.Descendants("Difficulty"))
            {
                LevelDifficultyData data = new LevelDifficultyData(e);
                // Records go in by their own DifficultyNumber, so a slot with no matching element
                // stays null.
                DifficultiesData[data.DifficultyNumber] = data;
            }
        }

        public int LevelNumber { get; private set; }

        public string LevelName { get; set; }

        public LevelDifficultyData[] DifficultiesData { get; private set; }
    }
}
