/*
 * Provides float geometry for centre-based rectangles, circles and line segments. Segment
 * intersection solves both line equations and keeps the point only if it lies within both
 * segments. The rectangle test runs it against the four edges that Rect derives from its centre
 * and size.
 */
using System.Collections.Generic;

namespace SolriVio.Base 
{
    public struct Rect
    {
        public float centerX;
        public float centerY;
        public float width;
        public float height;

        /// <summary>
        /// Top corners add half the height, so y grows upward; centre (0,0), width 4, height 2
        /// gives TopLeft (-2,1).
        /// </summary>
        public PointF TopLeft
        {
            get
            {
                return new PointF(centerX - width / 2, centerY + height / 2);
            }
        }

        public PointF TopRight
        {
            get
            {
                return new PointF(centerX + width / 2, centerY + height / 2);
            }
        }

        public PointF BottomLeft
        {
            get
            {
                return new PointF(centerX - width / 2, centerY - height / 2);
            }
        }

        public PointF BottomRight
        {
            get
            {
                return new PointF(centerX + width / 2, centerY - height / 2);
            }
        }

        public Rect(float centerX, float centerY, float width, float height)
        {
            this.centerX = centerX;
            this.centerY = centerY;
            this.width = width;
            this.height = height;
        }
    }
    public static class GeometryHelper
    {
        public const float EPS = 1e-6f;

        /// <summary>
        /// Gives the point at distance radius from ptStart toward ptEnd; start (0,0), end (3,4),
        /// radius 2 gives direction (0.6,0.8) and point (1.2,1.6). Equal endpoints make lineLen
        /// zero and the result NaN.
        /// </summary>
        public static void LineIntersectCircle(PointF ptStart, PointF ptEnd, float radius, ref PointF ptInter1)
        {
            float lineLen = PointF.Distance(ptStart, ptEnd);

            PointF UnitDir;
            UnitDir = new PointF();
            UnitDir.X = (ptEnd.X - ptStart.X) / lineLen;
            UnitDir.Y = (ptEnd.Y - ptStart.Y) / lineLen;

            ptInter1.X = ptStart.X + radius * UnitDir.X;
            ptInter1.Y = ptStart.Y + radius * UnitDir.Y;
        }

        public static bool CircleIntersectCircle(PointF ptCenter1, float radius1, PointF ptCenter2, float radius2)
        {
            float distance = PointF.Distance(ptCenter1, ptCenter2);
            // Touching and containment both count; centres 5 apart with radii 2 and 3 give 0,
            // below EPS.
            return distance - radius1 - radius2 < EPS;
        }

        public static bool LinesIntersection(PointF p1, PointF p2, PointF p3, PointF p4, ref PointF intersection)
        {
            float eps = EPS;

            // Each line is k*x + b*y = d with k = dy and b = -dx, solved by Cramer's rule.
            float line1_k = p2.Y - p1.Y;
            float line1_b = p1.X - p2.X;
            float line1_d = line1_k * p1.X + line1_b * p1.Y;

            float line2_k = p4.Y - p3.Y;
            float line2_b = p3.X - p4.X;
            float line2_d = line2_k * p3.X + line2_b * p3.Y;

            float det_1_2 = line1_k * line2_b - line2_k * line1_b;

            // Parallel or collinear lines; this check is exact, not EPS-based.
            if (det_1_2 == 0)
            {
                return false;
            }
            else
            {
                // (0,0)-(2,2) against (0,2)-(2,0) gives det -8 and point (1,1). intersection is
                // written even if the range test then fails.
                intersection.X = (line2_b * line1_d - line1_b * line2_d) / det_1_2;
                intersection.Y = (line1_k * line2_d - line2_k * line1_d) / det_1_2;

                // Each product is at most zero only when the coordinate lies between the two
                // endpoints, keeping the point inside both segments' boxes with EPS slack.
                if ((intersection.X - p1.X) * (intersection.X - p2.X) <= eps &&
                    (intersection.X - p3.X) * (intersection.X - p4.X) <= eps &&
                    ((intersection.Y - p1.Y) * (intersection.Y - p2.Y) <= eps) &&
                    ((intersection.Y - p3.Y) * (intersection.Y - p4.Y) <= eps))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// A segment through a corner hits two edges, so that corner can be added twice.
        /// </summary>
        public static bool LineIntersectRectangle(PointF p1, PointF p2, Rect rect, List<PointF> intersections)
        {
            PointF ptInter;
            ptInter = new PointF();

            if (LinesIntersection(p1, p2, rect.TopLeft, rect.TopRight, ref ptInter))
            {
                intersections.Add(ptInter);
            }

            if (LinesIntersection(p1, p2, rect.TopLeft, rect.BottomLeft, ref ptInter))
            {
                intersections.Add(ptInter);
            }

            if (LinesIntersection(p1, p2, rect.TopRight, rect.BottomRight, ref ptInter) )
            {
                intersections.Add(ptInter);
            }

            if (LinesIntersection(p1, p2, rect.BottomLeft, rect.BottomRight, ref ptInter))
            {
                intersections.Add(ptInter);
            }

            // Counts the whole list, so pass an empty list to test this segment alone.
            if (intersections.Count > 0)
            {
                return true;
            }

            return false;
        }
    }
}
