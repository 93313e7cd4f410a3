// Stand-in of the CAD host: Globals (tolerances, angles, areas, triangles, arcs, line intersection). Not the host itself; see README.
using System;

namespace VectorDraw.Geometry
{
    /// <summary>Static geometry helpers. Angles are radians; 2D helpers work in XY.</summary>
    public static partial class Globals
    {
        public const double HalfPI = Math.PI / 2.0;
        public const double TwoPI = Math.PI * 2.0;

        /// <summary>Tolerances; callers may change them for a while and restore them.</summary>
        public static double DefaultLinearEquality = 1e-6;
        public static double DefaultPointEquality = 1e-6;
        public static double DefaultVectorEquality = 1e-6;
        public static double DefaultAngularEquality = 1e-6;
        public static double DefaultPointOnPlaneEquality = 1e-6;

        public static bool AreEqual(double a, double b, double equality)
        {
            return Math.Abs(a - b) <= equality;
        }
        /// <summary>True when the two angles name the same direction within Globals.DefaultAngularEquality.</summary>
        public static bool AreEqualAngle(double a, double b)
        {
            double d = FixAngle(a - b);
            return d <= DefaultAngularEquality || TwoPI - d <= DefaultAngularEquality;
        }
        public static double DegreesToRadians(double degrees)
        {
            return degrees * Math.PI / 180.0;
        }
        /// <summary>The angle brought into 0..2PI (a full turn becomes 0).</summary>
        public static double FixAngle(double angle)
        {
            angle %= TwoPI;
            if (angle < 0.0)
                angle += TwoPI;
            return angle >= TwoPI ? 0.0 : angle;
        }
        /// <summary>The angle (0..2PI) of the direction (dx, dy).</summary>
        public static double getAngleDir(double dx, double dy)
        {
            return FixAngle(Math.Atan2(dy, dx));
        }
        /// <summary>The signed XY area of the triangle: positive when p1, p2, p3 run counter-clockwise.</summary>
        public static double GetAreaFrom3Pts(gPoint p1, gPoint p2, gPoint p3)
        {
            return ((p2.x - p1.x) * (p3.y - p1.y) - (p3.x - p1.x) * (p2.y - p1.y)) * 0.5;
        }
        /// <summary>True when p lies inside the XY triangle a, b, c or on its sides.</summary>
        public static bool PointInTriangle(gPoint p, gPoint a, gPoint b, gPoint c)
        {
            double d1 = GetAreaFrom3Pts(a, b, p), d2 = GetAreaFrom3Pts(b, c, p), d3 = GetAreaFrom3Pts(c, a, p);
            bool neg = d1 < 0 || d2 < 0 || d3 < 0, pos = d1 > 0 || d2 > 0 || d3 > 0;
            return !(neg && pos);
        }
        /// <summary>Sets z to the height at p's XY on the plane of the triangle a, b, c; false when the triangle has no XY area.</summary>
        public static bool InterpolatePointInTriangle(gPoint p, gPoint a, gPoint b, gPoint c, ref double z)
        {
            double area = GetAreaFrom3Pts(a, b, c);
            if (area == 0.0)
                return false;
            double wa = GetAreaFrom3Pts(b, c, p) / area, wb = GetAreaFrom3Pts(c, a, p) / area;
            z = wa * a.z + wb * b.z + (1.0 - wa - wb) * c.z;
            return true;
        }
        /// <summary>
        /// The XY intersection of the infinite lines p1-p2 and p3-p4, written into result (z from
        /// p1). Returns 0 when the lines are parallel or degenerate, 1 otherwise.
        /// </summary>
        public static int IntersectionLL2D(gPoint p1, gPoint p2, gPoint p3, gPoint p4, gPoint result)
        {
            double ax = p2.x - p1.x, ay = p2.y - p1.y, bx = p4.x - p3.x, by = p4.y - p3.y;
            double den = ax * by - ay * bx;
            if (Math.Abs(den) <= 1e-12 * Math.Sqrt((ax * ax + ay * ay) * (bx * bx + by * by)) || den == 0.0)
                return 0;
            double t = ((p3.x - p1.x) * by - (p3.y - p1.y) * bx) / den;
            result.x = p1.x + ax * t;
            result.y = p1.y + ay * t;
            result.z = p1.z;
            return 1;
        }
        /// <summary>
        /// The XY circle through start, mid and end. The angles give the counter-clockwise arc that
        /// runs from start through mid to end (from end to start when that way is clockwise). False
        /// when the points are collinear.
        /// </summary>
        public static bool ArcFrom3Points(gPoint start, gPoint end, gPoint mid, out gPoint center, out double radius, out double startangle, out double endangle)
        {
            center = null;
            radius = startangle = endangle = 0.0;
            double ax = mid.x - start.x, ay = mid.y - start.y, bx = end.x - start.x, by = end.y - start.y;
            double d = 2.0 * (ax * by - ay * bx);
            if (Math.Abs(d) <= 1e-12 * (ax * ax + ay * ay + bx * bx + by * by))
                return false;
            double a2 = ax * ax + ay * ay, b2 = bx * bx + by * by;
            center = new gPoint(start.x + (by * a2 - ay * b2) / d, start.y + (ax * b2 - bx * a2) / d, start.z);
            radius = center.Distance3D(new gPoint(start.x, start.y, start.z));
            startangle = center.GetAngle(start);
            endangle = center.GetAngle(end);
            if (GetAreaFrom3Pts(start, mid, end) < 0.0)
            {
                double t = startangle;
                startangle = endangle;
                endangle = t;
            }
            return true;
        }
        /// <summary>The bulge of the shorter arc from angle sa to angle ea: tan(sweep / 4), negative when clockwise.</summary>
        public static double Arc2Bulge(gPoint center, double radius, double sa, double ea)
        {
            double sweep = FixAngle(ea - sa);
            if (sweep > Math.PI)
                sweep -= TwoPI;
            return Math.Tan(sweep / 4.0);
        }
    }
}
