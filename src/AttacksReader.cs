/*
 * Reads a level's enemy attacks from XML. The level and difficulty choose the file. Each Enemy
 * element's end time is converted from ticks to seconds, and the element is paired with its curve
 * and with the projectile and frenzy flags from the enemy info table. The attacks are split into
 * left and right arrays sorted by end time, and the distinct enemy type names are returned.
 */
using Sce.PlayStation.Core;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace SamuraiBeatdown
{
    public class AttacksReader
    {
        public AttacksReader()
        {
        }

        public static string[] Load(int levelNumber, int levelDifficulty, ref CurveList curves, ref Dictionary<string, EnemyInfo> enemyInfos, out EnemyAttack[] leftAttacks, out EnemyAttack[] rightAttacks)
        {
            string filename = "/Application/Content/Levels/Level" + levelNumber;
            // Difficulty 0 and 1 pick the easy and medium files and 2 picks Attacks.xml; any other
            // value appends no file name to the folder path.
            switch (levelDifficulty)
            {
                case 0:
                    filename += "/AttacksEasy.xml";
                    break;
                case 1:
                    filename += "/AttacksMedium.xml";
                    break;
                case 2:
                    filename += "/Attacks.xml";
                    break;
                default:
                    break;
            }
            return Load(filename, ref curves, ref enemyInfos, out leftAttacks, out rightAttacks);
        }
 
        public static string[] Load(string filename, ref CurveList curves, ref Dictionary<string, EnemyInfo> enemyInfos, out EnemyAttack[] leftAttacks, out EnemyAttack[] rightAttacks)
        {
            HashSet<string> names = new HashSet<string>();

            List<EnemyAttack> leftEnemies = new List<EnemyAttack>();
            List<EnemyAttack> rightEnemies = new List<EnemyAttack>();

            XDocument xmlFile = XDocument.Load(filename);

            double ticksPerBeat = Convert.ToDouble(xmlFile.Descendants("TicksPerBeat").FirstOrDefault().Value);
            double tempo = Convert.ToDouble(xmlFile.Descendants("Tempo").FirstOrDefault().Value);
            // TicksPerBeat over Tempo gives ticks per microsecond: 480 ticks per beat and a tempo
            // of 500000 give 0.00096, so an EndTime of 960 becomes 960 / 0.00096 = 1,000,000
            // microseconds, which the division by 1000000 below turns into 1.0 second.
            double ticksPerMicrosecond = ticksPerBeat / tempo;
            
            XElement[] xattacks = xmlFile.Descendants("Enemy").ToArray();
            for (int i = 0; i < xattacks.Length; i++)
            {
                // Type names are lower-cased, so enemyInfos needs lower-case keys; a type with no
                // entry makes the indexer below throw.
                string enemyName = xattacks[i].Attribute("EnemyType").Value.ToLower();
                Curve curve = curves.GetCurve(xattacks[i].Attribute("Spline").Value);
                double endTime = Convert.ToDouble(xattacks[i].Attribute("EndTime").Value) / ticksPerMicrosecond / 1000000.0;
                EnemyAttack attack = new EnemyAttack(enemyName, curve, endTime);
                attack.IsProjectile = enemyInfos[enemyName].IsProjectile;
                attack.IsFrenzyEnemy = enemyInfos[enemyName].IsFrenzyEnemy;
                // Only the curve's direction decides the side, and IsFromRight is set to match the
                // array the attack goes into.
                if (curve.IsComingFromRight())
                {
                    attack.IsFromRight = true;
                    rightEnemies.Add(attack);
                }
                else
                {
                    attack.IsFromRight = false;
                    leftEnemies.Add(attack);
                }
                names.Add(enemyName);
            }
            leftAttacks = leftEnemies.ToArray();
            rightAttacks = rightEnemies.ToArray();
            
            // Sorted by EndTime ascending; Array.Sort is not stable, so attacks with equal end
            // times may come out in any relative order.
            Array.Sort(leftAttacks, delegate(EnemyAttack attack1, EnemyAttack attack2)
            {
                return attack1.EndTime.CompareTo(attack2.EndTime);
            }
            );
            Array.Sort(rightAttacks, delegate(EnemyAttack attack1, EnemyAttack attack2)
            {
                return attack1.EndTime.CompareTo(attack2.EndTime);
            }
            );
            return names.ToArray();
        }
    }
}
