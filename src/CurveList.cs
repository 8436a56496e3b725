/*
 * Loads every curve from one content folder, chosen by the escape flag, and looks curves up by
 * name.
 */
using System;

using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;

namespace SamuraiBeatdown
{
    public class CurveList
    {
        private Curve[] m_curves;
        private int m_level;
        public CurveList(int level, bool escape=false)
        {
            m_level = level;
            string path = "/Application/Content/";
            path += escape ? "/EscapeCurves" : "/Curves";
            m_curves = CurveReader.Read(path);
        }
        
        public Curve GetCurve(string curvename)
        {
            // A linear search returns the first curve with a matching name, and an unknown name
            // throws instead of returning null.
            foreach (Curve curve in m_curves)
            {
                if (curve.Name == curvename)
                {
                    return curve;
                }
            }
            throw new Exception("Could not find curve with name "+curvename);
        }
    }
}
