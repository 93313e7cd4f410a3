// Stand-in of the CAD host: mesh booleans and slicing of VectorDraw.SolidModel. Plain: a boolean gives a copy of the first solid, uncut, and slicing leaves the mesh as it is. Not the host itself; see README.
using VectorDraw.Geometry;
using VectorDraw.Professional.Utilities;
using VectorDraw.Professional.vdFigures;

namespace VectorDraw.SolidModel
{
    public static partial class ClippingOperations
    {
        public const double DefaultEquality = 1e-6;

        /// <summary>Plain: the mesh is not cut by the plane through origin with normal direction; true.</summary>
        public static bool Slice(vdPolyface polyface, gPoint origin, Vector direction, bool createCoverFaces, ProgressMeter meter, double equality, vdPolyface otherPart, bool keepFront)
        {
            return true;
        }
        /// <summary>Plain: result gets a copy of the mesh of a (b and the operation are not applied); true.</summary>
        public static bool Combine(vdPolyface result, vdPolyface a, vdPolyface b, BooleanOperation operation, ProgressMeter meter, double equality, bool openResult)
        {
            result.VertexList = (gPoints)a.VertexList.Clone();
            result.FaceList = new Int32Array(a.FaceList);
            result.TexCoords = a.TexCoords == null ? null : new DoubleArray(a.TexCoords);
            result.Update();
            return true;
        }
    }
}
