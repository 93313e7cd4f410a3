// Stand-in of the CAD host: the 3D direction Vector. Not the host itself; see README.
using System;

namespace VectorDraw.Geometry
{
    /// <summary>A 3D direction: a gPoint read as the vector from the origin.</summary>
    public partial class Vector : gPoint
    {
        public Vector()
        {
        }
        public Vector(double x, double y, double z) : base(x, y, z)
        {
        }
        /// <summary>The vector from p1 to p2.</summary>
        public Vector(gPoint p1, gPoint p2) : base(p2.x - p1.x, p2.y - p1.y, p2.z - p1.z)
        {
        }
        /// <summary>The vector from the origin to p.</summary>
        public Vector(gPoint p) : base(p)
        {
        }

        public override object Clone()
        {
            return new Vector(x, y, z);
        }
        public double Length
        {
            get { return Math.Sqrt(x * x + y * y + z * z); }
        }
        /// <summary>Makes the vector unit length; false (and unchanged) when its length is within Globals.DefaultVectorEquality of zero.</summary>
        public bool Normalize()
        {
            double len = Length;
            if (len <= Globals.DefaultVectorEquality)
                return false;
            x /= len;
            y /= len;
            z /= len;
            return true;
        }
        public double Dot(Vector v)
        {
            return x * v.x + y * v.y + z * v.z;
        }
        /// <summary>The XY angle (0..2PI) of the vector.</summary>
        public double Angle2DDirection()
        {
            return Globals.getAngleDir(x, y);
        }
        public static Vector CrossProduct(Vector a, Vector b)
        {
            return new Vector(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);
        }
        /// <summary>
        /// The unit normal of the plane p1,p2,p3, along (p2-p1) x (p3-p1); false when two points
        /// coincide or the sine of the angle at p1 is within Globals.DefaultVectorEquality of 0.
        /// </summary>
        public static bool CalculateNormal3P(gPoint p1, gPoint p2, gPoint p3, out Vector normal)
        {
            Vector a = new Vector(p1, p2), b = new Vector(p1, p3);
            normal = CrossProduct(a, b);
            double la = a.Length, lb = b.Length;
            if (la == 0.0 || lb == 0.0)
                return false;
            normal = normal * (1.0 / (la * lb));
            return normal.Normalize();
        }
        /// <summary>As CalculateNormal3P; normal is set only on success.</summary>
        public static bool NormalVector(gPoint p1, gPoint p2, gPoint p3, ref Vector normal)
        {
            Vector n;
            if (!CalculateNormal3P(p1, p2, p3, out n))
                return false;
            normal = n;
            return true;
        }
        /// <summary>The unit normal of the plane p1,p2,p3, or the Z axis when the points are collinear.</summary>
        public static Vector NormalVector(gPoint p1, gPoint p2, gPoint p3)
        {
            Vector n = new Vector(0, 0, 1);
            NormalVector(p1, p2, p3, ref n);
            return n;
        }
        /// <summary>The unit direction from p1 to p2 (Z axis when they coincide).</summary>
        public static Vector CreateExtrusion(gPoint p1, gPoint p2)
        {
            Vector v = new Vector(p1, p2);
            return v.Normalize() ? v : new Vector(0, 0, 1);
        }
        /// <summary>The normal of the bisecting plane at the corner p2 of the path p1,p2,p3: the mean of the two unit segment directions.</summary>
        public static Vector CreateExtrusion(gPoint p1, gPoint p2, gPoint p3)
        {
            Vector v = CreateExtrusion(p1, p2) + CreateExtrusion(p2, p3);
            return v.Normalize() ? v : CreateExtrusion(p1, p2);
        }

        public static Vector operator +(Vector a, Vector b)
        {
            return new Vector(a.x + b.x, a.y + b.y, a.z + b.z);
        }
        public static Vector operator *(Vector v, double s)
        {
            return new Vector(v.x * s, v.y * s, v.z * s);
        }
    }
}
