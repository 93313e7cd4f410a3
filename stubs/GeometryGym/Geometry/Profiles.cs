// Replacement of the IFC toolkit: profile definitions (arbitrary, parameterized, composite). Own code written from the callers in vdIFC; see README.
using System.Collections.Generic;

namespace GeometryGym.Ifc
{
    /// <summary>Profile type and name are not kept: written AREA and $.</summary>
    public abstract partial class IfcProfileDef : BaseClassIfc { }

    public partial class IfcArbitraryClosedProfileDef : IfcProfileDef
    {
        public IfcBoundedCurve OuterCurve { get; set; }
        protected internal override string[] StepAttributes(ReleaseVersion release) { return new[] { ".AREA.", "", "OuterCurve" }; }
    }

    public partial class IfcArbitraryProfileDefWithVoids : IfcArbitraryClosedProfileDef
    {
        public List<IfcCurve> InnerCurves { get; set; } = new List<IfcCurve>();
        protected internal override string[] StepAttributes(ReleaseVersion release) { return new[] { ".AREA.", "", "OuterCurve", "InnerCurves" }; }
    }

    public partial class IfcCompositeProfileDef : IfcProfileDef
    {
        public List<IfcProfileDef> Profiles { get; set; } = new List<IfcProfileDef>();
        /// <summary>
        /// The empty last name is Label, which this stub does not keep, unlike the library.
        /// </summary>
        protected internal override string[] StepAttributes(ReleaseVersion release) { return new[] { ".AREA.", "", "Profiles", "" }; }
    }

    /// <summary>Optional dimensions are NaN when not given. Position is null when not given (IFC4).</summary>
    public abstract partial class IfcParameterizedProfileDef : IfcProfileDef
    {
        public IfcAxis2Placement2D Position { get; set; }
        /// <summary>The attributes of IfcParameterizedProfileDef, which every subtype extends.</summary>
        protected static readonly string[] Inherited = { ".AREA.", "", "Position" };
    }

    public partial class IfcRectangleProfileDef : IfcParameterizedProfileDef
    {
        public double XDim { get; set; }
        public double YDim { get; set; }
        protected internal override string[] StepAttributes(ReleaseVersion release) { return Extend(Inherited, "XDim", "YDim"); }
    }

    public partial class IfcRectangleHollowProfileDef : IfcRectangleProfileDef
    {
        public double WallThickness { get; set; }
        public double InnerFilletRadius { get; set; } = double.NaN;
        public double OuterFilletRadius { get; set; } = double.NaN;
        protected internal override string[] StepAttributes(ReleaseVersion release) { return Extend(Inherited, "XDim", "YDim", "WallThickness", "InnerFilletRadius", "OuterFilletRadius"); }
    }

    public partial class IfcRoundedRectangleProfileDef : IfcRectangleProfileDef
    {
        public double RoundingRadius { get; set; }
        protected internal override string[] StepAttributes(ReleaseVersion release) { return Extend(Inherited, "XDim", "YDim", "RoundingRadius"); }
    }

    public partial class IfcCircleProfileDef : IfcParameterizedProfileDef
    {
        public double Radius { get; set; }
        protected internal override string[] StepAttributes(ReleaseVersion release) { return Extend(Inherited, "Radius"); }
    }

    public partial class IfcCircleHollowProfileDef : IfcCircleProfileDef
    {
        public double WallThickness { get; set; }
        protected internal override string[] StepAttributes(ReleaseVersion release) { return Extend(Inherited, "Radius", "WallThickness"); }
    }

    public partial class IfcEllipseProfileDef : IfcParameterizedProfileDef
    {
        public double mSemiAxis1, mSemiAxis2;
        protected internal override string[] StepAttributes(ReleaseVersion release) { return Extend(Inherited, "mSemiAxis1", "mSemiAxis2"); }
    }

    public partial class IfcIShapeProfileDef : IfcParameterizedProfileDef
    {
        public double OverallWidth { get; set; }
        public double OverallDepth { get; set; }
        public double WebThickness { get; set; }
        public double FlangeThickness { get; set; }
        public double FilletRadius { get; set; } = double.NaN;
        protected internal override string[] StepAttributes(ReleaseVersion release)
        {
            // For IFC4 the two empty names are FlangeEdgeRadius and FlangeSlope, which this stub
            // does not keep, unlike the library.
            return release == ReleaseVersion.IFC2x3 ? Extend(Inherited, "OverallWidth", "OverallDepth", "WebThickness", "FlangeThickness", "FilletRadius")
                : Extend(Inherited, "OverallWidth", "OverallDepth", "WebThickness", "FlangeThickness", "FilletRadius", "", "");
        }
    }

    public partial class IfcLShapeProfileDef : IfcParameterizedProfileDef
    {
        public double Depth { get; set; }
        public double Width { get; set; } = double.NaN;
        public double Thickness { get; set; }
        public double FilletRadius { get; set; } = double.NaN;
        public double EdgeRadius { get; set; } = double.NaN;
        public double LegSlope { get; set; } = double.NaN;
        protected internal override string[] StepAttributes(ReleaseVersion release)
        {
            // For IFC2x3 the two empty names are CentreOfGravityInX and CentreOfGravityInY, which
            // IFC4 drops; they are not kept here.
            return release == ReleaseVersion.IFC2x3 ? Extend(Inherited, "Depth", "Width", "Thickness", "FilletRadius", "EdgeRadius", "LegSlope", "", "")
                : Extend(Inherited, "Depth", "Width", "Thickness", "FilletRadius", "EdgeRadius", "LegSlope");
        }
    }

    public partial class IfcTShapeProfileDef : IfcParameterizedProfileDef
    {
        public double Depth { get; set; }
        public double FlangeWidth { get; set; }
        public double WebThickness { get; set; }
        public double FlangeThickness { get; set; }
        public double FilletRadius { get; set; } = double.NaN;
        public double FlangeEdgeRadius { get; set; } = double.NaN;
        public double WebEdgeRadius { get; set; } = double.NaN;
        public double WebSlope { get; set; } = double.NaN;
        protected internal override string[] StepAttributes(ReleaseVersion release)
        {
            // The first empty name in both releases is FlangeSlope, which this stub does not keep,
            // unlike the library; the second one for IFC2x3 is CentreOfGravityInY.
            return release == ReleaseVersion.IFC2x3 ? Extend(Inherited, "Depth", "FlangeWidth", "WebThickness", "FlangeThickness", "FilletRadius", "FlangeEdgeRadius", "WebEdgeRadius", "WebSlope", "", "")
                : Extend(Inherited, "Depth", "FlangeWidth", "WebThickness", "FlangeThickness", "FilletRadius", "FlangeEdgeRadius", "WebEdgeRadius", "WebSlope", "");
        }
    }

    public partial class IfcUShapeProfileDef : IfcParameterizedProfileDef
    {
        public double Depth { get; set; }
        public double FlangeWidth { get; set; }
        public double WebThickness { get; set; }
        public double FlangeThickness { get; set; }
        public double FilletRadius { get; set; } = double.NaN;
        public double EdgeRadius { get; set; } = double.NaN;
        public double FlangeSlope { get; set; } = double.NaN;
        protected internal override string[] StepAttributes(ReleaseVersion release)
        {
            // The empty name for IFC2x3 is CentreOfGravityInX, which IFC4 drops; it is not kept
            // here.
            return release == ReleaseVersion.IFC2x3 ? Extend(Inherited, "Depth", "FlangeWidth", "WebThickness", "FlangeThickness", "FilletRadius", "EdgeRadius", "FlangeSlope", "")
                : Extend(Inherited, "Depth", "FlangeWidth", "WebThickness", "FlangeThickness", "FilletRadius", "EdgeRadius", "FlangeSlope");
        }
    }

    public partial class IfcZShapeProfileDef : IfcParameterizedProfileDef
    {
        public double mDepth, mFlangeWidth, mWebThickness, mFlangeThickness, mFilletRadius = double.NaN, mEdgeRadius = double.NaN;
        protected internal override string[] StepAttributes(ReleaseVersion release) { return Extend(Inherited, "mDepth", "mFlangeWidth", "mWebThickness", "mFlangeThickness", "mFilletRadius", "mEdgeRadius"); }
    }

    public partial class IfcCShapeProfileDef : IfcParameterizedProfileDef
    {
        public double Depth { get; set; }
        public double Width { get; set; }
        public double WallThickness { get; set; }
        public double Girth { get; set; }
        public double InternalFilletRadius { get; set; } = double.NaN;
        protected internal override string[] StepAttributes(ReleaseVersion release)
        {
            // The empty name for IFC2x3 is CentreOfGravityInX, which IFC4 drops; it is not kept
            // here.
            return release == ReleaseVersion.IFC2x3 ? Extend(Inherited, "Depth", "Width", "WallThickness", "Girth", "InternalFilletRadius", "")
                : Extend(Inherited, "Depth", "Width", "WallThickness", "Girth", "InternalFilletRadius");
        }
    }

    public partial class IfcTrapeziumProfileDef : IfcParameterizedProfileDef
    {
        public double mBottomXDim, mTopXDim, mYDim, mTopXOffset;
        protected internal override string[] StepAttributes(ReleaseVersion release) { return Extend(Inherited, "mBottomXDim", "mTopXDim", "mYDim", "mTopXOffset"); }
    }
}
