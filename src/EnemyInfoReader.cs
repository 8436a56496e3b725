/*
 * Parses EnemyInfo.xml into a table of EnemyInfo keyed by lower-cased enemy name, the same casing
 * AttacksReader uses for its lookups. Each Enemy element supplies a frame rate, a list of particle
 * colours, a sprite centre and three flags set just by the presence of child elements.
 */
using System;
using System.Globalization;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Sce.PlayStation.Core;

namespace SamuraiBeatdown
{
    public class EnemyInfoReader
    {
        private const string ENEMY_LOCATION = "/Application/Content/Enemies/";
        public EnemyInfoReader()
        {
        }

        public static Dictionary<string, EnemyInfo> Read()
        {
            Dictionary<string, EnemyInfo> output = new Dictionary<string, EnemyInfo>();
            
            XDocument xmlFile = XDocument.Load(ENEMY_LOCATION + "EnemyInfo.xml");
            XElement[] infos = xmlFile.Descendants("Enemy").ToArray();
            for (int i = 0; i < infos.Length; i++)
            {
                string name = infos[i].Attribute("Name").Value;
                int frameRate = Convert.ToInt32(infos[i].Attribute("FrameRate").Value);
                // Any number of ParticleColour children is accepted, and none gives an empty
                // array; components are parsed with the invariant culture, so they use a dot as
                // decimal separator.
                XElement[] particleColourXmlElems = infos[i].Descendants("ParticleColour").ToArray();
                Vector4[] particleColours = new Vector4[particleColourXmlElems.Length];
                for (int j = 0; j < particleColours.Length; j++)
                {
                    float r = (float)Convert.ToDouble(particleColourXmlElems[j].Attribute("R").Value, CultureInfo.InvariantCulture);
                    float g = (float)Convert.ToDouble(particleColourXmlElems[j].Attribute("G").Value, CultureInfo.InvariantCulture);
                    float b = (float)Convert.ToDouble(particleColourXmlElems[j].Attribute("B").Value, CultureInfo.InvariantCulture);
                    float a = (float)Convert.ToDouble(particleColourXmlElems[j].Attribute("A").Value, CultureInfo.InvariantCulture);
                    particleColours[j] = new Vector4(r, g, b, a);
                }
                // FirstOrDefault yields null when there is no SpriteCentre, so every Enemy must
                // contain one or the next line throws.
                XElement spriteCentreElem = infos[i].Descendants("SpriteCentre").FirstOrDefault();
                Vector2 spriteCentre = new Vector2((float)Convert.ToDouble(spriteCentreElem.Attribute("X").Value, CultureInfo.InvariantCulture), (float)Convert.ToDouble(spriteCentreElem.Attribute("Y").Value, CultureInfo.InvariantCulture));

                // Only presence counts: an empty Projectile element still marks the enemy as a
                // projectile.
                bool isRotating = infos[i].Descendants("RotatingProjectile").Count() > 0;
                bool isProjectile = infos[i].Descendants("Projectile").Count() > 0;
                bool isFrenzy = infos[i].Descendants("Frenzy").Count() > 0;
                
                // Indexer assignment means a later Enemy with the same name, in any casing,
                // replaces an earlier one instead of throwing.
                output[name.ToLower()] = new EnemyInfo(spriteCentre, particleColours, isProjectile, isRotating, isFrenzy, frameRate);
            }

            return output;
        }
    }
}
