/*
 * Holds one difficulty of a level: medal thresholds read from an XML element, the score, combo and
 * hit counts of the current attempt, and the best score kept across attempts. Gameplay feeds it
 * through SetCurrentScore, SetCurrentCombo and the PlayerAttacked methods. Complete commits the
 * attempt to Completed and HighScore, and ResetScore clears the attempt for a replay.
 */
using System;
using System.Linq;
using System.Xml.Linq;

namespace SamuraiBeatdown
{
    public class LevelDifficultyData
    {
        public int DifficultyNumber { get; private set; }
        public string DifficultyName { get; private set; }
        
        public bool Completed {get; set;} // For unlocking next levels.
        
        public bool IsNewHighScore { get; private set; }

        public int Score { get; private set; }
        public int HighScore { get; set; }
        public int LongestCombo { get; private set; }
        
        /// <summary>
        /// Indexed by PlayerAttackSuccessLevel values; ResetScore rebuilds it with one slot per
        /// level below MAX_SUCCESS_LEVELS.
        /// </summary>
        private int[] HitCounters;
        public int NumberPerfects {get {return HitCounters[(int)PlayerAttackSuccessLevel.PERFECT];}}
        public int NumberGoods { get { return HitCounters[(int)PlayerAttackSuccessLevel.GOOD]; }}
        public int NumberPoors { get { return HitCounters[(int)PlayerAttackSuccessLevel.POOR]; } }
        public int NumberMisses { get { return HitCounters[(int)PlayerAttackSuccessLevel.FAILED]; } }
        public int NumberTimesAttacked { get; private set; }

        private int Medal1Points { get; set; }
        private int Medal2Points { get; set; }
        private int Medal3Points { get; set; }

        /// <summary>
        /// Thresholds must be exceeded, not just met: with medals at 1000, 2000 and 3000, a score
        /// of 2000 earns 1 star and 3001 earns 3.
        /// </summary>
        public int NumberStars(int score)
        {
            if (score > Medal3Points)
            {
                return 3;
            }
            else if (score > Medal2Points)
            {
                return 2;
            }
            else if (score > Medal1Points)
            {
                return 1;
            }
            
            return 0;
        }
        
        public float Accuracy 
        {
            get 
            {
                // Misses are not counted; only being attacked lowers accuracy. For example, 6
                // perfects, 2 goods, 1 poor and 3 hits taken give 9 / 12 = 0.75, and no attempts
                // at all gives 1.
                float hits = this.NumberPerfects + this.NumberGoods + this.NumberPoors;
                float attempts = hits + this.NumberTimesAttacked;
                
                return attempts > 0 ? hits / attempts : 1;
            }
        }
        
        public LevelDifficultyData(XElement difficultyElement)
        {
            // A missing attribute makes Value throw NullReferenceException, and non-numeric text
            // makes Convert.ToInt32 throw FormatException. Any Number other than 0 or 1 is named
            // hard.
            this.DifficultyNumber = Convert.ToInt32(difficultyElement.Attribute("Number").Value);
            this.DifficultyName = 
                this.DifficultyNumber == 0 ? "easy" : 
                this.DifficultyNumber == 1 ? "medium" : "hard";
            this.Medal1Points = Convert.ToInt32(difficultyElement.Attribute("Medal1").Value);
            this.Medal2Points = Convert.ToInt32(difficultyElement.Attribute("Medal2").Value);
            this.Medal3Points = Convert.ToInt32(difficultyElement.Attribute("Medal3").Value);
           
            ResetScore();
            HighScore = 0;
        }

        public void SetCurrentScore(int score) 
        { 
            this.Score = score; 
        }

        // A level has just been beaten
        public void Complete()
        {
            if (!Game.SOAK_TEST)
            {
                Completed = true;
                // Only a strictly higher score replaces the record, and IsNewHighScore then stays
                // true until ResetScore.
                if (Score > HighScore)
                {
                    IsNewHighScore = true;
                    HighScore = Score;
                }
            }
        }

        // May get called if a level is repeated for fun.
        public void ResetScore()
        {
            IsNewHighScore = false;
            Score = 0;
            LongestCombo = 0;
            HitCounters = new int[(int)PlayerAttackSuccessLevel.MAX_SUCCESS_LEVELS];
            NumberTimesAttacked = 0;
        }

        public void SetCurrentCombo(int combo) 
        { 
            // Keeps the largest combo seen, so a combo dropping back to 0 does not lower it.
            this.LongestCombo = Math.Max(this.LongestCombo, combo); 
        }

        public void PlayerAttackedEnemy(PlayerAttackSuccessLevel success) { HitCounters[(int)success]++; }
        public void PlayerAttackedByEnemy() { NumberTimesAttacked++; }
    }
    
}
