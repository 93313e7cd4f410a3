// Replacement of the IFC toolkit: solids, faces and shells, tessellated face sets, booleans, half spaces, CSG primitives, surfaces. Own code written from the callers in vdIFC; see README.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace GeometryGym.Ifc
{
    /// <summary>
    /// Select of what a boolean result combines: solids, half spaces, boolean results, CSG primitives, tessellated face sets.
    /// A class (the common base of those items) because callers pass an operand where an item is expected.
    /// </summary>
    public abstract partial class IfcBooleanOperand : IfcRepresentationItem { }
    /// <summary>Select of IfcClosedShell and IfcOpenShell.</summary>
    public interface IfcShell
    {
        ReadOnlyCollection<IfcFace> CfsFaces { get; }
    }
    public enum IfcBooleanOperator { UNION, INTERSECTION, DIFFERENCE }

    public abstract partial class IfcSweptAreaSolid : IfcBooleanOperand
    {
        public IfcProfileDef SweptArea { get; set; }
        public IfcAxis2Placement3D Position { get; set; }
    }

    public partial class IfcExtrudedAreaSolid : IfcSweptAreaSolid
    {
        public IfcDirection ExtrudedDirection { get; set; }
        public double Depth { get; set; }
        protected internal override string[] StepAttributes(ReleaseVersion release) { return new[] { "SweptArea", "Position", "ExtrudedDirection", "Depth" }; }
    }

    public partial class IfcRevolvedAreaSolid : IfcSweptAreaSolid
    {
        public IfcAxis1Placement Axis { get; set; }
        /// <summary>In the file's angle unit.</summary>
        public double Angle { get; set; }
        protected internal override string[] StepAttributes(ReleaseVersion release) { return new[] { "SweptArea", "Position", "Axis", "Angle" }; }
    }

    public partial class IfcSurfaceCurveSweptAreaSolid : IfcSweptAreaSolid
    {
        public IfcCurve Directrix { get; set; }
        public IfcSurface ReferenceSurface { get; set; }
        /// <summary>
        /// StartParam and EndParam are always written empty in this stub, unlike GeometryGym, whose
        /// IfcSurfaceCurveSweptAreaSolid keeps and writes both parameters.
        /// </summary>
        protected internal override string[] StepAttributes(ReleaseVersion release) { return new[] { "SweptArea", "Position", "Directrix", "", "", "ReferenceSurface" }; }
    }

    /// <summary>Optional values are NaN when not given.</summary>
    public partial class IfcSweptDiskSolid : IfcBooleanOperand
    {
        public IfcCurve Directrix { get; set; }
        public double Radius { get; set; }
        public double InnerRadius { get; set; } = double.NaN;
        public double StartParam { get; set; } = double.NaN;
        public double EndParam { get; set; } = double.NaN;
        protected internal override string[] StepAttributes(ReleaseVersion release) { return new[] { "Directrix", "Radius", "InnerRadius", "StartParam", "EndParam" }; }
    }

    public partial class IfcFacetedBrep : IfcBooleanOperand
    {
        internal IfcFacetedBrep() { }
        public IfcFacetedBrep(IfcClosedShell outer) { Outer = outer; outer.Database.appendObject(this); }
        public IfcClosedShell Outer { get; set; }
        protected internal override string[] StepAttributes(ReleaseVersion release) { return new[] { "Outer" }; }
    }

    public partial class IfcConnectedFaceSet : IfcRepresentationItem, IfcShell
    {
        List<IfcFace> mCfsFaces = new List<IfcFace>();
        internal IfcConnectedFaceSet() { }
        public IfcConnectedFaceSet(List<IfcFace> faces) { mCfsFaces = faces; faces[0].Database.appendObject(this); }
        public ReadOnlyCollection<IfcFace> CfsFaces { get { return mCfsFaces.AsReadOnly(); } }
        protected internal override string[] StepAttributes(ReleaseVersion release) { return new[] { "mCfsFaces" }; }
    }

    public partial class IfcClosedShell : IfcConnectedFaceSet
    {
        internal IfcClosedShell() { }
        public IfcClosedShell(List<IfcFace> faces) : base(faces) { }
    }

    /// <summary>Read only (shell based surface models).</summary>
    public partial class IfcOpenShell : IfcConnectedFaceSet { }

    public partial class IfcFace : IfcRepresentationItem
    {
        internal IfcFace() { }
        public IfcFace(IfcFaceBound bound) : this(new List<IfcFaceBound> { bound }) { }
        public IfcFace(List<IfcFaceBound> bounds) { Bounds = bounds; bounds[0].Database.appendObject(this); }
        public List<IfcFaceBound> Bounds { get; set; } = new List<IfcFaceBound>();
        protected internal override string[] StepAttributes(ReleaseVersion release) { return new[] { "Bounds" }; }
    }

    public partial class IfcFaceBound : IfcRepresentationItem
    {
        internal IfcFaceBound() { }
        public IfcFaceBound(IfcLoop bound, bool orientation) { Bound = bound; Orientation = orientation; bound.Database.appendObject(this); }
        public IfcLoop Bound { get; set; }
        public bool Orientation { get; set; } = true;
        protected internal override string[] StepAttributes(ReleaseVersion release) { return new[] { "Bound", "Orientation" }; }
    }

    public partial class IfcFaceOuterBound : IfcFaceBound
    {
        internal IfcFaceOuterBound() { }
        public IfcFaceOuterBound(IfcLoop bound, bool orientation) : base(bound, orientation) { }
    }

    public abstract partial class IfcLoop : IfcRepresentationItem { }

    public partial class IfcPolyloop : IfcLoop
    {
        List<IfcCartesianPoint> mPolygon = new List<IfcCartesianPoint>();
        internal IfcPolyloop() { }
        public IfcPolyloop(List<IfcCartesianPoint> polygon) { mPolygon = polygon; polygon[0].Database.appendObject(this); }
        public ReadOnlyCollection<IfcCartesianPoint> Polygon { get { return mPolygon.AsReadOnly(); } }
        protected internal override string[] StepAttributes(ReleaseVersion release) { return new[] { "mPolygon" }; }
    }

    public partial class IfcShellBasedSurfaceModel : IfcRepresentationItem
    {
        public List<IfcShell> SbsmBoundary { get; set; } = new List<IfcShell>();
        protected internal override string[] StepAttributes(ReleaseVersion release) { return new[] { "SbsmBoundary" }; }
    }

    public partial class IfcFaceBasedSurfaceModel : IfcRepresentationItem
    {
        public List<IfcConnectedFaceSet> FbsmFaces { get; set; } = new List<IfcConnectedFaceSet>();
        protected internal override string[] StepAttributes(ReleaseVersion release) { return new[] { "FbsmFaces" }; }
    }

    /// <summary>IFC4 only.</summary>
    public abstract partial class IfcTessellatedFaceSet : IfcBooleanOperand
    {
        public IfcCartesianPointList Coordinates { get; set; }
        public bool? Closed { get; set; }
        /// <summary>Inverse of IfcIndexedTriangleTextureMap.MappedTo.</summary>
        public List<IfcIndexedTriangleTextureMap> mHasTextures = new List<IfcIndexedTriangleTextureMap>();
        public List<IfcIndexedTriangleTextureMap> HasTextures { get { return mHasTextures; } }
    }

    /// <summary>IFC4 only. Indices are 1-based.</summary>
    public partial class IfcTriangulatedFaceSet : IfcTessellatedFaceSet
    {
        internal IfcTriangulatedFaceSet() { }
        public IfcTriangulatedFaceSet(IfcCartesianPointList3D coordinates, bool closed, IEnumerable<Tuple<int, int, int>> coordIndex)
        {
            Coordinates = coordinates;
            Closed = closed;
            CoordIndex = coordIndex.ToList();
            coordinates.Database.appendObject(this);
        }
        public List<Tuple<int, int, int>> CoordIndex { get; set; } = new List<Tuple<int, int, int>>();
        List<List<int>> CoordIndexStep { set { CoordIndex = value.Select(t => Tuple.Create(t[0], t[1], t[2])).ToList(); } get { return CoordIndex.Select(t => new List<int> { t.Item1, t.Item2, t.Item3 }).ToList(); } }
        /// <summary>
        /// Normals and PnIndex are always written empty in this stub, unlike GeometryGym, which
        /// keeps both on a triangulated face set and writes them.
        /// </summary>
        protected internal override string[] StepAttributes(ReleaseVersion release) { return new[] { "Coordinates", "", "Closed", "CoordIndexStep", "" }; }
    }

    /// <summary>IFC4 only. Indices are 1-based.</summary>
    public partial class IfcPolygonalFaceSet : IfcTessellatedFaceSet
    {
        public List<IfcIndexedPolygonalFace> Faces { get; set; } = new List<IfcIndexedPolygonalFace>();
        /// <summary>
        /// PnIndex is always written empty in this stub, unlike GeometryGym, which keeps it on a
        /// polygonal face set and writes it.
        /// </summary>
        protected internal override string[] StepAttributes(ReleaseVersion release) { return new[] { "Coordinates", "Closed", "Faces", "" }; }
    }

    public partial class IfcIndexedPolygonalFace : IfcRepresentationItem
    {
        public List<int> CoordIndex { get; set; } = new List<int>();
        protected internal override string[] StepAttributes(ReleaseVersion release) { return new[] { "CoordIndex" }; }
    }

    public partial class IfcIndexedPolygonalFaceWithVoids : IfcIndexedPolygonalFace
    {
        List<List<int>> mInnerCoordIndices = new List<List<int>>();
        public IEnumerable<ReadOnlyCollection<int>> InnerCoordIndices { get { return mInnerCoordIndices.Select(l => l.AsReadOnly()); } }
        protected internal override string[] StepAttributes(ReleaseVersion release) { return new[] { "CoordIndex", "mInnerCoordIndices" }; }
    }

    public partial class IfcBooleanResult : IfcBooleanOperand
    {
        public IfcBooleanOperator Operator { get; set; }
        public IfcBooleanOperand FirstOperand { get; set; }
        public IfcBooleanOperand SecondOperand { get; set; }
        protected internal override string[] StepAttributes(ReleaseVersion release) { return new[] { "Operator", "FirstOperand", "SecondOperand" }; }
    }

    /// <summary>Read only; handled as a boolean result.</summary>
    public partial class IfcBooleanClippingResult : IfcBooleanResult { }

    public partial class IfcHalfSpaceSolid : IfcBooleanOperand
    {
        public IfcSurface BaseSurface { get; set; }
        public bool AgreementFlag { get; set; }
        protected internal override string[] StepAttributes(ReleaseVersion release) { return new[] { "BaseSurface", "AgreementFlag" }; }
    }

    public partial class IfcPolygonalBoundedHalfSpace : IfcHalfSpaceSolid
    {
        public IfcAxis2Placement3D Position { get; set; }
        public IfcBoundedCurve PolygonalBoundary { get; set; }
        protected internal override string[] StepAttributes(ReleaseVersion release) { return new[] { "BaseSurface", "AgreementFlag", "Position", "PolygonalBoundary" }; }
    }

    public partial class IfcCsgSolid : IfcBooleanOperand
    {
        /// <summary>A boolean result or a CSG primitive.</summary>
        public IfcBooleanOperand TreeRootExpression { get; set; }
        protected internal override string[] StepAttributes(ReleaseVersion release) { return new[] { "TreeRootExpression" }; }
    }

    public abstract partial class IfcCsgPrimitive3D : IfcBooleanOperand
    {
        public IfcAxis2Placement3D Position { get; set; }
    }

    public partial class IfcBlock : IfcCsgPrimitive3D
    {
        public double XLength { get; set; }
        public double YLength { get; set; }
        public double ZLength { get; set; }
        protected internal override string[] StepAttributes(ReleaseVersion release) { return new[] { "Position", "XLength", "YLength", "ZLength" }; }
    }

    public partial class IfcRectangularPyramid : IfcCsgPrimitive3D
    {
        public double XLength { get; set; }
        public double YLength { get; set; }
        public double Height { get; set; }
        protected internal override string[] StepAttributes(ReleaseVersion release) { return new[] { "Position", "XLength", "YLength", "Height" }; }
    }

    public partial class IfcRightCircularCone : IfcCsgPrimitive3D
    {
        public double mHeight, mBottomRadius;
        protected internal override string[] StepAttributes(ReleaseVersion release) { return new[] { "Position", "mHeight", "mBottomRadius" }; }
    }

    public partial class IfcRightCircularCylinder : IfcCsgPrimitive3D
    {
        public double mHeight, mRadius;
        protected internal override string[] StepAttributes(ReleaseVersion release) { return new[] { "Position", "mHeight", "mRadius" }; }
    }

    public partial class IfcSphere : IfcCsgPrimitive3D
    {
        public double mRadius;
        protected internal override string[] StepAttributes(ReleaseVersion release) { return new[] { "Position", "mRadius" }; }
    }

    public abstract partial class IfcSurface : IfcRepresentationItem, IfcGeometricSetSelect { }

    public partial class IfcPlane : IfcSurface
    {
        public IfcAxis2Placement3D Position { get; set; }
        protected internal override string[] StepAttributes(ReleaseVersion release) { return new[] { "Position" }; }
    }

    public abstract partial class IfcSweptSurface : IfcSurface
    {
        public IfcProfileDef SweptCurve { get; set; }
        public IfcAxis2Placement3D Position { get; set; }
    }

    public partial class IfcSurfaceOfLinearExtrusion : IfcSweptSurface
    {
        public IfcDirection ExtrudedDirection { get; set; }
        public double mDepth;
        protected internal override string[] StepAttributes(ReleaseVersion release) { return new[] { "SweptCurve", "Position", "ExtrudedDirection", "mDepth" }; }
    }

    public partial class IfcSurfaceOfRevolution : IfcSweptSurface
    {
        public IfcAxis1Placement AxisPosition { get; set; }
        protected internal override string[] StepAttributes(ReleaseVersion release) { return new[] { "SweptCurve", "Position", "AxisPosition" }; }
    }
}
