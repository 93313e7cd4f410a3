// Stand-in of the CAD host: 2D curve tools Fillet (line-line fillet) and Offset (polyline offset). Not the host itself; see README.
using System;
using VectorDraw.Generics;

namespace VectorDraw.Geometry
{
    public static partial class Fillet
    {
        /// <summary>
        /// The XY fillet of the given radius between line l1a-l1b and line l2a-l2b, on the side of
        /// their intersection where pick1 (on line 1) and pick2 (on line 2) lie. Gives the arc's
        /// center, the distance from the intersection to each tangent point, and the angles from
        /// the center to the tangent point on line 1 and on line 2. The lines are not changed.
        /// False when the radius is not positive or the lines are parallel.
        /// </summary>
        public static bool FilletLineLine(double radius, ref gPoint l1a, ref gPoint l1b, ref gPoint l2a, ref gPoint l2b, gPoint pick1, gPoint pick2,
            out gPoint center, out double distancefromcorner, out double angle1, out double angle2)
        {
            center = null;
            distancefromcorner = angle1 = angle2 = 0.0;
            gPoint x = new gPoint();
            if (radius <= 0.0 || Globals.IntersectionLL2D(l1a, l1b, l2a, l2b, x) == 0)
                return false;
            Vector u1 = new Vector(pick1.x - x.x, pick1.y - x.y, 0.0), u2 = new Vector(pick2.x - x.x, pick2.y - x.y, 0.0);
            if (!u1.Normalize() || !u2.Normalize())
                return false;
            double half = Math.Acos(Math.Max(-1.0, Math.Min(1.0, u1.Dot(u2)))) * 0.5;
            Vector bis = u1 + u2;
            if (!bis.Normalize() || Math.Sin(half) <= 1e-12)
                return false;
            distancefromcorner = radius / Math.Tan(half);
            center = x + bis * (radius / Math.Sin(half));
            angle1 = center.GetAngle(x + u1 * distancefromcorner);
            angle2 = center.GetAngle(x + u2 * distancefromcorner);
            return true;
        }
    }

    public static partial class Offset
    {
        public static class OffsetStatic
        {
            /// <summary>
            /// The XY offset of the polyline by dist: positive to the left of its direction,
            /// negative to the right. Each vertex moves to the meeting point of its two offset
            /// segments (corners of a closed polyline included); bulges are kept, as an offset arc
            /// keeps its sweep. Self-intersections are not removed, so the result holds one
            /// polyline, or is null for fewer than two points.
            /// </summary>
            public static vdArray<Vertexes> Offset(Vertexes source, double dist)
            {
                Vertexes pts = new Vertexes(source);
                pts.RemoveEqualPoints();
                int n = pts.Count;
                if (n < 2)
                    return null;
                bool closed = pts.IsClosed();
                Vertexes ret = new Vertexes();
                for (int i = 0; i < n; i++)
                {
                    int prev = i > 0 ? i - 1 : (closed ? n - 2 : -1);
                    int next = i < n - 1 ? i + 1 : (closed ? 1 : -1);
                    gPoint p = pts[i];
                    gPoint a1 = null, a2 = null, b1 = null, b2 = null;
                    if (prev >= 0)
                        Shift(pts[prev], p, dist, out a1, out a2);
                    if (next >= 0)
                        Shift(p, pts[next], dist, out b1, out b2);
                    gPoint q = new gPoint();
                    if (a1 == null)
                        q = b1;
                    else if (b1 == null || Globals.IntersectionLL2D(a1, a2, b1, b2, q) == 0)
                        q = a2;
                    ret.Add(q.x, q.y, p.z, ((Vertex)p).Bulge);
                }
                vdArray<Vertexes> list = new vdArray<Vertexes>();
                list.AddItem(ret);
                return list;
            }
            static void Shift(gPoint p, gPoint q, double dist, out gPoint p1, out gPoint q1)
            {
                Vector left = new Vector(p.y - q.y, q.x - p.x, 0.0);
                left.Normalize();
                left = left * dist;
                p1 = p + left;
                q1 = q + left;
            }
        }
    }
}
