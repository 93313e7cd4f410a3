// Stand-in of the CAD host: point lists gPoints, Vertex/Vertexes (points with bulges), Int32Array, DoubleArray, ByteArray. Not the host itself; see README.
using System;
using System.Collections.Generic;
using VectorDraw.Generics;

namespace VectorDraw.Geometry
{
    /// <summary>An ordered list of points (a polyline's vertices).</summary>
    public partial class gPoints : vdArray<gPoint>
    {
        public gPoints()
        {
        }
        public gPoints(IEnumerable<gPoint> points) : base(points)
        {
        }
        /// <summary>A new point of this list's item type, a copy of p.</summary>
        protected virtual gPoint NewPoint(gPoint p)
        {
            return new gPoint(p);
        }
        protected virtual gPoints NewList()
        {
            return new gPoints();
        }
        public void Add(double x, double y, double z)
        {
            Add(NewPoint(new gPoint(x, y, z)));
        }
        /// <summary>A copy of the list holding copies of the points.</summary>
        public object Clone()
        {
            return Clone(false, false);
        }
        /// <summary>A copy of the list; with sharePoints it holds the same point objects, with reverse it runs the other way.</summary>
        public gPoints Clone(bool sharePoints, bool reverse)
        {
            gPoints ret = NewList();
            foreach (gPoint p in this)
                ret.Add(sharePoints ? p : (gPoint)p.Clone());
            if (reverse)
                ret.Reverse();
            return ret;
        }
        public gPoint Last()
        {
            return last();
        }
        public bool IsClosed()
        {
            return IsClosed(Globals.DefaultPointEquality);
        }
        /// <summary>True when there are at least two points and the last equals the first within equality.</summary>
        public bool IsClosed(double equality)
        {
            return Count > 1 && this[0].AreEqual(this[Count - 1], equality);
        }
        /// <summary>Adds a copy of the first point at the end unless the list is already closed.</summary>
        public void makeClosed()
        {
            if (Count > 0 && !IsClosed())
                Add(NewPoint(this[0]));
        }
        /// <summary>True when all points lie within equality of one plane with the given normal.</summary>
        public bool Is2D(double equality, Vector normal)
        {
            Vector n = (Vector)normal.Clone();
            n.Normalize();
            for (int i = 1; i < Count; i++)
                if (Math.Abs(n.Dot(new Vector(this[0], this[i]))) > equality)
                    return false;
            return true;
        }
        /// <summary>The signed XY area of the closed outline: positive when counter-clockwise.</summary>
        public double Area()
        {
            double a = 0.0;
            for (int i = 0; i < Count; i++)
            {
                gPoint p = this[i], q = this[(i + 1) % Count];
                a += p.x * q.y - q.x * p.y;
            }
            return a * 0.5;
        }
        /// <summary>The signed area of the closed outline seen along normal: positive when counter-clockwise about it.</summary>
        public double Area3D(Vector normal)
        {
            Vector s = new Vector();
            for (int i = 0; i < Count; i++)
                s = s + Vector.CrossProduct(new Vector(this[i]), new Vector(this[(i + 1) % Count]));
            Vector n = (Vector)normal.Clone();
            n.Normalize();
            return s.Dot(n) * 0.5;
        }
        /// <summary>The length of the path through the points.</summary>
        public double Length()
        {
            double len = 0.0;
            for (int i = 1; i < Count; i++)
                len += this[i - 1].Distance3D(this[i]);
            return len;
        }
        /// <summary>Removes each point equal (Globals.DefaultPointEquality) to the one before it.</summary>
        public void RemoveEqualPoints()
        {
            for (int i = Count - 1; i > 0; i--)
                if (this[i].AreEqual(this[i - 1]))
                    RemoveAt(i);
        }
        /// <summary>Removes each point that lies (Globals.DefaultLinearEquality) on the straight segment between its neighbours.</summary>
        public void RemoveInLinePoints()
        {
            for (int i = 1; i < Count - 1;)
            {
                Vector a = new Vector(this[i - 1], this[i]), b = new Vector(this[i], this[i + 1]);
                double lb = b.Length;
                if (a.Dot(b) > 0.0 && lb > 0.0 && Vector.CrossProduct(a, b).Length / lb <= Globals.DefaultLinearEquality)
                    RemoveAt(i);
                else
                    i++;
            }
        }
        /// <summary>
        /// Keeps the part of the path between the distances start and end measured along it from
        /// the first point. A negative or NaN start means the path start, a negative or NaN end the
        /// path end.
        /// </summary>
        public void Trim(double start, double end)
        {
            double total = Length();
            double s = (double.IsNaN(start) || start < 0.0) ? 0.0 : Math.Min(start, total);
            double e = (double.IsNaN(end) || end < 0.0) ? total : Math.Min(end, total);
            if (Count < 2 || (s <= 0.0 && e >= total) || e < s)
                return;
            gPoints kept = NewList();
            double at = 0.0;
            for (int i = 1; i < Count; i++)
            {
                gPoint p = this[i - 1], q = this[i];
                double len = p.Distance3D(q);
                if (kept.Count == 0 && at + len >= s)
                    kept.Add(Along(p, q, len, s - at));
                if (kept.Count > 0 && at + len >= e)
                {
                    kept.Add(Along(p, q, len, e - at));
                    break;
                }
                at += len;
                if (kept.Count > 0)
                    kept.Add(NewPoint(q));
            }
            Clear();
            AddRange(kept);
        }
        gPoint Along(gPoint p, gPoint q, double len, double dist)
        {
            double t = len > 0.0 ? dist / len : 0.0;
            return NewPoint(new gPoint(p.x + (q.x - p.x) * t, p.y + (q.y - p.y) * t, p.z + (q.z - p.z) * t));
        }
        /// <summary>The outline of a triangle strip: its even points forward, then its odd points backward.</summary>
        public static gPoints gPointsFromTriangleStrip(gPoints strip)
        {
            gPoints ret = new gPoints();
            for (int i = 0; i < strip.Count; i += 2)
                ret.Add(strip[i]);
            for (int i = strip.Count - 1 - (strip.Count % 2 == 0 ? 0 : 1); i > 0; i -= 2)
                ret.Add(strip[i]);
            return ret;
        }
    }

    /// <summary>A polyline vertex: a point with the bulge of the segment that starts at it.</summary>
    public partial class Vertex : gPoint
    {
        /// <summary>tan(sweep / 4) of the arc to the next vertex; positive is counter-clockwise, 0 a straight segment.</summary>
        public double Bulge;

        public Vertex(gPoint p) : base(p)
        {
            Vertex v = p as Vertex;
            if (v != null)
                Bulge = v.Bulge;
        }
        public Vertex(double x, double y, double z, double bulge) : base(x, y, z)
        {
            Bulge = bulge;
        }
        public gPoint VertexPoint
        {
            get { return this; }
        }
        public override object Clone()
        {
            return new Vertex(this);
        }
    }

    /// <summary>The vertices of a polyline: a gPoints whose items are Vertex objects.</summary>
    public partial class Vertexes : gPoints
    {
        public Vertexes()
        {
        }
        /// <summary>A list of Vertex copies of the points.</summary>
        public Vertexes(IEnumerable<gPoint> points)
        {
            foreach (gPoint p in points)
                Add(p);
        }
        protected override gPoint NewPoint(gPoint p)
        {
            return new Vertex(p);
        }
        protected override gPoints NewList()
        {
            return new Vertexes();
        }
        /// <summary>Adds p, wrapped in a new Vertex when it is not one.</summary>
        public new void Add(gPoint p)
        {
            base.Add(p as Vertex ?? new Vertex(p));
        }
        public void Add(double x, double y, double z, double bulge)
        {
            base.Add(new Vertex(x, y, z, bulge));
        }
        public new gPoint this[int index]
        {
            get { return base[index]; }
            set { base[index] = value as Vertex ?? new Vertex(value); }
        }
        /// <summary>Reverses the order; bulges move to the other end of their segment and change sign.</summary>
        public new void Reverse()
        {
            base.Reverse();
            for (int i = 0; i < Count; i++)
            {
                Vertex v = base[i] as Vertex, n = i + 1 < Count ? base[i + 1] as Vertex : null;
                if (v != null)
                    v.Bulge = n != null ? -n.Bulge : 0.0;
            }
        }
    }

    public partial class Int32Array : vdArray<int>
    {
        public Int32Array()
        {
        }
        public Int32Array(IEnumerable<int> items) : base(items)
        {
        }
    }

    public partial class DoubleArray : vdArray<double>
    {
        public DoubleArray()
        {
        }
        public DoubleArray(IEnumerable<double> items) : base(items)
        {
        }
    }

    public partial class ByteArray : vdArray<byte>
    {
        /// <summary>No bytes (a blob texture written without its raster) give an empty array.</summary>
        public ByteArray(IEnumerable<byte> items) : base(items ?? new byte[0])
        {
        }
    }
}
