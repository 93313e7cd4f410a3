// Stand-in of the CAD host: the draw elements grHatch and grPLine. Not the host itself; see README.
using System;
using VectorDraw.Generics;
using VectorDraw.Geometry;
using VectorDraw.Geometry.GpcWrapper;
using VectorDraw.Render;

namespace VectorDraw.DrawElements
{
    /// <summary>A polyline element.</summary>
    public partial class grPLine
    {
        public gPoints Points { get; } = new gPoints();
    }

    /// <summary>A filled area: contours (Childs) combined by operationFlag, in the XY plane.</summary>
    public partial class grHatch
    {
        public vdArray<grPLine> Childs { get; } = new vdArray<grPLine>();
        public vdArray<ClippingOperation> operationFlag { get; } = new vdArray<ClippingOperation>();

        /// <summary>Triangulates the area with PolygonClipper and draws the triangles as faces at the z of the first contour point.</summary>
        public void Draw(vdRender render)
        {
            vdArray<gPoints> contours = new vdArray<gPoints>();
            foreach (grPLine p in Childs)
                contours.Add(p.Points);
            ClippingPolyFace pf = PolygonClipper.getCountoursPolyface(contours, operationFlag);
            if (pf == null || contours.Count == 0 || contours[0].Count == 0)
                return;
            double z = contours[0][0].z;
            gPoint[] v = new gPoint[4];
            for (int i = 0; i + 4 < pf.facelist.Count; i += 5)
            {
                for (int k = 0; k < 4; k++)
                {
                    gPoint p = pf.vertices[Math.Abs(pf.facelist[i + k]) - 1];
                    v[k] = new gPoint(p.x, p.y, z);
                }
                render.DrawFace4(this, v[0], v[1], v[2], v[3], pf.facelist[i] > 0, pf.facelist[i + 1] > 0, pf.facelist[i + 2] > 0, pf.facelist[i + 3] > 0);
            }
        }
    }
}
