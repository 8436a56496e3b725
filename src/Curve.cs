using System;

using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;

namespace SamuraiBeatdown
{
    // used for enemy movement while running around
    // basically this strings all the points in a sequence together as cubic Bezier sections
    // supplying a percentage from 0 to 1 to GetPosition gets the point that far along the curve
    public class Curve
    {
        public string Name { get; private set; }

        /// <summary>
        /// Capacity grows 4 points at a time. Only the first m_numPointsUsed entries are real.
        /// </summary>
        private Vector2[] m_points = new Vector2[4];
        private int m_numPointsUsed;

        public Curve(string name)
        {
            Name = name;
        }

        public void AddPoint(Vector2 point)
        {
            // gotta expand the array
            if (m_numPointsUsed >= m_points.Length)
            {
                // create bigger array
                Vector2[] temp = new Vector2[m_points.Length + 4]; // 4 for nicer packing into 16 bytes + room for 1 curve in there
                Array.Copy(m_points, 0, temp, 0, m_points.Length);

                m_points = temp;
            }

            // add it in
            m_points[m_numPointsUsed] = point;
            ++m_numPointsUsed;
        }

        public Vector2 GetPosition(float overallProgressPercentage)
        {
            // E.g. 7 points give 2 sections, points 0 to 3 and 3 to 6, sharing point 3. Points
            // beyond the last full 3n+1 are ignored. Progress 1.0 is clamped into the last section
            // with t 1, which returns the final point.
            int numSections = (m_numPointsUsed - 1) / 3; // there exists a bunch of 4-point Bezier curves in here, sharing end points

            // which bit of the overall one are we on?
            float oneSectionPercentage = overallProgressPercentage * numSections;

            // which of the sections we're doing
            int section = Math.Min((int)Math.Floor(oneSectionPercentage), Math.Max(numSections - 1, 0)); // at 1 the end of the last section

            // how far along the thing we're on
            float subSectionPercentage = oneSectionPercentage - section;

            // actually run the formula here
            // http://en.wikipedia.org/wiki/B%C3%A9zier_curve

            Vector2 P0 = m_points[section * 3];
            Vector2 P1 = m_points[section * 3 + 1];
            Vector2 P2 = m_points[section * 3 + 2];
            Vector2 P3 = m_points[section * 3 + 3];

            // E.g. 2 sections at progress 0.75 gives 1.5, so section 1 with t 0.5.
            float tDash = 1.0f - subSectionPercentage;
            float tDash2 = tDash * tDash;
            float tDash3 = tDash2 * tDash;

            float t2 = subSectionPercentage * subSectionPercentage;
            float t3 = t2 * subSectionPercentage;

            return tDash3 * P0 + 3 * subSectionPercentage * tDash2 * P1 + 3 * t2 * tDash * P2 + t3 * P3;
        }
        public bool IsComingFromRight()
        {
            // Points are screen coordinates after the scaling in CurveReader, so this compares
            // against the screen's centre X.
            return m_points[0].X > Game.Instance.XCentre;
        }
        public bool IsGoingToRight() // misleading method name
        {
            // Compares the last point with the first. With no points both indexes are 0.
            return m_points[Math.Max(m_numPointsUsed - 1, 0)].X > m_points[0].X;
        }
    }
}
