// Stand-in of the CAD host: the figures (curves, polyface, insert, text, polyhatch) and curve lists. vdText.Explode is plain: one vdPolyhatch over the text's box. Not the host itself; see README.
using System;
using System.Collections.Generic;
using VectorDraw.Generics;
using VectorDraw.Geometry;
using VectorDraw.Geometry.GpcWrapper;
using VectorDraw.Professional.Constants;
using VectorDraw.Professional.vdCollections;
using VectorDraw.Professional.vdObjects;
using VectorDraw.Professional.vdPrimaries;
using VectorDraw.Render;
using VectorDraw.Serialize;

namespace VectorDraw.Professional.vdFigures
{
    public enum BooleanOperation
    {
        VdOpBUNION = 0,
        VdOpBINTERSECT = 1,
        VdOpBCUT = 2,
        OP_SUBSTRACT = VdOpBCUT,
        VdOpBINTERSECTOpen = 3,
    }

    /// <summary>
    /// A curve. Its data is in its own coordinate system (ECSMatrix, identity for a line);
    /// GetSamplePoints gives points in that system, and Transformby moves the system.
    /// </summary>
    public abstract partial class vdCurve : vdFigure
    {
        /// <summary>Segments of an arc or a circle when no count is given.</summary>
        internal const int DefaultSamples = 32;
        protected Matrix mEcs = new Matrix();

        protected vdCurve()
        {
        }
        protected vdCurve(vdDocument document)
        {
            if (document != null)
            {
                SetUnRegisterDocument(document);
                setDocumentDefaults();
            }
        }
        public override Matrix ECSMatrix
        {
            get { return new Matrix(mEcs); }
        }
        /// <summary>Points along the curve in its coordinate system; arcsamples segments per arc (a default when not positive).</summary>
        public abstract gPoints GetSamplePoints(int arcsamples, int segments);
        public virtual double getStartParam()
        {
            return 0.0;
        }
        public virtual double getEndParam()
        {
            return 1.0;
        }
        public gPoint getStartPoint()
        {
            gPoints p = GetSamplePoints(0, 0);
            return p.Count > 0 ? new gPoint(p[0]) : new gPoint();
        }
        public gPoint getEndPoint()
        {
            gPoints p = GetSamplePoints(0, 0);
            return p.Count > 0 ? new gPoint(p.Last()) : new gPoint();
        }
        /// <summary>The length in world units.</summary>
        public virtual double Length()
        {
            // Arcs and circles come out here as the length of their sample chords, a little under
            // the true length: a unit circle with 32 segments gives 64 × sin(PI/32) ≈ 6.2731, not
            // 2PI ≈ 6.2832. VectorDraw gives the length of the curve itself.
            gPoints p = GetSamplePoints(0, 0);
            mEcs.Transform(p);
            return p.Length();
        }
        public override void Transformby(Matrix mat)
        {
            mEcs.Multiply(mat);
            base.Transformby(mat);
        }
        public override vdRender.DrawStatus Draw(vdRender render)
        {
            if (base.Draw(render) == vdRender.DrawStatus.Successed)
                DrawCurve(render);
            AfterDraw(render);
            return render.StatusDraw;
        }
        protected virtual void DrawCurve(vdRender render)
        {
            render.PushMatrix(mEcs);
            render.DrawPLine(this, GetSamplePoints(render.GlobalProperties.CurveResolution, 0));
            render.PopMatrix();
        }
        public override void MatchProperties(vdPrimary _from, vdDocument thisdocument)
        {
            base.MatchProperties(_from, thisdocument);
            vdCurve c = _from as vdCurve;
            if (c != null && c != this)
                mEcs = new Matrix(c.mEcs);
        }
        public override void Serialize(Serializer serializer)
        {
            base.Serialize(serializer);
            if (!mEcs.IsUnitMatrix())
                serializer.Serialize(mEcs, "ECS");
        }
        public override bool DeSerialize(DeSerializer deserializer, string fieldname, object value)
        {
            if (base.DeSerialize(deserializer, fieldname, value))
                return true;
            if (fieldname != "ECS")
                return false;
            mEcs = (Matrix)value;
            return true;
        }

        /// <summary>Adds the points of the circular arc around center from angle sa through sweep (n segments, the first point left out unless withStart).</summary>
        internal static void AddArc(gPoints pts, gPoint center, double radius, double sa, double sweep, int n, bool withStart, double z0, double z1)
        {
            for (int i = withStart ? 0 : 1; i <= n; i++)
            {
                double a = sa + sweep * i / n;
                pts.Add(center.x + radius * Math.Cos(a), center.y + radius * Math.Sin(a), z0 + (z1 - z0) * i / n);
            }
        }
        internal static int Samples(int arcsamples)
        {
            return arcsamples > 0 ? arcsamples : DefaultSamples;
        }
        /// <summary>The sweep from sa to ea counter-clockwise, in (0, 2PI].</summary>
        internal static double Sweep(double sa, double ea)
        {
            double s = Globals.FixAngle(ea - sa);
            return s <= Globals.DefaultAngularEquality ? Globals.TwoPI : s;
        }
    }

    public partial class vdLine : vdCurve
    {
        public vdLine()
        {
        }
        public vdLine(gPoint start, gPoint end)
        {
            StartPoint = start;
            EndPoint = end;
        }
        public gPoint StartPoint { get; set; } = new gPoint();
        public gPoint EndPoint { get; set; } = new gPoint();

        public override gPoints GetSamplePoints(int arcsamples, int segments)
        {
            return new gPoints(new gPoint[] { new gPoint(StartPoint), new gPoint(EndPoint) });
        }
        public override double getEndParam()
        {
            return StartPoint.Distance3D(EndPoint);
        }
        public override void Transformby(Matrix mat)
        {
            StartPoint = mat.Transform(StartPoint);
            EndPoint = mat.Transform(EndPoint);
            Update();
        }
        protected override void DrawCurve(vdRender render)
        {
            render.DrawLine(this, StartPoint, EndPoint);
        }
        public override void MatchProperties(vdPrimary _from, vdDocument thisdocument)
        {
            base.MatchProperties(_from, thisdocument);
            vdLine l = _from as vdLine;
            if (l == null || l == this)
                return;
            StartPoint = new gPoint(l.StartPoint);
            EndPoint = new gPoint(l.EndPoint);
        }
        public override void Serialize(Serializer serializer)
        {
            base.Serialize(serializer);
            serializer.Serialize(StartPoint, "StartPoint");
            serializer.Serialize(EndPoint, "EndPoint");
        }
        public override bool DeSerialize(DeSerializer deserializer, string fieldname, object value)
        {
            if (base.DeSerialize(deserializer, fieldname, value))
                return true;
            if (fieldname == "StartPoint")
                StartPoint = (gPoint)value;
            else if (fieldname == "EndPoint")
                EndPoint = (gPoint)value;
            else
                return false;
            return true;
        }
    }

    /// <summary>A circle of Radius around Center, in the XY plane of its coordinate system.</summary>
    public partial class vdCircle : vdCurve
    {
        public vdCircle()
        {
        }
        public vdCircle(vdDocument document) : base(document)
        {
        }
        public gPoint Center { get; set; } = new gPoint();
        public double Radius { get; set; } = 1.0;

        public override double getEndParam()
        {
            return Globals.TwoPI;
        }
        public override gPoints GetSamplePoints(int arcsamples, int segments)
        {
            gPoints p = new gPoints();
            AddArc(p, Center, Radius, 0.0, Globals.TwoPI, Samples(arcsamples), true, Center.z, Center.z);
            return p;
        }
        public override void MatchProperties(vdPrimary _from, vdDocument thisdocument)
        {
            base.MatchProperties(_from, thisdocument);
            vdCircle c = _from as vdCircle;
            if (c == null || c == this)
                return;
            Center = new gPoint(c.Center);
            Radius = c.Radius;
        }
        public override void Serialize(Serializer serializer)
        {
            base.Serialize(serializer);
            serializer.Serialize(Center, "Center");
            serializer.Serialize(Radius, "Radius");
        }
        public override bool DeSerialize(DeSerializer deserializer, string fieldname, object value)
        {
            if (base.DeSerialize(deserializer, fieldname, value))
                return true;
            if (fieldname == "Center")
                Center = (gPoint)value;
            else if (fieldname == "Radius")
                Radius = (double)value;
            else
                return false;
            return true;
        }
    }

    /// <summary>A circular arc counter-clockwise from StartAngle to EndAngle (radians).</summary>
    public partial class vdArc : vdCircle
    {
        public double StartAngle { get; set; }
        public double EndAngle { get; set; } = Math.PI;

        public override double getStartParam()
        {
            return StartAngle;
        }
        public override double getEndParam()
        {
            return EndAngle;
        }
        public override gPoints GetSamplePoints(int arcsamples, int segments)
        {
            gPoints p = new gPoints();
            AddArc(p, Center, Radius, StartAngle, Sweep(StartAngle, EndAngle), Samples(arcsamples), true, Center.z, Center.z);
            return p;
        }
        public override void MatchProperties(vdPrimary _from, vdDocument thisdocument)
        {
            base.MatchProperties(_from, thisdocument);
            vdArc a = _from as vdArc;
            if (a == null || a == this)
                return;
            StartAngle = a.StartAngle;
            EndAngle = a.EndAngle;
        }
        public override void Serialize(Serializer serializer)
        {
            base.Serialize(serializer);
            serializer.Serialize(StartAngle, "StartAngle");
            serializer.Serialize(EndAngle, "EndAngle");
        }
        public override bool DeSerialize(DeSerializer deserializer, string fieldname, object value)
        {
            if (base.DeSerialize(deserializer, fieldname, value))
                return true;
            if (fieldname == "StartAngle")
                StartAngle = (double)value;
            else if (fieldname == "EndAngle")
                EndAngle = (double)value;
            else
                return false;
            return true;
        }
    }

    /// <summary>
    /// An ellipse with semi-axes MajorLength (along MajorAngle) and MinorLength, from the parameter
    /// angle StartAngle to EndAngle counter-clockwise.
    /// </summary>
    public partial class vdEllipse : vdCurve
    {
        public vdEllipse()
        {
        }
        public vdEllipse(vdDocument document, gPoint center, double majorLength, double minorLength, double majorAngle, double startAngle, double endAngle) : base(document)
        {
            Center = new gPoint(center);
            MajorLength = majorLength;
            MinorLength = minorLength;
            MajorAngle = majorAngle;
            StartAngle = startAngle;
            EndAngle = endAngle;
        }
        public gPoint Center { get; set; } = new gPoint();
        public double MajorLength { get; set; } = 1.0;
        public double MinorLength { get; set; } = 1.0;
        public double MajorAngle { get; set; }
        public double StartAngle { get; set; }
        public double EndAngle { get; set; } = Globals.TwoPI;

        public override double getStartParam()
        {
            return StartAngle;
        }
        public override double getEndParam()
        {
            return EndAngle;
        }
        public override gPoints GetSamplePoints(int arcsamples, int segments)
        {
            gPoints p = new gPoints();
            int n = Samples(arcsamples);
            double sweep = Sweep(StartAngle, EndAngle), c = Math.Cos(MajorAngle), s = Math.Sin(MajorAngle);
            for (int i = 0; i <= n; i++)
            {
                double t = StartAngle + sweep * i / n, x = MajorLength * Math.Cos(t), y = MinorLength * Math.Sin(t);
                p.Add(Center.x + x * c - y * s, Center.y + x * s + y * c, Center.z);
            }
            return p;
        }
        public override void MatchProperties(vdPrimary _from, vdDocument thisdocument)
        {
            base.MatchProperties(_from, thisdocument);
            vdEllipse e = _from as vdEllipse;
            if (e == null || e == this)
                return;
            Center = new gPoint(e.Center);
            MajorLength = e.MajorLength;
            MinorLength = e.MinorLength;
            MajorAngle = e.MajorAngle;
            StartAngle = e.StartAngle;
            EndAngle = e.EndAngle;
        }
        public override void Serialize(Serializer serializer)
        {
            base.Serialize(serializer);
            serializer.Serialize(Center, "Center");
            serializer.Serialize(MajorLength, "MajorLength");
            serializer.Serialize(MinorLength, "MinorLength");
            serializer.Serialize(MajorAngle, "MajorAngle");
            serializer.Serialize(StartAngle, "StartAngle");
            serializer.Serialize(EndAngle, "EndAngle");
        }
        public override bool DeSerialize(DeSerializer deserializer, string fieldname, object value)
        {
            if (base.DeSerialize(deserializer, fieldname, value))
                return true;
            switch (fieldname)
            {
                case "Center": Center = (gPoint)value; break;
                case "MajorLength": MajorLength = (double)value; break;
                case "MinorLength": MinorLength = (double)value; break;
                case "MajorAngle": MajorAngle = (double)value; break;
                case "StartAngle": StartAngle = (double)value; break;
                case "EndAngle": EndAngle = (double)value; break;
                default: return false;
            }
            return true;
        }
    }

    /// <summary>
    /// A polyline through VertexList (bulged segments are arcs). With a spline flag the vertices
    /// are the control points of a uniform quadratic or cubic B-spline (Knots when they fit).
    /// </summary>
    public partial class vdPolyline : vdCurve
    {
        public vdPolyline()
        {
        }
        public vdPolyline(vdDocument document, gPoints points) : base(document)
        {
            VertexList = new Vertexes(points);
        }
        public Vertexes VertexList { get; set; } = new Vertexes();
        public DoubleArray Knots { get; set; } = new DoubleArray();
        public VdConstSplineFlag SPlineFlag { get; set; }

        public override gPoints GetSamplePoints(int arcsamples, int segments)
        {
            int n = Samples(arcsamples);
            int degree = SPlineFlag == VdConstSplineFlag.VdUniformQSplinePoly ? 2 : SPlineFlag == VdConstSplineFlag.VdUniformCSplinePoly ? 3 : 0;
            if (degree > 0 && VertexList.Count > degree)
                return SampleSpline(degree, n * (VertexList.Count - 1));
            gPoints p = new gPoints();
            for (int i = 0; i < VertexList.Count; i++)
            {
                Vertex v = VertexList[i] as Vertex;
                if (i == 0)
                    p.Add(new gPoint(v));
                if (i == VertexList.Count - 1)
                    break;
                gPoint q = VertexList[i + 1];
                if (v.Bulge == 0.0)
                {
                    p.Add(new gPoint(q));
                    continue;
                }
                double sweep = 4.0 * Math.Atan(v.Bulge), h = v.Distance3D(q) * 0.5, r = h / Math.Sin(Math.Abs(sweep) * 0.5);
                Vector left = new Vector(v.y - q.y, q.x - v.x, 0.0);
                left.Normalize();
                gPoint c = gPoint.MidPoint(v, q) + left * (h / Math.Tan(sweep * 0.5));
                AddArc(p, c, r, c.GetAngle(v), sweep, Math.Max(1, (int)Math.Ceiling(n * Math.Abs(sweep) / Globals.TwoPI)), false, v.z, q.z);
            }
            return p;
        }
        gPoints SampleSpline(int p, int count)
        {
            int n = VertexList.Count;
            double[] u = Knots.Count == n + p + 1 ? Knots.ToArray() : new double[n + p + 1];
            if (Knots.Count != n + p + 1)
                for (int i = 0; i < u.Length; i++)
                    u[i] = Math.Min(Math.Max(i - p, 0), n - p);
            gPoints ret = new gPoints();
            for (int s = 0; s <= count; s++)
            {
                double t = u[p] + (u[n] - u[p]) * s / count;
                int k = p;
                while (k < n - 1 && t >= u[k + 1])
                    k++;
                gPoint[] d = new gPoint[p + 1];
                for (int j = 0; j <= p; j++)
                    d[j] = new gPoint(VertexList[k - p + j]);
                for (int r = 1; r <= p; r++)
                    for (int j = p; j >= r; j--)
                    {
                        int i = k - p + j;
                        double den = u[i + p - r + 1] - u[i], a = den == 0.0 ? 0.0 : (t - u[i]) / den;
                        d[j] = d[j - 1] * (1.0 - a) + d[j] * a;
                    }
                ret.Add(d[p]);
            }
            return ret;
        }
        /// <summary>Rounds every corner between two straight segments with an arc of radius r (where both segments are long enough).</summary>
        public void FilletRadius(double r)
        {
            Vertexes src = VertexList;
            bool closed = src.IsClosed();
            int n = closed ? src.Count - 1 : src.Count;
            if (r <= 0.0 || n < 3)
                return;
            Vertexes ret = new Vertexes();
            for (int i = 0; i < n; i++)
            {
                Vertex v = (Vertex)src[i];
                bool inner = closed || (i > 0 && i < n - 1);
                Vertex prev = inner ? (Vertex)src[(i + n - 1) % n] : null;
                gPoint next = inner ? src[(i + 1) % n] : null;
                if (!inner || prev.Bulge != 0.0 || v.Bulge != 0.0)
                {
                    ret.Add(new Vertex(v));
                    continue;
                }
                Vector a = new Vector(v, prev), b = new Vector(v, next);
                double la = a.Length, lb = b.Length;
                double turn = Math.Acos(Math.Max(-1.0, Math.Min(1.0, a.Dot(b) / (la * lb))));
                double t = r / Math.Tan(turn * 0.5);
                if (!a.Normalize() || !b.Normalize() || turn < 1e-9 || Math.PI - turn < 1e-9 || t > Math.Min(la, lb) * 0.5 + 1e-12)
                {
                    ret.Add(new Vertex(v));
                    continue;
                }
                double sign = Math.Sign((v.x - prev.x) * (next.y - v.y) - (v.y - prev.y) * (next.x - v.x));
                gPoint pa = v + a * t, pb = v + b * t;
                ret.Add(pa.x, pa.y, pa.z, sign * Math.Tan((Math.PI - turn) / 4.0));
                ret.Add(pb.x, pb.y, pb.z, 0.0);
            }
            if (closed)
                ret.makeClosed();
            VertexList = ret;
            Update();
        }
        public override void MatchProperties(vdPrimary _from, vdDocument thisdocument)
        {
            base.MatchProperties(_from, thisdocument);
            vdPolyline p = _from as vdPolyline;
            if (p == null || p == this)
                return;
            VertexList = (Vertexes)p.VertexList.Clone();
            Knots = new DoubleArray(p.Knots);
            SPlineFlag = p.SPlineFlag;
        }
        public override void Serialize(Serializer serializer)
        {
            base.Serialize(serializer);
            serializer.Serialize(VertexList, "VertexList");
            if (SPlineFlag != 0)
            {
                serializer.Serialize(SPlineFlag, "SPlineFlag");
                serializer.Serialize(Knots, "Knots");
            }
        }
        public override bool DeSerialize(DeSerializer deserializer, string fieldname, object value)
        {
            if (base.DeSerialize(deserializer, fieldname, value))
                return true;
            if (fieldname == "VertexList")
                VertexList = (Vertexes)value;
            else if (fieldname == "SPlineFlag")
                SPlineFlag = (VdConstSplineFlag)value;
            else if (fieldname == "Knots")
                Knots = (DoubleArray)value;
            else
                return false;
            return true;
        }
    }

    /// <summary>A rectangle from InsertionPoint (its lower-left corner) with Width along X and Height along Y.</summary>
    public partial class vdRect : vdCurve
    {
        public gPoint InsertionPoint { get; set; } = new gPoint();
        public double Width { get; set; }
        public double Height { get; set; }

        public override gPoints GetSamplePoints(int arcsamples, int segments)
        {
            gPoint o = InsertionPoint;
            return new gPoints(new gPoint[] { new gPoint(o), new gPoint(o.x + Width, o.y, o.z), new gPoint(o.x + Width, o.y + Height, o.z), new gPoint(o.x, o.y + Height, o.z), new gPoint(o) });
        }
        public override void MatchProperties(vdPrimary _from, vdDocument thisdocument)
        {
            base.MatchProperties(_from, thisdocument);
            vdRect r = _from as vdRect;
            if (r == null || r == this)
                return;
            InsertionPoint = new gPoint(r.InsertionPoint);
            Width = r.Width;
            Height = r.Height;
        }
        public override void Serialize(Serializer serializer)
        {
            base.Serialize(serializer);
            serializer.Serialize(InsertionPoint, "InsertionPoint");
            serializer.Serialize(Width, "Width");
            serializer.Serialize(Height, "Height");
        }
        public override bool DeSerialize(DeSerializer deserializer, string fieldname, object value)
        {
            if (base.DeSerialize(deserializer, fieldname, value))
                return true;
            if (fieldname == "InsertionPoint")
                InsertionPoint = (gPoint)value;
            else if (fieldname == "Width")
                Width = (double)value;
            else if (fieldname == "Height")
                Height = (double)value;
            else
                return false;
            return true;
        }
    }

    /// <summary>The curves of one contour, with the way the contour combines with the others.</summary>
    public partial class vdCurves : vdItemCollection<vdCurve>
    {
        public vdCurves()
        {
        }
        public vdCurves(IEnumerable<vdCurve> curves)
        {
            foreach (vdCurve c in curves)
                AddItem(c);
        }
        public ClippingOperation Operation { get; set; } = ClippingOperation.VdOpADD;

        public vdCurves Clone()
        {
            vdCurves ret = new vdCurves() { Operation = Operation };
            foreach (vdCurve c in mItems)
                ret.AddItem((vdCurve)c.Clone(Document));
            return ret;
        }
        public override void Serialize(Serializer serializer)
        {
            serializer.Serialize(Operation, "Operation");
            base.Serialize(serializer);
        }
        public override bool DeSerialize(DeSerializer deserializer, string fieldname, object value)
        {
            if (fieldname != "Operation")
                return base.DeSerialize(deserializer, fieldname, value);
            Operation = (ClippingOperation)value;
            return true;
        }
    }

    /// <summary>A list of contours.</summary>
    public partial class vdPolyCurves : vdItemCollection<vdCurves>
    {
        public vdPolyCurves()
        {
        }
        public vdPolyCurves(IEnumerable<vdCurves> items)
        {
            foreach (vdCurves c in items)
                AddItem(c);
        }
        public vdPolyCurves Clone()
        {
            vdPolyCurves ret = new vdPolyCurves();
            foreach (vdCurves c in mItems)
                ret.AddItem(c.Clone());
            return ret;
        }
    }

    /// <summary>
    /// A mesh: VertexList and FaceList, five entries per face (four 1-based vertex indices, a
    /// triangle repeating its third; a negative index hides the edge that starts there; then -1).
    /// </summary>
    public partial class vdPolyface : vdFigure, IPolyface
    {
        public vdPolyface()
        {
        }
        public vdPolyface(vdDocument document)
        {
            if (document != null)
            {
                SetUnRegisterDocument(document);
                setDocumentDefaults();
            }
        }
        public vdPolyface(vdDocument document, gPoints vertexList, Int32Array faceList) : this(document)
        {
            VertexList = vertexList;
            FaceList = faceList;
        }
        public gPoints VertexList { get; set; } = new gPoints();
        public Int32Array FaceList { get; set; } = new Int32Array();
        public DoubleArray TexCoords { get; set; }
        public PolyFaceSelectingMode SelectingMode { get; set; }

        public void ClearVerticies()
        {
            VertexList.Clear();
            FaceList.Clear();
            TexCoords = null;
            Update();
        }
        void AddFace(int a, int b, int c, int d)
        {
            FaceList.AddRange(new int[] { a, b, c, d, -1 });
        }
        /// <summary>A box with one corner at origin and the sides dx, dy, dz, turned by rotation (radians) about the Z axis through origin.</summary>
        public void CreateBox(gPoint origin, double dx, double dy, double dz, double rotation)
        {
            ClearVerticies();
            Matrix m = new Matrix();
            m.RotateZMatrix(rotation);
            m.TranslateMatrix(origin);
            for (int i = 0; i < 8; i++)
                VertexList.Add(m.Transform(new gPoint((i & 1) == 0 ? 0.0 : dx, (i & 2) == 0 ? 0.0 : dy, (i & 4) == 0 ? 0.0 : dz)));
            AddFace(1, 3, 4, 2);
            AddFace(5, 6, 8, 7);
            AddFace(1, 2, 6, 5);
            AddFace(2, 4, 8, 6);
            AddFace(4, 3, 7, 8);
            AddFace(3, 1, 5, 7);
        }
        /// <summary>A cone (topRadius 0) or a cylinder along Z from center to height, with segments sides and caps.</summary>
        public void CreateCone(gPoint center, double bottomRadius, double topRadius, double height, int segments)
        {
            ClearVerticies();
            int n = Math.Max(3, segments);
            bool apex = topRadius <= 0.0;
            for (int i = 0; i < n; i++)
            {
                double a = Globals.TwoPI * i / n;
                VertexList.Add(center.x + bottomRadius * Math.Cos(a), center.y + bottomRadius * Math.Sin(a), center.z);
                if (!apex)
                    VertexList.Add(center.x + topRadius * Math.Cos(a), center.y + topRadius * Math.Sin(a), center.z + height);
            }
            int bc = VertexList.Count + 1, tc = bc + 1;
            VertexList.Add(center.x, center.y, center.z);
            VertexList.Add(center.x, center.y, center.z + height);
            for (int i = 0; i < n; i++)
            {
                int j = (i + 1) % n;
                int b0 = apex ? i + 1 : 2 * i + 1, b1 = apex ? j + 1 : 2 * j + 1;
                if (apex)
                    AddFace(b0, b1, tc, tc);
                else
                {
                    AddFace(b0, b1, b1 + 1, b0 + 1);
                    AddFace(tc, b0 + 1, b1 + 1, b1 + 1);
                }
                AddFace(bc, b1, b0, b0);
            }
        }
        /// <summary>A sphere around center: usegments around Z, vsegments from pole to pole.</summary>
        public void CreateSphere(gPoint center, double radius, int usegments, int vsegments)
        {
            ClearVerticies();
            int nu = Math.Max(3, usegments), nv = Math.Max(2, vsegments);
            VertexList.Add(center.x, center.y, center.z - radius);
            for (int j = 1; j < nv; j++)
            {
                double v = -Globals.HalfPI + Math.PI * j / nv;
                for (int i = 0; i < nu; i++)
                {
                    double u = Globals.TwoPI * i / nu;
                    VertexList.Add(center.x + radius * Math.Cos(v) * Math.Cos(u), center.y + radius * Math.Cos(v) * Math.Sin(u), center.z + radius * Math.Sin(v));
                }
            }
            VertexList.Add(center.x, center.y, center.z + radius);
            int top = VertexList.Count;
            for (int i = 0; i < nu; i++)
            {
                int i1 = (i + 1) % nu;
                AddFace(1, 2 + i1, 2 + i, 2 + i);
                for (int j = 0; j < nv - 2; j++)
                    AddFace(2 + j * nu + i, 2 + j * nu + i1, 2 + (j + 1) * nu + i1, 2 + (j + 1) * nu + i);
                AddFace(2 + (nv - 2) * nu + i, 2 + (nv - 2) * nu + i1, top, top);
            }
        }
        public override Box BoundingBox
        {
            get
            {
                if (mBoundBox.IsEmpty && !mBoundBox.IsCalculated)
                {
                    foreach (gPoint p in VertexList)
                        mBoundBox.AddPoint(p);
                    mBoundBox.AddBox(null);
                }
                return mBoundBox;
            }
        }
        public override void Transformby(Matrix mat)
        {
            mat.Transform(VertexList);
            base.Transformby(mat);
        }
        public override vdRender.DrawStatus Draw(vdRender render)
        {
            if (base.Draw(render) == vdRender.DrawStatus.Successed)
                render.DrawPolyface(this, FaceList, VertexList);
            AfterDraw(render);
            return render.StatusDraw;
        }
        public override void MatchProperties(vdPrimary _from, vdDocument thisdocument)
        {
            base.MatchProperties(_from, thisdocument);
            vdPolyface p = _from as vdPolyface;
            if (p == null || p == this)
                return;
            VertexList = (gPoints)p.VertexList.Clone();
            FaceList = new Int32Array(p.FaceList);
            TexCoords = p.TexCoords == null ? null : new DoubleArray(p.TexCoords);
            SelectingMode = p.SelectingMode;
        }
        public override void Serialize(Serializer serializer)
        {
            base.Serialize(serializer);
            serializer.Serialize(VertexList, "VertexList");
            serializer.Serialize(FaceList, "FaceList");
            if (TexCoords != null && TexCoords.Count > 0)
                serializer.Serialize(TexCoords, "TexCoords");
            serializer.Serialize(SelectingMode, "SelectingMode");
        }
        public override bool DeSerialize(DeSerializer deserializer, string fieldname, object value)
        {
            if (base.DeSerialize(deserializer, fieldname, value))
                return true;
            switch (fieldname)
            {
                case "VertexList": VertexList = (gPoints)value; break;
                case "FaceList": FaceList = (Int32Array)value; break;
                case "TexCoords": TexCoords = (DoubleArray)value; break;
                case "SelectingMode": SelectingMode = (PolyFaceSelectingMode)value; break;
                default: return false;
            }
            return true;
        }
    }

    /// <summary>A reference to a block, drawn under its ECSMatrix (scale, rotation about Z, then insertion point, then any Transformby).</summary>
    public partial class vdInsert : vdFigure
    {
        Matrix mMatrix = new Matrix();

        public vdInsert()
        {
        }
        public vdInsert(vdDocument document)
        {
            if (document != null)
            {
                SetUnRegisterDocument(document);
                setDocumentDefaults();
            }
        }
        public vdInsert(vdDocument document, vdBlock block, gPoint insertionPoint, double rotation, double xScale, double yScale, double zScale) : this(document)
        {
            Block = block;
            mMatrix.ScaleMatrix(xScale, yScale, zScale);
            mMatrix.RotateZMatrix(rotation);
            mMatrix.TranslateMatrix(insertionPoint);
        }
        public vdBlock Block { get; set; }

        public override Matrix ECSMatrix
        {
            get { return new Matrix(mMatrix); }
        }
        public override void Transformby(Matrix mat)
        {
            mMatrix.Multiply(mat);
            base.Transformby(mat);
        }
        /// <summary>Pushes itself on the figure list and, unless the render aborts there, draws the block's visible figures under its matrix.</summary>
        public override vdRender.DrawStatus Draw(vdRender render)
        {
            if (base.Draw(render) != vdRender.DrawStatus.abort && Block != null)
            {
                render.PushMatrix(mMatrix);
                foreach (vdFigure f in Block.Entities)
                    if (f != null && f.IsVisible())
                        f.Draw(render);
                render.PopMatrix();
            }
            AfterDraw(render);
            return render.StatusDraw;
        }
        /// <summary>Copies of the block's figures moved by the insert's matrix; ByBlock colors become the insert's.</summary>
        public override vdEntities Explode()
        {
            vdEntities ret = new vdEntities();
            if (Block == null)
                return ret;
            foreach (vdFigure f in Block.Entities)
            {
                vdFigure c = f.Clone(Document);
                c.Transformby(mMatrix);
                if (c.PenColor.ByBlock)
                    c.PenColor = (vdColor)PenColor.Clone();
                ret.AddItem(c);
            }
            return ret;
        }
        public override void GetTableDependecies(vdTableDependeciesArgs args)
        {
            base.GetTableDependecies(args);
            if (args.Add(Block))
                Block.Entities.GetTableDependecies(args);
        }
        public override void MatchProperties(vdPrimary _from, vdDocument thisdocument)
        {
            base.MatchProperties(_from, thisdocument);
            vdInsert i = _from as vdInsert;
            if (i == null || i == this)
                return;
            mMatrix = new Matrix(i.mMatrix);
            Block = thisdocument != null && i.Block != null ? thisdocument.Blocks.FindName(i.Block.Name) ?? i.Block : i.Block;
        }
        public override void Serialize(Serializer serializer)
        {
            base.Serialize(serializer);
            if (Block != null)
                serializer.Serialize(Block.Name, "Block");
            serializer.Serialize(mMatrix, "Matrix");
        }
        public override bool DeSerialize(DeSerializer deserializer, string fieldname, object value)
        {
            if (base.DeSerialize(deserializer, fieldname, value))
                return true;
            if (fieldname == "Block")
            {
                vdDocument doc = deserializer.Document;
                if (doc != null)
                    deserializer.AddFixup(() => Block = doc.Blocks.FindName((string)value));
            }
            else if (fieldname == "Matrix")
                mMatrix = (Matrix)value;
            else
                return false;
            return true;
        }
    }

    /// <summary>
    /// A single-line text. Its box is 0.7 × Height per character wide and Height high, placed by
    /// the justifications around InsertionPoint. No glyphs are drawn.
    /// </summary>
    public partial class vdText : vdFigure
    {
        public vdText()
        {
        }
        public vdText(vdDocument document, string text, gPoint insertionPoint, double height, VdConstHorJust horJustify, VdConstVerJust verJustify, vdTextstyle style)
        {
            if (document != null)
            {
                SetUnRegisterDocument(document);
                setDocumentDefaults();
            }
            TextString = text ?? "";
            InsertionPoint = new gPoint(insertionPoint);
            Height = height;
            HorJustify = horJustify;
            VerJustify = verJustify;
            Style = style;
        }
        public string TextString { get; set; } = "";
        public gPoint InsertionPoint { get; set; } = new gPoint();
        public double Height { get; set; } = 1.0;
        public double Thickness { get; set; }
        public VdConstHorJust HorJustify { get; set; }
        public VdConstVerJust VerJustify { get; set; }
        public vdTextstyle Style { get; set; }

        /// <summary>The four corners of the text's box, counter-clockwise from the lower left.</summary>
        gPoints Corners()
        {
            // Only Left and Top are told apart in this stub: every other horizontal justification,
            // Right included, centres the box on InsertionPoint, and every other vertical one puts
            // its bottom there. In VectorDraw, Right and Center place the text differently.
            double w = TextString.Length * 0.7 * Height, h = Height;
            double x = InsertionPoint.x - (HorJustify == VdConstHorJust.Left ? 0.0 : w * 0.5);
            double y = InsertionPoint.y - (VerJustify == VdConstVerJust.Top ? h : 0.0);
            double z = InsertionPoint.z;
            return new gPoints(new gPoint[] { new gPoint(x, y, z), new gPoint(x + w, y, z), new gPoint(x + w, y + h, z), new gPoint(x, y + h, z) });
        }
        public override vdRender.DrawStatus Draw(vdRender render)
        {
            if (base.Draw(render) == vdRender.DrawStatus.Successed)
            {
                Box b = new Box();
                foreach (gPoint p in Corners())
                    b.AddPoint(p);
                render.DrawString(this, null, null, TextString, b);
            }
            AfterDraw(render);
            return render.StatusDraw;
        }
        /// <summary>Plain: one vdPolyhatch filling the text's box (extruded by Thickness), not the glyph outlines.</summary>
        public override vdEntities Explode()
        {
            vdPolyhatch h = new vdPolyhatch() { Thickness = Thickness };
            h.MatchProperties(this, Document);
            h.Boundary = Corners();
            h.Boundary.makeClosed();
            vdEntities ret = new vdEntities();
            ret.AddItem(h);
            return ret;
        }
        public override void Transformby(Matrix mat)
        {
            // Only InsertionPoint moves in this stub. Height is not scaled and no rotation is
            // kept, whereas VectorDraw's vdText has a Rotation and follows the whole matrix.
            InsertionPoint = mat.Transform(InsertionPoint);
            base.Transformby(mat);
        }
        public override void GetTableDependecies(vdTableDependeciesArgs args)
        {
            base.GetTableDependecies(args);
            args.Add(Style);
        }
        public override void MatchProperties(vdPrimary _from, vdDocument thisdocument)
        {
            base.MatchProperties(_from, thisdocument);
            vdText t = _from as vdText;
            if (t == null || t == this)
                return;
            TextString = t.TextString;
            InsertionPoint = new gPoint(t.InsertionPoint);
            Height = t.Height;
            Thickness = t.Thickness;
            HorJustify = t.HorJustify;
            VerJustify = t.VerJustify;
            Style = thisdocument != null && t.Style != null ? thisdocument.TextStyles.FindName(t.Style.Name) ?? t.Style : t.Style;
        }
        public override void Serialize(Serializer serializer)
        {
            base.Serialize(serializer);
            serializer.Serialize(TextString, "TextString");
            serializer.Serialize(InsertionPoint, "InsertionPoint");
            serializer.Serialize(Height, "Height");
            serializer.Serialize(Thickness, "Thickness");
            serializer.Serialize(HorJustify, "HorJustify");
            serializer.Serialize(VerJustify, "VerJustify");
            if (Style != null)
                serializer.Serialize(Style.Name, "Style");
        }
        public override bool DeSerialize(DeSerializer deserializer, string fieldname, object value)
        {
            if (base.DeSerialize(deserializer, fieldname, value))
                return true;
            vdDocument doc = deserializer.Document;
            switch (fieldname)
            {
                case "TextString": TextString = (string)value; break;
                case "InsertionPoint": InsertionPoint = (gPoint)value; break;
                case "Height": Height = (double)value; break;
                case "Thickness": Thickness = (double)value; break;
                case "HorJustify": HorJustify = (VdConstHorJust)value; break;
                case "VerJustify": VerJustify = (VdConstVerJust)value; break;
                case "Style":
                    if (doc != null)
                        deserializer.AddFixup(() => Style = doc.TextStyles.Add((string)value));
                    break;
                default: return false;
            }
            return true;
        }
    }

    /// <summary>A filled closed boundary in the XY plane, extruded along Z by Thickness.</summary>
    public partial class vdPolyhatch : vdFigure
    {
        /// <summary>
        /// This stub keeps one point loop as the boundary; VectorDraw's vdPolyhatch holds its
        /// contours as poly curves, together with hatch properties.
        /// </summary>
        public gPoints Boundary { get; set; } = new gPoints();
        public double Thickness { get; set; }

        public override vdRender.DrawStatus Draw(vdRender render)
        {
            if (base.Draw(render) == vdRender.DrawStatus.Successed && Boundary.Count > 2)
                render.DrawSolidPolygon(this, Boundary, PolygonType.CONVEX);
            AfterDraw(render);
            return render.StatusDraw;
        }
        public override void Transformby(Matrix mat)
        {
            mat.Transform(Boundary);
            base.Transformby(mat);
        }
        /// <summary>
        /// The fill as a mesh: the boundary triangulated, and with a Thickness also the top at
        /// +Thickness along Z and one side quad per boundary edge.
        /// </summary>
        public vdPolyface ToMesh(int arcsamples)
        {
            vdPolyface pf = new vdPolyface();
            pf.MatchProperties(this, Document);
            gPoints loop = Boundary.Clone(false, false);
            if (loop.IsClosed())
                loop.RemoveAt(loop.Count - 1);
            ClippingPolyFace cap = PolygonClipper.getCountoursPolyface(new vdArray<gPoints>(new gPoints[] { loop }), new vdArray<ClippingOperation>(new ClippingOperation[] { ClippingOperation.VdOpNEW }));
            if (cap == null)
                return pf;
            int levels = Thickness == 0.0 ? 1 : 2;
            for (int l = 0; l < levels; l++)
            {
                int shift = pf.VertexList.Count;
                foreach (gPoint p in cap.vertices)
                    pf.VertexList.Add(p.x, p.y, p.z + l * Thickness);
                for (int i = 0; i < cap.facelist.Count; i++)
                    pf.FaceList.Add(i % 5 == 4 ? -1 : (Math.Abs(cap.facelist[i]) + shift) * Math.Sign(cap.facelist[i]));
            }
            if (levels == 2)
            {
                int n = loop.Count, b = pf.VertexList.Count + 1;
                foreach (gPoint p in loop)
                    pf.VertexList.Add(p.x, p.y, p.z);
                foreach (gPoint p in loop)
                    pf.VertexList.Add(p.x, p.y, p.z + Thickness);
                for (int i = 0; i < n; i++)
                    pf.FaceList.AddRange(new int[] { b + i, b + (i + 1) % n, b + n + (i + 1) % n, b + n + i, -1 });
            }
            return pf;
        }
    }
}
