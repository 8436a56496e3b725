/*
 * Maps each requested enemy name to the sprite sheet files that hold it and to its EnemyInfo by
 * scanning the enemy content folder. A sheet's base name, split on underscores, lists the enemies
 * it serves. For example, a file named a_b.xml supplies both "a" and "b" with a_b.png and a_b.xml.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Sce.PlayStation.HighLevel.GameEngine2D;
using Sce.PlayStation.HighLevel.GameEngine2D.Base;
using Sce.PlayStation.HighLevel.UI;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Input;
using Sce.PlayStation.Core.Graphics;

namespace SamuraiBeatdown
{
	public class EnemyReader
	{
		public EnemyReader ()
		{
		}
		
		public static Dictionary<string, Dictionary<string, object>> Read(string[] enemyNames, Dictionary<string, EnemyInfo> enemyInfos)
		{
			List<string> read = new List<string>();
			Dictionary<string, Dictionary<string, object>> returnDict = new Dictionary<string, Dictionary<string, object>>();
            DirectoryInfo d = new DirectoryInfo(ENEMY_LOCATION);
            var files = d.GetFiles("*.xml");
            foreach (var file in files)
            {
                string nameBase = Path.GetFileNameWithoutExtension(file.Name);
                foreach (string name in nameBase.Split('_'))
				{
					// File name parts are lowercased before lookup, and the lowercased name also
					// indexes enemyInfos, which throws if it has no entry. If two files name the
					// same enemy, the one enumerated later overwrites the earlier.
					string lower = name.ToLower();
					if (enemyNames.Contains(lower))
					{
						read.Add(lower);
						returnDict[lower] = new Dictionary<string, object>();
						returnDict[lower]["pngFile"] = ENEMY_LOCATION + nameBase + ".png";
						returnDict[lower]["xmlFile"] = ENEMY_LOCATION + nameBase + ".xml";
						returnDict[lower]["info"] = enemyInfos[lower];
					}
				}
            }
			// Make sure we found all the enemies
			foreach (string name in enemyNames)
			{
				// Throws for the first requested name that no file supplied, so a returned
				// dictionary covers every name.
				if (!read.Contains(name))
				{
					throw new Exception("Didn't find a sprite file for the enemy " + name);
				}
			}
			return returnDict;
		}
		
		const string ENEMY_LOCATION = "/Application/Content/Enemies/";
	}
}
