// Replacement of the IFC toolkit: points, directions, point lists, placements and transformation operators. Own code written from the callers in vdIFC; see README.
using System;
using System.Collections.Generic;
using System.Linq;

namespace GeometryGym.Ifc
{
    /// <summary>Select of IfcAxis2Placement2D and IfcAxis2Placement3D.</summary>
    public interface IfcAxis2Placement { }

    public partial class IfcCartesianPoint : IfcRepresentationItem, IfcGeometricSetSelect
    {
        double mX, mY, mZ;
        internal int mDim = 3;
        internal IfcCartesianPoint() { }
        public IfcCartesianPoint(DatabaseIfc db, double x, double y, double z) { mX = x; mY = y; mZ = z; db.appendObject(this); }
        /// <summary>X, Y, Z; Z is 0 for a 2D point.</summary>
        public Tuple<double, double, double> Coordinates { get { return Tuple.Create(mX, mY, mZ); } }
        List<double> CoordinateList
        {
            get { return mDim == 2 ? new List<double> { mX, mY } : new List<double> { mX, mY, mZ }; }
            set { mDim = value.Count; mX = value.Count > 0 ? value[0] : 0; mY = value.Count > 1 ? value[1] : 0; mZ = value.Count > 2 ? value[2] : 0; }
        }
        protected internal override string[] StepAttributes(ReleaseVersion release) { return new[] { "CoordinateList" }; }
    }

    public partial class IfcDirection : IfcRepresentationItem
    {
        internal int mDim = 3;
        internal IfcDirection() { }
        public IfcDirection(DatabaseIfc db, double x, double y, double z) { DirectionRatioX = x; DirectionRatioY = y; DirectionRatioZ = z; db.appendObject(this); }
        public double DirectionRatioX { get; set; }
        public double DirectionRatioY { get; set; }
        /// <summary>0 for a 2D direction.</summary>
        public double DirectionRatioZ { get; set; }
        List<double> DirectionRatios
        {
            get { return mDim == 2 ? new List<double> { DirectionRatioX, DirectionRatioY } : new List<double> { DirectionRatioX, DirectionRatioY, DirectionRatioZ }; }
            set { mDim = value.Count; DirectionRatioX = value.Count > 0 ? value[0] : 0; DirectionRatioY = value.Count > 1 ? value[1] : 0; DirectionRatioZ = value.Count > 2 ? value[2] : 0; }
        }
        protected internal override string[] StepAttributes(ReleaseVersion release) { return new[] { "DirectionRatios" }; }
    }

    /// <summary>The magnitude is not kept.</summary>
    public partial class IfcVector : IfcRepresentationItem
    {
        public IfcDirection Orientation { get; set; }
        protected internal override string[] StepAttributes(ReleaseVersion release) { return new[] { "Orientation", "" }; }
    }

    /// <summary>IFC4 only.</summary>
    public abstract partial class IfcCartesianPointList : IfcRepresentationItem { }

    public partial class IfcCartesianPointList2D : IfcCartesianPointList
    {
        public Tuple<double, double>[] CoordList { get; set; } = new Tuple<double, double>[0];
        List<List<double>> CoordListStep { set { CoordList = value.Select(p => Tuple.Create(p[0], p[1])).ToArray(); } get { return CoordList.Select(p => new List<double> { p.Item1, p.Item2 }).ToList(); } }
        protected internal override string[] StepAttributes(ReleaseVersion release) { return new[] { "CoordListStep" }; }
    }

    public partial class IfcCartesianPointList3D : IfcCartesianPointList
    {
        internal IfcCartesianPointList3D() { }
        public IfcCartesianPointList3D(DatabaseIfc db, IEnumerable<Tuple<double, double, double>> coordList) { CoordList = coordList.ToArray(); db.appendObject(this); }
        public Tuple<double, double, double>[] CoordList { get; set; } = new Tuple<double, double, double>[0];
        List<List<double>> CoordListStep { set { CoordList = value.Select(p => Tuple.Create(p[0], p[1], p[2])).ToArray(); } get { return CoordList.Select(p => new List<double> { p.Item1, p.Item2, p.Item3 }).ToList(); } }
        protected internal override string[] StepAttributes(ReleaseVersion release) { return new[] { "CoordListStep" }; }
    }

    public abstract partial class IfcPlacement : IfcRepresentationItem
    {
        public IfcCartesianPoint Location { get; set; }
    }

    public partial class IfcAxis1Placement : IfcPlacement
    {
        public IfcDirection Axis { get; set; }
        protected internal override string[] StepAttributes(ReleaseVersion release) { return new[] { "Location", "Axis" }; }
    }

    public partial class IfcAxis2Placement2D : IfcPlacement, IfcAxis2Placement
    {
        public IfcDirection RefDirection { get; set; }
        protected internal override string[] StepAttributes(ReleaseVersion release) { return new[] { "Location", "RefDirection" }; }
    }

    public partial class IfcAxis2Placement3D : IfcPlacement, IfcAxis2Placement
    {
        internal IfcAxis2Placement3D() { }
        public IfcAxis2Placement3D(IfcCartesianPoint location) : this(location, null, null) { }
        /// <summary>axis is the local Z direction, refDirection the local X direction.</summary>
        public IfcAxis2Placement3D(IfcCartesianPoint location, IfcDirection axis, IfcDirection refDirection)
        {
            Location = location;
            Axis = axis;
            RefDirection = refDirection;
            location.Database.appendObject(this);
        }
        public IfcDirection Axis { get; set; }
        public IfcDirection RefDirection { get; set; }
        protected internal override string[] StepAttributes(ReleaseVersion release) { return new[] { "Location", "Axis", "RefDirection" }; }
    }

    public abstract partial class IfcObjectPlacement : BaseClassIfc { }

    public partial class IfcLocalPlacement : IfcObjectPlacement
    {
        public IfcObjectPlacement PlacementRelTo { get; set; }
        public IfcAxis2Placement RelativePlacement { get; set; }
        protected internal override string[] StepAttributes(ReleaseVersion release) { return new[] { "PlacementRelTo", "RelativePlacement" }; }
    }

    /// <summary>Optional scales are NaN when not given.</summary>
    public abstract partial class IfcCartesianTransformationOperator : IfcRepresentationItem
    {
        public IfcDirection Axis1 { get; set; }
        public IfcDirection Axis2 { get; set; }
        public IfcCartesianPoint LocalOrigin { get; set; }
        public double Scale { get; set; } = double.NaN;
        protected internal override string[] StepAttributes(ReleaseVersion release) { return new[] { "Axis1", "Axis2", "LocalOrigin", "Scale" }; }
    }

    public partial class IfcCartesianTransformationOperator2D : IfcCartesianTransformationOperator
    {
        internal IfcCartesianTransformationOperator2D() { }
        /// <summary>The point and directions are made two-dimensional (their X and Y are kept), as a 2D operator requires.</summary>
        public IfcCartesianTransformationOperator2D(IfcDirection axis1, IfcDirection axis2, IfcCartesianPoint localOrigin, double scale)
        {
            Axis1 = axis1;
            Axis2 = axis2;
            LocalOrigin = localOrigin;
            Scale = scale;
            localOrigin.mDim = 2;
            if (axis1 != null)
                axis1.mDim = 2;
            if (axis2 != null)
                axis2.mDim = 2;
            localOrigin.Database.appendObject(this);
        }
    }

    public partial class IfcCartesianTransformationOperator3D : IfcCartesianTransformationOperator
    {
        public IfcDirection Axis3 { get; set; }
        protected internal override string[] StepAttributes(ReleaseVersion release) { return new[] { "Axis1", "Axis2", "LocalOrigin", "Scale", "Axis3" }; }
    }

    public partial class IfcCartesianTransformationOperator3DnonUniform : IfcCartesianTransformationOperator3D
    {
        public double Scale2 { get; set; } = double.NaN;
        public double Scale3 { get; set; } = double.NaN;
        protected internal override string[] StepAttributes(ReleaseVersion release) { return new[] { "Axis1", "Axis2", "LocalOrigin", "Scale", "Axis3", "Scale2", "Scale3" }; }
    }
}
