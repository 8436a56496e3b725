/*
 * Builds one Curve per XML file in a folder, naming each after its file name without extension and
 * filling it with the file's Point elements in document order.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Sce.PlayStation.Core;

namespace SamuraiBeatdown
{
    public class CurveReader
    {
        public CurveReader()
        {
        }

        public static Curve[] Read(string foldername)
        {
            DirectoryInfo directory = new DirectoryInfo(foldername);
            FileInfo[] files = directory.GetFiles("*.xml");

            // The order of the returned curves follows GetFiles, which guarantees no particular
            // order.
            Curve[] curves = new Curve[files.Length];
            for (int i = 0; i < files.Length; i++)
            {
                curves[i] = ReadFile(files[i].FullName, Path.GetFileNameWithoutExtension(files[i].Name));
            }

            return curves;
        }

        private static Curve ReadFile(string filename, string curvename)
        {
            Curve curve = new Curve(curvename);
            
            XDocument xmlFile = XDocument.Load(filename);
            XElement[] points = xmlFile.Descendants("Point").ToArray();
            for (int i = 0; i < points.Length; i++)
            {
                // X and Y are parsed with the invariant culture and multiplied by the screen size,
                // so they are fractions of the screen: on a 960-wide screen, X = 0.5 becomes 480.
                float xpos = (float)Convert.ToDecimal(points[i].Attribute("X").Value, CultureInfo.InvariantCulture);
                float ypos = (float)Convert.ToDecimal(points[i].Attribute("Y").Value, CultureInfo.InvariantCulture);
                curve.AddPoint(new Vector2(xpos * Game.Instance.ActualScreenSize.X, ypos * Game.Instance.ActualScreenSize.Y));
            }

            return curve;
        }
    }
}
