// Stand-in of the CAD host: the polygon clipper of VectorDraw.Geometry.GpcWrapper. Plain: it triangulates each region (outer loop with its voids) by ear clipping and does no boolean between regions. Not the host itself; see README.
using System;
using System.Collections.Generic;
using VectorDraw.Generics;

namespace VectorDraw.Geometry.GpcWrapper
{
    /// <summary>How a contour combines with the ones before it.</summary>
    public enum ClippingOperation
    {
        VdOpNEW,
        VdOpADD,
        VdOpADDToVoid,
    }

    /// <summary>
    /// Faces over a vertex list: facelist holds groups of five, four 1-based vertex indices (a
    /// triangle repeats its third) and -1, read by position. A negative index marks an edge that is
    /// not on a contour.
    /// </summary>
    public partial class ClippingPolyFace
    {
        public Vertexes vertices = new Vertexes();
        public Int32Array facelist = new Int32Array();

        /// <summary>Appends the faces and vertices of other, with its indices shifted past this one's vertices; copyVertices appends copies of its vertices.</summary>
        public void Merge(ClippingPolyFace other, bool copyVertices)
        {
            int shift = vertices.Count;
            foreach (gPoint p in other.vertices)
                vertices.Add(copyVertices ? (gPoint)p.Clone() : p);
            for (int k = 0; k < other.facelist.Count; k++)
            {
                int i = other.facelist[k];
                facelist.Add(k % 5 == 4 ? -1 : (Math.Abs(i) + shift) * Math.Sign(i));
            }
        }
    }

    public static partial class PolygonClipper
    {
        /// <summary>
        /// Triangulates the contours in their XY plane. A VdOpNEW or VdOpADD contour starts a
        /// region; each VdOpADDToVoid contour is a hole of the region before it (a hole with no
        /// region is skipped). Regions are not combined with each other. Returns null when no
        /// face results.
        /// </summary>
        public static ClippingPolyFace getCountoursPolyface(vdArray<gPoints> contours, vdArray<ClippingOperation> operations)
        {
            ClippingPolyFace ret = new ClippingPolyFace();
            List<gPoint> outer = null;
            List<List<gPoint>> holes = new List<List<gPoint>>();
            for (int i = 0; i <= contours.Count; i++)
            {
                bool isVoid = i < contours.Count && i < operations.Count && operations[i] == ClippingOperation.VdOpADDToVoid;
                List<gPoint> loop = i < contours.Count ? Clean(contours[i]) : null;
                if (isVoid)
                {
                    if (loop != null)
                        holes.Add(loop);
                    continue;
                }
                if (outer != null)
                    Triangulate(outer, holes, ret);
                outer = loop;
                holes = new List<List<gPoint>>();
            }
            return ret.facelist.Count > 0 ? ret : null;
        }

        /// <summary>The contour without repeated or closing points; null with fewer than three points or no area.</summary>
        static List<gPoint> Clean(gPoints contour)
        {
            List<gPoint> l = new List<gPoint>();
            foreach (gPoint p in contour)
                if (l.Count == 0 || !p.AreEqual(l[l.Count - 1]))
                    l.Add(p);
            while (l.Count > 1 && l[0].AreEqual(l[l.Count - 1]))
                l.RemoveAt(l.Count - 1);
            return l.Count < 3 || new gPoints(l).Area() == 0.0 ? null : l;
        }

        static double Cross(gPoint a, gPoint b, gPoint c)
        {
            return (b.x - a.x) * (c.y - a.y) - (b.y - a.y) * (c.x - a.x);
        }

        /// <summary>True when segments a-b and c-d cross at a point that is not an end of either.</summary>
        static bool Crosses(gPoint a, gPoint b, gPoint c, gPoint d)
        {
            if (a.AreEqual(c) || a.AreEqual(d) || b.AreEqual(c) || b.AreEqual(d))
                return false;
            double d1 = Cross(a, b, c), d2 = Cross(a, b, d), d3 = Cross(c, d, a), d4 = Cross(c, d, b);
            return ((d1 > 0 && d2 < 0) || (d1 < 0 && d2 > 0)) && ((d3 > 0 && d4 < 0) || (d3 < 0 && d4 > 0));
        }

        /// <summary>Adds the triangles of the outer loop minus its holes: holes are joined to the outline by bridges, then ears are clipped.</summary>
        static void Triangulate(List<gPoint> outer, List<List<gPoint>> holes, ClippingPolyFace ret)
        {
            int baseIndex = ret.vertices.Count;
            List<gPoint> pts = new List<gPoint>();
            // poly: indices into pts along the merged outline; real[k]: the edge poly[k] -> poly[k+1] is a contour edge, not a bridge.
            List<int> poly = new List<int>();
            List<bool> real = new List<bool>();
            AddLoop(outer, true, pts, poly, real);
            holes.Sort((a, b) => MaxX(b).CompareTo(MaxX(a)));
            foreach (List<gPoint> hole in holes)
            {
                List<int> hpoly = new List<int>();
                List<bool> hreal = new List<bool>();
                int first = pts.Count;
                AddLoop(hole, false, pts, hpoly, hreal);
                int m = 0;
                for (int k = 1; k < hpoly.Count; k++)
                    if (pts[hpoly[k]].x > pts[hpoly[m]].x)
                        m = k;
                gPoint hm = pts[hpoly[m]];
                int best = -1;
                double bestDist = double.MaxValue;
                for (int k = 0; k < poly.Count; k++)
                {
                    gPoint v = pts[poly[k]];
                    double d = v.Distance3D(hm);
                    if (d >= bestDist || !Visible(hm, v, pts, poly, holes, first))
                        continue;
                    best = k;
                    bestDist = d;
                }
                if (best < 0)
                    continue;
                // outline ... V, M, hole ..., M, V, outline ...
                List<int> ins = new List<int>();
                List<bool> insReal = new List<bool>();
                for (int k = 0; k <= hpoly.Count; k++)
                {
                    ins.Add(hpoly[(m + k) % hpoly.Count]);
                    insReal.Add(k < hpoly.Count);
                }
                ins.Add(poly[best]);
                insReal.Add(real[best]);
                real[best] = false;
                poly.InsertRange(best + 1, ins);
                real.InsertRange(best + 1, insReal);
            }
            foreach (gPoint p in pts)
                ret.vertices.Add(new gPoint(p));
            ClipEars(pts, poly, real, baseIndex, ret.facelist);
        }

        static double MaxX(List<gPoint> loop)
        {
            double x = double.MinValue;
            foreach (gPoint p in loop)
                x = Math.Max(x, p.x);
            return x;
        }

        /// <summary>Appends the loop counter-clockwise (ccw) or clockwise.</summary>
        static void AddLoop(List<gPoint> loop, bool ccw, List<gPoint> pts, List<int> poly, List<bool> real)
        {
            bool reverse = (new gPoints(loop).Area() > 0.0) != ccw;
            for (int k = 0; k < loop.Count; k++)
            {
                poly.Add(pts.Count);
                real.Add(true);
                pts.Add(loop[reverse ? loop.Count - 1 - k : k]);
            }
        }

        /// <summary>True when the bridge a-b crosses no edge of the outline or of any hole.</summary>
        static bool Visible(gPoint a, gPoint b, List<gPoint> pts, List<int> poly, List<List<gPoint>> holes, int holeStart)
        {
            for (int k = 0; k < poly.Count; k++)
                if (Crosses(a, b, pts[poly[k]], pts[poly[(k + 1) % poly.Count]]))
                    return false;
            foreach (List<gPoint> hole in holes)
                for (int k = 0; k < hole.Count; k++)
                    if (Crosses(a, b, hole[k], hole[(k + 1) % hole.Count]))
                        return false;
            return true;
        }

        static void ClipEars(List<gPoint> pts, List<int> poly, List<bool> real, int baseIndex, Int32Array faces)
        {
            List<int> rem = new List<int>();
            for (int k = 0; k < poly.Count; k++)
                rem.Add(k);
            while (rem.Count >= 3)
            {
                int n = rem.Count, ear = -1, convex = -1;
                for (int i = 0; i < n && ear < 0; i++)
                {
                    gPoint a = pts[poly[rem[(i + n - 1) % n]]], b = pts[poly[rem[i]]], c = pts[poly[rem[(i + 1) % n]]];
                    if (Cross(a, b, c) <= 0.0)
                        continue;
                    if (convex < 0)
                        convex = i;
                    bool empty = true;
                    for (int k = 0; k < n && empty; k++)
                    {
                        gPoint q = pts[poly[rem[k]]];
                        if (!q.AreEqual(a) && !q.AreEqual(b) && !q.AreEqual(c) && Globals.PointInTriangle(q, a, b, c))
                            empty = false;
                    }
                    if (empty)
                        ear = i;
                }
                if (ear < 0)
                    ear = convex;
                if (ear < 0)
                {
                    // Nothing convex is left: the rest has no area.
                    break;
                }
                int pa = rem[(ear + n - 1) % n], pb = rem[ear], pc = rem[(ear + 1) % n];
                int sa = Edge(pa, pb, real) ? 1 : -1, sb = Edge(pb, pc, real) ? 1 : -1, sc = Edge(pc, pa, real) ? 1 : -1;
                faces.Add(sa * (poly[pa] + baseIndex + 1));
                faces.Add(sb * (poly[pb] + baseIndex + 1));
                faces.Add(sc * (poly[pc] + baseIndex + 1));
                faces.Add(sc * (poly[pc] + baseIndex + 1));
                faces.Add(-1);
                rem.RemoveAt(ear);
            }
        }

        /// <summary>True when u -> v is a contour edge of the merged outline.</summary>
        static bool Edge(int u, int v, List<bool> real)
        {
            return v == (u + 1) % real.Count && real[u];
        }
    }
}
