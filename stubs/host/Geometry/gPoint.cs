// Stand-in of the CAD host: the 3D point gPoint. Not the host itself; see README.
using System;

namespace VectorDraw.Geometry
{
    /// <summary>A 3D point, a reference type with public coordinates.</summary>
    public partial class gPoint : ICloneable
    {
        public double x;
        public double y;
        public double z;

        public gPoint()
        {
        }
        public gPoint(double x, double y) : this(x, y, 0.0)
        {
        }
        public gPoint(double x, double y, double z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }
        public gPoint(gPoint p) : this(p.x, p.y, p.z)
        {
        }

        public virtual object Clone()
        {
            return new gPoint(this);
        }
        public void CopyFrom(gPoint p)
        {
            x = p.x;
            y = p.y;
            z = p.z;
        }
        /// <summary>True when every coordinate differs by no more than Globals.DefaultPointEquality.</summary>
        public bool AreEqual(gPoint p)
        {
            return AreEqual(p, Globals.DefaultPointEquality);
        }
        public bool AreEqual(gPoint p, double equality)
        {
            return p != null && Math.Abs(x - p.x) <= equality && Math.Abs(y - p.y) <= equality && Math.Abs(z - p.z) <= equality;
        }
        public double Distance3D(gPoint p)
        {
            double dx = p.x - x, dy = p.y - y, dz = p.z - z;
            return Math.Sqrt(dx * dx + dy * dy + dz * dz);
        }
        public static double Distance3D(gPoint p1, gPoint p2)
        {
            return p1.Distance3D(p2);
        }
        public static gPoint MidPoint(gPoint p1, gPoint p2)
        {
            return new gPoint((p1.x + p2.x) * 0.5, (p1.y + p2.y) * 0.5, (p1.z + p2.z) * 0.5);
        }
        /// <summary>The point at distance dist from this one along the XY direction angle (radians); z is kept.</summary>
        public gPoint Polar(double angle, double dist)
        {
            return new gPoint(x + dist * Math.Cos(angle), y + dist * Math.Sin(angle), z);
        }
        /// <summary>The XY angle (0..2PI) of the direction from this point to p.</summary>
        public double GetAngle(gPoint p)
        {
            return Globals.getAngleDir(p.x - x, p.y - y);
        }

        public static gPoint operator +(gPoint a, gPoint b)
        {
            return new gPoint(a.x + b.x, a.y + b.y, a.z + b.z);
        }
        public static gPoint operator -(gPoint a, gPoint b)
        {
            return new gPoint(a.x - b.x, a.y - b.y, a.z - b.z);
        }
        public static gPoint operator +(gPoint p, Vector v)
        {
            return new gPoint(p.x + v.x, p.y + v.y, p.z + v.z);
        }
        public static gPoint operator *(gPoint p, double s)
        {
            return new gPoint(p.x * s, p.y * s, p.z * s);
        }
        public override string ToString()
        {
            return string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0},{1},{2}", x, y, z);
        }
    }
}
