// Replacement of the IFC toolkit: curves (polylines, conics, lines, trimmed, composite, B-spline, indexed). Own code written from the callers in vdIFC; see README.
using System;
using System.Collections.Generic;
using System.Linq;

namespace GeometryGym.Ifc
{
    public abstract partial class IfcCurve : IfcRepresentationItem, IfcGeometricSetSelect { }

    public abstract partial class IfcBoundedCurve : IfcCurve { }

    public partial class IfcPolyline : IfcBoundedCurve
    {
        internal IfcPolyline() { }
        public IfcPolyline(List<IfcCartesianPoint> points) { Points = points; points[0].Database.appendObject(this); }
        /// <summary>Makes one new point per coordinate triple.</summary>
        public IfcPolyline(DatabaseIfc db, IEnumerable<Tuple<double, double, double>> points)
        {
            Points = points.Select(p => new IfcCartesianPoint(db, p.Item1, p.Item2, p.Item3)).ToList();
            db.appendObject(this);
        }
        public List<IfcCartesianPoint> Points { get; set; } = new List<IfcCartesianPoint>();
        protected internal override string[] StepAttributes(ReleaseVersion release) { return new[] { "Points" }; }
    }

    public partial class IfcCompositeCurve : IfcBoundedCurve
    {
        public List<IfcCompositeCurveSegment> Segments { get; set; } = new List<IfcCompositeCurveSegment>();
        /// <summary>
        /// The empty second name stands for SelfIntersect, which this stub does not keep, unlike
        /// the library class.
        /// </summary>
        protected internal override string[] StepAttributes(ReleaseVersion release) { return new[] { "Segments", "" }; }
    }

    public partial class IfcCompositeCurveSegment : IfcRepresentationItem
    {
        public IfcCurve ParentCurve { get; set; }
        /// <summary>
        /// Transition and SameSense are not kept, so a segment that the file marks as reversed
        /// reads the same as one that is not; the library keeps both.
        /// </summary>
        protected internal override string[] StepAttributes(ReleaseVersion release) { return new[] { "", "", "ParentCurve" }; }
    }

    /// <summary>One trimming value: a parameter (NaN when not given) or the index of a point (0 when not given).</summary>
    public partial class IfcTrimmingSelect
    {
        public double IfcParameterValue { get; set; } = double.NaN;
        public int IfcCartesianPoint { get; set; }
        /// <summary>From the STEP set: a point and/or a typed parameter value.</summary>
        internal IfcTrimmingSelect(List<object> values)
        {
            foreach (object v in values)
            {
                if (v is IfcCartesianPoint)
                    IfcCartesianPoint = ((IfcCartesianPoint)v).Index;
                else if (v is IfcValue && (((IfcValue)v).Value is double || ((IfcValue)v).Value is int))
                    IfcParameterValue = Convert.ToDouble(((IfcValue)v).Value);
            }
        }
    }

    public partial class IfcTrimmedCurve : IfcBoundedCurve
    {
        public IfcCurve BasisCurve { get; set; }
        public IfcTrimmingSelect Trim1 { get; set; } = new IfcTrimmingSelect(new List<object>());
        public IfcTrimmingSelect Trim2 { get; set; } = new IfcTrimmingSelect(new List<object>());
        public bool SenseAgreement { get; set; } = true;
        List<object> Trim1Step { set { Trim1 = new IfcTrimmingSelect(value); } get { return null; } }
        List<object> Trim2Step { set { Trim2 = new IfcTrimmingSelect(value); } get { return null; } }
        /// <summary>
        /// The empty fifth name is MasterRepresentation, which this stub does not keep, unlike the
        /// library.
        /// </summary>
        protected internal override string[] StepAttributes(ReleaseVersion release) { return new[] { "BasisCurve", "Trim1Step", "Trim2Step", "SenseAgreement", "" }; }
    }

    public abstract partial class IfcConic : IfcCurve
    {
        public IfcAxis2Placement Position { get; set; }
    }

    public partial class IfcCircle : IfcConic
    {
        public double Radius { get; set; }
        protected internal override string[] StepAttributes(ReleaseVersion release) { return new[] { "Position", "Radius" }; }
    }

    public partial class IfcEllipse : IfcConic
    {
        public double SemiAxis1 { get; set; }
        public double SemiAxis2 { get; set; }
        protected internal override string[] StepAttributes(ReleaseVersion release) { return new[] { "Position", "SemiAxis1", "SemiAxis2" }; }
    }

    public partial class IfcLine : IfcCurve
    {
        public IfcCartesianPoint Pnt { get; set; }
        public IfcVector Dir { get; set; }
        protected internal override string[] StepAttributes(ReleaseVersion release) { return new[] { "Pnt", "Dir" }; }
    }

    public abstract partial class IfcBSplineCurve : IfcBoundedCurve
    {
        public int Degree { get; set; }
        public List<IfcCartesianPoint> ControlPointsList { get; set; } = new List<IfcCartesianPoint>();
    }

    public partial class IfcBSplineCurveWithKnots : IfcBSplineCurve
    {
        /// <summary>The distinct knot values, as in the file.</summary>
        public List<double> Knots { get; set; } = new List<double>();
        /// <summary>
        /// Curve form, the closed and self-intersect flags, KnotMultiplicities and KnotSpec are not
        /// kept, so the full knot vector cannot be rebuilt from Knots alone; the library keeps them
        /// all.
        /// </summary>
        protected internal override string[] StepAttributes(ReleaseVersion release) { return new[] { "Degree", "ControlPointsList", "", "", "", "", "Knots", "" }; }
    }

    /// <summary>Select of IfcLineIndex and IfcArcIndex (typed values); the indices are 1-based into the point list.</summary>
    public interface IfcSegmentIndexSelect : IfcValue { }

    public partial class IfcLineIndex : IfcSegmentIndexSelect
    {
        readonly List<int> mIndices;
        internal IfcLineIndex(List<int> indices) { mIndices = indices; }
        public int Start { get { return mIndices[0]; } }
        public int End { get { return mIndices[mIndices.Count - 1]; } }
        public object Value { get { return mIndices; } }
        /// <summary>One two-point line index per segment of this one.</summary>
        internal IEnumerable<IfcSegmentIndexSelect> Split() { return Enumerable.Range(1, mIndices.Count - 1).Select(i => new IfcLineIndex(new List<int> { mIndices[i - 1], mIndices[i] })); }
    }

    public partial class IfcArcIndex : IfcSegmentIndexSelect
    {
        readonly List<int> mIndices;
        internal IfcArcIndex(List<int> indices) { mIndices = indices; }
        public int Start { get { return mIndices[0]; } }
        public int Mid { get { return mIndices[1]; } }
        public int End { get { return mIndices[2]; } }
        public object Value { get { return mIndices; } }
    }

    /// <summary>IFC4 only.</summary>
    public partial class IfcIndexedPolyCurve : IfcBoundedCurve
    {
        public IfcCartesianPointList Points { get; set; }
        /// <summary>Null when the file gives none (the points then form one polyline). A line index of n points is read as n-1 line segments.</summary>
        public List<IfcSegmentIndexSelect> Segments { get; set; }
        protected internal override string[] StepAttributes(ReleaseVersion release) { return new[] { "Points", "Segments", "" }; }
        /// <summary>
        /// Unlike the library, which keeps each IfcLineIndex as read, every line index of n points
        /// becomes n-1 two-point ones, so Segments can be longer than in the file: (1,2,3,4) gives
        /// (1,2), (2,3) and (3,4).
        /// </summary>
        protected internal override void Initialize()
        {
            if (Segments != null)
                Segments = Segments.SelectMany(s => s is IfcLineIndex ? ((IfcLineIndex)s).Split() : new[] { s }).ToList();
        }
    }
}
