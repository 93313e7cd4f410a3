// Stand-in of the CAD host: the 4x4 transformation Matrix. Not the host itself; see README.
using System;

namespace VectorDraw.Geometry
{
    /// <summary>
    /// A 4x4 affine transform. Convention: points are column vectors, p' = M * p, so Xdir, Ydir,
    /// Zdir and Offset are the first three columns and the last one. Every in-place operation
    /// (TranslateMatrix, ScaleMatrix, RotateZMatrix, ApplyECS2WCS, ApplyWCS2ECS, Multiply) applies
    /// its transform after the current one, and A * B is the transform that applies A first, then
    /// B (in column-vector algebra B·A).
    /// </summary>
    public partial class Matrix
    {
        /// <summary>Row-major: element (row r, column c) is m[4 * r + c].</summary>
        readonly double[] m = new double[16];

        public Matrix()
        {
            m[0] = m[5] = m[10] = m[15] = 1.0;
        }
        public Matrix(Matrix mat)
        {
            Array.Copy(mat.m, m, 16);
        }
        /// <summary>A new identity matrix on every call.</summary>
        public static Matrix Identity
        {
            get { return new Matrix(); }
        }
        public object Clone()
        {
            return new Matrix(this);
        }

        public Vector Xdir
        {
            get { return new Vector(m[0], m[4], m[8]); }
            set { SetColumn(0, value.x, value.y, value.z); }
        }
        public Vector Ydir
        {
            get { return new Vector(m[1], m[5], m[9]); }
            set { SetColumn(1, value.x, value.y, value.z); }
        }
        public Vector Zdir
        {
            get { return new Vector(m[2], m[6], m[10]); }
            set { SetColumn(2, value.x, value.y, value.z); }
        }
        public gPoint Offset
        {
            get { return new gPoint(m[3], m[7], m[11]); }
            set { SetColumn(3, value.x, value.y, value.z); }
        }
        /// <summary>Element (row 2, column 2): the Z scale of a plain scaling.</summary>
        public double A22
        {
            get { return m[10]; }
            set { m[10] = value; }
        }
        void SetColumn(int c, double x, double y, double z)
        {
            m[c] = x;
            m[4 + c] = y;
            m[8 + c] = z;
        }

        /// <summary>this = op · this: op is applied after the current transform.</summary>
        void Apply(double[] op)
        {
            double[] r = new double[16];
            for (int i = 0; i < 4; i++)
                for (int j = 0; j < 4; j++)
                    r[4 * i + j] = op[4 * i] * m[j] + op[4 * i + 1] * m[4 + j] + op[4 * i + 2] * m[8 + j] + op[4 * i + 3] * m[12 + j];
            Array.Copy(r, m, 16);
        }
        /// <summary>Applies mat after this transform.</summary>
        public void Multiply(Matrix mat)
        {
            Apply(mat.m);
        }
        /// <summary>The transform that applies a first, then b.</summary>
        public static Matrix operator *(Matrix a, Matrix b)
        {
            Matrix r = new Matrix(a);
            r.Multiply(b);
            return r;
        }
        static double[] Frame(Vector x, Vector y, Vector z, bool transpose)
        {
            return transpose
                ? new double[] { x.x, x.y, x.z, 0, y.x, y.y, y.z, 0, z.x, z.y, z.z, 0, 0, 0, 0, 1 }
                : new double[] { x.x, y.x, z.x, 0, x.y, y.y, z.y, 0, x.z, y.z, z.z, 0, 0, 0, 0, 1 };
        }
        public void TranslateMatrix(gPoint p)
        {
            Apply(new double[] { 1, 0, 0, p.x, 0, 1, 0, p.y, 0, 0, 1, p.z, 0, 0, 0, 1 });
        }
        public void ScaleMatrix(double sx, double sy, double sz)
        {
            Apply(new double[] { sx, 0, 0, 0, 0, sy, 0, 0, 0, 0, sz, 0, 0, 0, 0, 1 });
        }
        /// <summary>Rotation about the Z axis by angle radians, counter-clockwise seen from +Z.</summary>
        public void RotateZMatrix(double angle)
        {
            double c = Math.Cos(angle), s = Math.Sin(angle);
            Apply(new double[] { c, -s, 0, 0, s, c, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1 });
        }

        /// <summary>
        /// The axes of the coordinate system whose Z is zdir. X is xdir made perpendicular to Z;
        /// without a usable xdir it comes from the arbitrary-axis rule: Y x Z when Z lies within
        /// 1/64 of the world Z axis in X and Y, otherwise world Z x Z. Y = Z x X. False when zdir
        /// has no length.
        /// </summary>
        static bool GetAxes(Vector zdir, Vector xdir, out Vector x, out Vector y, out Vector z)
        {
            x = y = null;
            z = new Vector(zdir.x, zdir.y, zdir.z);
            if (!z.Normalize())
                return false;
            if (xdir != null)
            {
                x = xdir + z * -xdir.Dot(z);
                if (!x.Normalize())
                    x = null;
            }
            if (x == null)
            {
                const double limit = 1.0 / 64.0;
                x = (Math.Abs(z.x) < limit && Math.Abs(z.y) < limit) ? Vector.CrossProduct(new Vector(0, 1, 0), z) : Vector.CrossProduct(new Vector(0, 0, 1), z);
                x.Normalize();
            }
            y = Vector.CrossProduct(z, x);
            return true;
        }
        /// <summary>Applies the rotation from the coordinate system of the extrusion zdir to world.</summary>
        public void ApplyECS2WCS(Vector zdir)
        {
            ApplyECS2WCS(zdir, null);
        }
        /// <summary>As ApplyECS2WCS(zdir), with the ECS X axis taken from xdir.</summary>
        public void ApplyECS2WCS(Vector zdir, Vector xdir)
        {
            Vector x, y, z;
            if (GetAxes(zdir, xdir, out x, out y, out z))
                Apply(Frame(x, y, z, false));
        }
        /// <summary>Applies the rotation from world to the coordinate system of the extrusion zdir (the inverse of ApplyECS2WCS).</summary>
        public void ApplyWCS2ECS(Vector zdir)
        {
            Vector x, y, z;
            if (GetAxes(zdir, null, out x, out y, out z))
                Apply(Frame(x, y, z, true));
        }
        /// <summary>Sets this to the frame at origin with X along xdir and Y in the plane of xdir and ydir; Z = X x Y.</summary>
        public void SetFrom(gPoint origin, Vector xdir, Vector ydir)
        {
            Vector x, y, z;
            if (!GetAxes(Vector.CrossProduct(xdir, ydir), xdir, out x, out y, out z))
            {
                x = new Vector(1, 0, 0);
                y = new Vector(0, 1, 0);
                z = new Vector(0, 0, 1);
            }
            Array.Copy(Frame(x, y, z, false), m, 16);
            Offset = origin;
        }

        /// <summary>The inverse transform; identity when the matrix is singular.</summary>
        public Matrix GetInvertion()
        {
            double[] a = (double[])m.Clone();
            Matrix inv = new Matrix();
            double[] b = inv.m;
            for (int c = 0; c < 4; c++)
            {
                int p = c;
                for (int r = c + 1; r < 4; r++)
                    if (Math.Abs(a[4 * r + c]) > Math.Abs(a[4 * p + c]))
                        p = r;
                if (Math.Abs(a[4 * p + c]) < 1e-300)
                    return new Matrix();
                for (int k = 0; k < 4; k++)
                {
                    double t = a[4 * c + k]; a[4 * c + k] = a[4 * p + k]; a[4 * p + k] = t;
                    t = b[4 * c + k]; b[4 * c + k] = b[4 * p + k]; b[4 * p + k] = t;
                }
                double d = a[4 * c + c];
                for (int k = 0; k < 4; k++)
                {
                    a[4 * c + k] /= d;
                    b[4 * c + k] /= d;
                }
                for (int r = 0; r < 4; r++)
                {
                    double f = a[4 * r + c];
                    if (r == c || f == 0.0)
                        continue;
                    for (int k = 0; k < 4; k++)
                    {
                        a[4 * r + k] -= f * a[4 * c + k];
                        b[4 * r + k] -= f * b[4 * c + k];
                    }
                }
            }
            return inv;
        }
        /// <summary>Replaces this matrix by its inverse (identity when singular).</summary>
        public void Invert()
        {
            Array.Copy(GetInvertion().m, m, 16);
        }
        /// <summary>True when the matrix is the identity within 1e-12.</summary>
        public bool IsUnitMatrix()
        {
            for (int i = 0; i < 16; i++)
                if (Math.Abs(m[i] - (i % 5 == 0 ? 1.0 : 0.0)) > 1e-12)
                    return false;
            return true;
        }

        /// <summary>A new point: this transform applied to p.</summary>
        public gPoint Transform(gPoint p)
        {
            double w = m[12] * p.x + m[13] * p.y + m[14] * p.z + m[15];
            if (w == 0.0)
                w = 1.0;
            return new gPoint((m[0] * p.x + m[1] * p.y + m[2] * p.z + m[3]) / w,
                (m[4] * p.x + m[5] * p.y + m[6] * p.z + m[7]) / w,
                (m[8] * p.x + m[9] * p.y + m[10] * p.z + m[11]) / w);
        }
        /// <summary>Transforms every point of pts in place (the point objects are kept).</summary>
        public void Transform(gPoints pts)
        {
            foreach (gPoint p in pts)
                p.CopyFrom(Transform(p));
        }
    }
}
