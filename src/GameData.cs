/*
 * Holds the player's lifetime statistics and per-level, per-difficulty records. The constructor
 * builds the level table from GameInfo.xml and resets both volumes to 0.5, so a new instance is a
 * default state that the save reader then overwrites. AttackedEnemy and AttackedByEnemy update the
 * global counters and pass the event on to the record for the given level and difficulty.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Xml.Linq;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Input;
using Sce.PlayStation.HighLevel.GameEngine2D;
using SamuraiBeatdown;

namespace SamuraiBeatdown
{
    public class GameData
    {
        public GameData()
        {
            LevelsData = new LevelData[Game.NUM_LEVELS];
            EnemyTypesKilled = new Dictionary<string, int>();            
            NumberFrenzies = 0;
            TotalTimePlayed = 0;

            NumberEnemiesKilled = 0;
            NumberTimesAttacked = 0;
            
            XDocument doc = XDocument.Load("/Application/Content/GameInfo.xml");

            foreach (var e in doc.Descendants("Level"))
            {
                LevelData data = new LevelData(e);
                // Levels are stored by their own Number attribute, so a number outside the
                // NUM_LEVELS array throws here.
                LevelsData[data.LevelNumber] = data;
            }
            
            Game.Instance.SoundEffectVolume = 0.5f;
			Game.Instance.MusicVolume = 0.5f;
        }
        
        public LevelData[] LevelsData { get; private set; }
        
        public Dictionary<string, int> EnemyTypesKilled { get; private set; }
        
        public double TotalTimePlayed { get; set; }
        
        public int NumberFrenzies { get; set; }

        public int NumberEnemiesKilled { get; set; }
        
        public int NumberTimesAttacked { get; set; }
        
        public float Accuracy 
        { 
        	get 
        	{
        		// Accuracy is kills divided by kills plus hits taken: 30 kills and 10 hits give 30
        		// / 40 = 0.75. With neither, it reports 1.0.
        		float killed = NumberEnemiesKilled;
	            float total = killed + NumberTimesAttacked;

	            if (total > 0)
	            {
	                return killed / total;
	            }

	            return 1.0f;
	        }
        }
        
        public void AttackedEnemy(int levelNo, int levelDifficulty, string enemyName, PlayerAttackSuccessLevel success)
        {
        	// The first kill of a type creates its entry with 1, and later kills add one to it.
        	if (EnemyTypesKilled.ContainsKey(enemyName))
        	{	
        		EnemyTypesKilled[enemyName] = EnemyTypesKilled[enemyName] + 1;
        	}
        	else
        	{
        		EnemyTypesKilled[enemyName] = 1;
        	}
        	
        	NumberEnemiesKilled += 1;
        	
        	LevelsData[levelNo].DifficultiesData[levelDifficulty].PlayerAttackedEnemy(success);
        }
        
        public void AttackedByEnemy(int levelNo, int levelDifficulty)
        {
        	NumberTimesAttacked += 1;
        	
        	LevelsData[levelNo].DifficultiesData[levelDifficulty].PlayerAttackedByEnemy();
        }
        
        public void AddTimePlayed(double time)
        {
			TotalTimePlayed += time;       
        }
        
        public bool LevelIsUnlocked(int level)
        {
			// Level 0 is always open. Level n opens once any difficulty of level n or of level n -
			// 1 is completed, e.g. level 2 opens after level 1 is finished on difficulty 0.
			if (level == 0)
			{
				return true;	
			}
			
			for (int i = 0; i < Game.NUM_DIFFICULTIES; ++i)
			{
				// Completed this or the previous level
				if (LevelsData[level].DifficultiesData[i].Completed ||
				    LevelsData[level - 1].DifficultiesData[i].Completed)
				{
					return true;
				}
			}
        	
        	return false;
        }
    }
}
