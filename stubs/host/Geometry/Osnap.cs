// Stand-in of the CAD host: object-snap types (OsnapMode, OsnapPoint, OsnapPoints) and ISectionClips. Not the host itself; see README.
using System;
using VectorDraw.Generics;

namespace VectorDraw.Geometry
{
    [Flags]
    public enum OsnapMode
    {
        None = 0,
        PerpOn = 0x20,
        NearOn = 0x1000,
    }

    /// <summary>A snap point found on a figure.</summary>
    public partial class OsnapPoint : gPoint
    {
        /// <summary>The snap at p (plain: only the point is kept).</summary>
        public OsnapPoint(gPoint p, OsnapMode mode, Matrix object2view, Matrix view2object, PointCoordSystem coordSystem, object figure, object view) : base(p)
        {
        }
        public enum PointCoordSystem
        {
            WorldCs,
            ECS,
        }
    }

    /// <summary>The snap points collected for one pick.</summary>
    public partial class OsnapPoints : vdArray<OsnapPoint>
    {
        /// <summary>The view that asks for the snaps.</summary>
        public object RenderingObject { get; }
    }

    /// <summary>The section clips a render applies.</summary>
    public partial interface ISectionClips
    {
    }
}
