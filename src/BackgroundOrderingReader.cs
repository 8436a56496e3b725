/*
 * Returns the Name attribute of every Tile element in the level's BackgroundOrdering.xml, in
 * document order; this is the sequence the ordered background layer lays out, and a Tile without
 * Name makes the read throw.
 */
using Sce.PlayStation.Core;
using System.Xml.Linq;
using System.Collections.Generic;
using System.Linq;

namespace SamuraiBeatdown
{
    public class BackgroundOrderingReader
    {
        public BackgroundOrderingReader()
        {
        }

        public static string[] Read(int levelNumber)
        {
            List<string> output = new List<string>();
            string orderingLocation = "/Application/Content/Levels/Level" + levelNumber + "/BackgroundOrdering.xml";
            XDocument xmlFile = XDocument.Load(orderingLocation);

            foreach (XElement element in xmlFile.Descendants("Tile"))
            {
                output.Add(element.Attribute("Name").Value);
            }

            return output.ToArray();
        }
    }
}
