/*
 * Converts VectorDraw points, vectors and matrix frames into new IFC geometry entities, each
 * created in the given database.
 */
using GeometryGym.Ifc;
using VectorDraw.Geometry;

namespace vdIFC
{
    internal static class UtilsForSave
    {
        internal static IfcCartesianPoint getPoint(gPoint pt, DatabaseIfc db) { return new IfcCartesianPoint(db, pt.x, pt.y, pt.z); }
        internal static IfcDirection getVector(Vector v, DatabaseIfc db) { return new IfcDirection(db, v.x, v.y, v.z); }
        /// <summary>
        /// Matrix offset becomes the origin, Zdir the axis and Xdir the reference direction; keep
        /// this argument order.
        /// </summary>
        internal static IfcAxis2Placement3D getMatrixAxisPlacement3D(Matrix m, DatabaseIfc db) { return new IfcAxis2Placement3D(getPoint(m.Offset, db), getVector(m.Zdir, db), getVector(m.Xdir, db)); }
    }

 
}
