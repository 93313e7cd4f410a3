/*
 * Exports drawn VectorDraw geometry to an IFC database through a renderer whose draw calls record
 * geometry instead of rasterizing it. Each primitive (polyface, face, solid polygon, polyline,
 * image) goes into a bucket chosen by the current pen style and layer. The buckets live in a
 * dictionary on top of a stack, so StartRepresentation must push one before anything is drawn.
 * EndRepresentation pops it and turns every bucket into styled IFC representation items under one
 * shape representation. On the first insert of a block, its entities are drawn into a fresh
 * dictionary and cached as a representation map, and each insert then adds a mapped item placed by
 * its own transform. Textures are built once per image binding and reused, and the export curve
 * resolution is swapped in for the draw and restored afterwards.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Collections;
using VectorDraw.Render;
using VectorDraw.Geometry;
using VectorDraw.Serialize;
using VectorDraw.Professional.vdCollections;
using VectorDraw.Professional.vdFigures;
using VectorDraw.Professional.vdPrimaries;
namespace vdIFC
{
    /// <summary>
    /// Renderer subclass whose overrides capture geometry for IFC instead of drawing it; the
    /// drawing it records must be bracketed by StartRepresentation and EndRepresentation.
    /// </summary>
    class ifcrender : VectorDraw.Render.vdRender
    {
        /// <summary>
        /// Draws a collection of figures through the given render and returns the render's draw
        /// status. When blending is on and no display list is being built, figures come in z-order
        /// from getSortedZorder and each is drawn twice: once in blend mode, then again normally.
        /// Null and invisible figures are skipped. For this class IsBoundaryClip always returns
        /// true, so no figure is dropped by its bounding box.
        /// </summary>
        static public vdRender.DrawStatus DrawEntities(vdEntities entities, vdRender render)
        {
            bool show_progress = render.CanUseProgressMeter;
            VectorDraw.Professional.Utilities.ProgressMeter progress = null;
            // The meter is only taken when the render allows it, and every later progress call
            // checks it for null.
            if (show_progress) progress = render.GlobalProperties.MeterProgress;
            int Count = entities.Count;
            IEnumerable container = entities;
            bool useblendsort = false;
            if (render.IsBlendingOn && !render.IsCreatingList)
            {
                container = vdEntities.getSortedZorder(render, entities.ArrayItems);
                useblendsort = true;
            }
            if (progress != null)
                progress.start("Drawing Entities", Count);

            foreach (vdFigure figure in container)
            {
                if (progress != null) progress.Progress();

                // A waiting message ends the loop and leaves the remaining figures undrawn; the
                // progress meter is still stopped below.
                if (!render.IsMessageQueEmpty()) break;
                if (figure != null && figure.IsVisible())
                    if (render.IsBoundaryClip(figure.BoundingBox))
                    {
                        // The blend-mode pass does not replace the ordinary draw that follows;
                        // both run for the same figure.
                        if (useblendsort)
                        {
                            render.SetBlendDrawMode(true);
                            figure.Draw(render);
                            render.SetBlendDrawMode(false);
                        }
                        figure.Draw(render);
                    }
            }
            if (progress != null) progress.stop();

            return render.StatusDraw;
        }
        /// <summary>
        /// Stack of bucket dictionaries, one per open representation. getcurrentkey always writes
        /// to the top one, so nested block drawing keeps its geometry apart from the enclosing
        /// representation.
        /// </summary>
        System.Collections.Generic.Stack<System.Collections.Generic.Dictionary<int, ifcstyleprops>> stylesdict_stack = new System.Collections.Generic.Stack<System.Collections.Generic.Dictionary<int, ifcstyleprops>>();
        /// <summary>
        /// Representation map for each block, filled on the block's first insert. A null value
        /// marks a block that produced no geometry and keeps it from being drawn again.
        /// </summary>
        System.Collections.Generic.Dictionary<vdBlock, GeometryGym.Ifc.IfcRepresentationMap> blocks = new System.Collections.Generic.Dictionary<vdBlock, GeometryGym.Ifc.IfcRepresentationMap>();
        /// <summary>
        /// One surface texture per image binding, shared by every bucket that uses that binding.
        /// </summary>
        System.Collections.Generic.Dictionary<ImageBind, GeometryGym.Ifc.IfcSurfaceTexture> textures = new System.Collections.Generic.Dictionary<ImageBind, GeometryGym.Ifc.IfcSurfaceTexture>();
        /// <summary>
        /// Profile points with a placement matrix and an extrusion depth. The points stay in local
        /// coordinates, and the matrix becomes the solid's position.
        /// </summary>
        private class extrudedpline
        {
            public Matrix m;
            public gPoints pts;
            public double thickness;
        }
        /// <summary>
        /// Polygon vertices with the matrix that was current when they were drawn; the transform is
        /// applied at export time.
        /// </summary>
        private class solidpolygon
        {
            public Matrix m;
            public gPoints pts;
        }
        /// <summary>
        /// Polyface data as received, with the matrix current at draw time. facelist holds five
        /// integers per face, of which the first four are vertex indices; texcoords, when present,
        /// holds eight doubles per face.
        /// </summary>
        private class polyface
        {
            public Matrix m;
            public gPoints vertexlist;
            public Int32Array facelist;
            public DoubleArray texcoords;
        }
        /// <summary>
        /// Polyline points with the matrix current at draw time.
        /// </summary>
        private class pline
        {
            public Matrix m;
            public gPoints pts;
        }
        /// <summary>
        /// Bucket of geometry that shares one pen style and layer. The draw overrides fill its
        /// lists, and getrepresentation converts them to IFC items. When it is built with a ready
        /// representation list (the block insert case), that list is returned unchanged and the
        /// geometry lists are ignored.
        /// </summary>
        private class ifcstyleprops
        {
            GeometryGym.Ifc.DatabaseIfc m_ifcdb;
            public System.Collections.Generic.List<GeometryGym.Ifc.IfcRepresentationItem> representation;
            IgrLayer vdlayer;
            vdGdiPenStyle penstyle;
            public VectorDraw.Generics.vdArray<extrudedpline> extrudedplines = new VectorDraw.Generics.vdArray<extrudedpline>();
            public VectorDraw.Generics.vdArray<solidpolygon> solidpolygons = new VectorDraw.Generics.vdArray<solidpolygon>();
            public VectorDraw.Generics.vdArray<polyface> polyfaces = new VectorDraw.Generics.vdArray<polyface>();
            /// <summary>
            /// Triangles already transformed by DrawFace4, three points each.
            /// </summary>
            public VectorDraw.Generics.vdArray<gPoints> faces = new VectorDraw.Generics.vdArray<gPoints>();
            public VectorDraw.Generics.vdArray<pline> plines = new VectorDraw.Generics.vdArray<pline>();
            public ifcstyleprops(GeometryGym.Ifc.DatabaseIfc db, IgrLayer layer, vdGdiPenStyle pstyle, System.Collections.Generic.List<GeometryGym.Ifc.IfcRepresentationItem> _representation)
            {
                m_ifcdb = db;
                vdlayer = layer;
                penstyle = pstyle;
                representation = _representation;
            }
            /// <summary>
            /// Falls back to "default" when no layer is attached; PopDrawFigureList uses the same
            /// fallback for inserts.
            /// </summary>
            string LayerName
            {
                get
                {
                    if (vdlayer != null)
                        return vdlayer.Name;
                    return "default";
                }
            }
            /// <summary>
            /// Converts the pen's 0–255 alpha into IFC transparency, where 0 is opaque: alpha 255
            /// gives 0, alpha 51 gives 0.8 and alpha 0 gives 1. Without a pen style the result is
            /// 0.
            /// </summary>
            public double Transparency
            {
                get
                {
                    if (penstyle != null)
                        return 1 - (penstyle.AlphaBlending / 255.0);
                    return 0;
                }
            }
            /// <summary>
            /// Pen colour, or the palette foreground when the bucket has no pen style.
            /// </summary>
            public Color color(vdRender render)
            {
                if (penstyle != null)
                {
                    return penstyle.color;
                }
                return render.Palette.Forground;
            }
            /// <summary>
            /// Returns the bucket for the render's current pen style and layer from the top
            /// dictionary, creating it on first use. The key is the pen style hash; when a layer
            /// exists, it is multiplied by 17 and the layer hash is added. Peek throws on an empty
            /// stack, so StartRepresentation must have run before any draw call reaches here.
            /// </summary>
            static public ifcstyleprops getcurrentkey(ifcrender render)
            {
                IgrLayer vdlayer = render.getCurrentLayer();
                int key = render.PenStyle.GetHashCode();
                if (vdlayer != null)
                    key = key * 17 + vdlayer.GetHashCode();
                System.Collections.Generic.Dictionary<int, ifcstyleprops> currentstyledict = render.stylesdict_stack.Peek();
                if (currentstyledict.ContainsKey(key))
                    return currentstyledict[key];
                ifcstyleprops cur = new ifcstyleprops(render.m_ifcdb, vdlayer, render.PenStyle, null);
                currentstyledict.Add(key, cur);
                return cur;
            }
            /// <summary>
            /// Makes one extruded area solid per entry. The points form a closed polyline profile,
            /// the matrix becomes the 3D axis placement, and the profile is swept along local +Z by
            /// thickness. An exception ends the loop silently and keeps the solids already added.
            /// </summary>
            void get_extrudedplines(System.Collections.Generic.List<GeometryGym.Ifc.IfcRepresentationItem> ritems, ifcrender ifcrend)
            {
                if (extrudedplines.Count == 0)
                    return;
                try
                {
                    for (int i = 0; i < extrudedplines.Count; i++)
                    {
                        var w = extrudedplines[i];
                        // Points are left untransformed here because the matrix reaches the solid
                        // through its Position.
                        System.Collections.Generic.List<System.Tuple<double, double, double>> pLines = new System.Collections.Generic.List<System.Tuple<double, double, double>>();
                        for (int j = 0; j < w.pts.Count; j++)
                        {
                            var p = w.pts[j];
                            pLines.Add(System.Tuple.Create(p.x, p.y, p.z));
                        }
                        var wall_profile = new GeometryGym.Ifc.IfcPolyline(m_ifcdb, pLines);
                        var profileDef = new GeometryGym.Ifc.IfcArbitraryClosedProfileDef();
                        m_ifcdb.appendObject(profileDef);
                        profileDef.OuterCurve = wall_profile;
                        var ifcmatrix = UtilsForSave.getMatrixAxisPlacement3D(w.m, m_ifcdb);
                        GeometryGym.Ifc.IfcExtrudedAreaSolid body = new GeometryGym.Ifc.IfcExtrudedAreaSolid();
                        m_ifcdb.appendObject(body);
                        body.Depth = w.thickness;
                        body.ExtrudedDirection = new GeometryGym.Ifc.IfcDirection(m_ifcdb, 0, 0, 1);
                        body.Position = ifcmatrix;
                        body.SweptArea = profileDef;
                        ritems.Add(body);
                    }
                }
                catch
                {
                }
            }
            /// <summary>
            /// Turns each solid polygon into a faceted brep whose closed shell holds a single face
            /// bounded by the transformed vertices. A failure ends the loop silently and keeps
            /// earlier items.
            /// </summary>
            void get_solidpolygon(System.Collections.Generic.List<GeometryGym.Ifc.IfcRepresentationItem> ritems, ifcrender ifcrend)
            {
                if (solidpolygons.Count == 0)
                    return;
                try
                {
                    for (int i = 0; i < solidpolygons.Count; i++)
                    {
                        var w = solidpolygons[i];
                        System.Collections.Generic.List<GeometryGym.Ifc.IfcCartesianPoint> pList = new System.Collections.Generic.List<GeometryGym.Ifc.IfcCartesianPoint>();
                        for (int j = 0; j < w.pts.Count; j++)
                        {
                            var p = w.m.Transform(w.pts[j]);
                            pList.Add(new GeometryGym.Ifc.IfcCartesianPoint(m_ifcdb, p.x, p.y, p.z));
                        }
                        var face = new GeometryGym.Ifc.IfcFace(new GeometryGym.Ifc.IfcFaceOuterBound(new GeometryGym.Ifc.IfcPolyloop(pList), true));
                        var facetedBrep = new GeometryGym.Ifc.IfcFacetedBrep(new GeometryGym.Ifc.IfcClosedShell(new System.Collections.Generic.List<GeometryGym.Ifc.IfcFace>() { face }));
                        ritems.Add(facetedBrep);
                    }
                }
                catch
                {
                }
            }
            /// <summary>
            /// Each polyline becomes an IfcPolyline through its transformed points. Like the other
            /// converters, it stops silently on an exception.
            /// </summary>
            void get_plines(System.Collections.Generic.List<GeometryGym.Ifc.IfcRepresentationItem> ritems, ifcrender ifcrend)
            {
                if (plines.Count == 0)
                    return;
                try
                {
                    for (int i = 0; i < plines.Count; i++)
                    {
                        var w = plines[i];
                        System.Collections.Generic.List<GeometryGym.Ifc.IfcCartesianPoint> pList = new System.Collections.Generic.List<GeometryGym.Ifc.IfcCartesianPoint>();
                        for (int j = 0; j < w.pts.Count; j++)
                        {
                            var p = w.m.Transform(w.pts[j]);
                            pList.Add(new GeometryGym.Ifc.IfcCartesianPoint(m_ifcdb, p.x, p.y, p.z));
                        }
                        var polyline = new GeometryGym.Ifc.IfcPolyline(pList);
                        ritems.Add(polyline);
                    }
                }
                catch
                {
                }
            }
            /// <summary>
            /// Groups the stored triangles into items of at most 100 faces each, as faceted breps
            /// or triangulated face sets depending on the export setting. For 250 faces this gives
            /// items of 100, 100 and 50.
            /// </summary>
            void get_faces(System.Collections.Generic.List<GeometryGym.Ifc.IfcRepresentationItem> ritems, ifcrender ifcrend)
            {
                if (faces.Count == 0)
                    return;
                try
                {
                    int chunk = 100;
                    // pos counts faces not yet written. The inner loop walks every remaining face
                    // and brings pos to zero, so the do-while body runs once.
                    int pos = faces.Count;
                    do
                    {
                        if (ifcrend.mexportprops.IFCPolyFaceType == IFCPolyFaceTypeEnum.IfcFacetedBrep)
                        {
                            System.Collections.Generic.List<GeometryGym.Ifc.IfcFace> fList = new System.Collections.Generic.List<GeometryGym.Ifc.IfcFace>();
                            for (int i = faces.Count - pos; i < faces.Count; i++)
                            {
                                var w = faces[i];
                                System.Collections.Generic.List<GeometryGym.Ifc.IfcCartesianPoint> pList = new System.Collections.Generic.List<GeometryGym.Ifc.IfcCartesianPoint>();
                                for (int j = 0; j < w.Count; j++)
                                {
                                    pList.Add(new GeometryGym.Ifc.IfcCartesianPoint(m_ifcdb, w[j].x, w[j].y, w[j].z));
                                }
                                fList.Add(new GeometryGym.Ifc.IfcFace(new GeometryGym.Ifc.IfcFaceOuterBound(new GeometryGym.Ifc.IfcPolyloop(pList), true)));
                                pos--;
                                // A full chunk becomes its own closed shell, and a new face list
                                // is started.
                                if (fList.Count >= chunk)
                                {
                                    ritems.Add(new GeometryGym.Ifc.IfcFacetedBrep(new GeometryGym.Ifc.IfcClosedShell(fList)));
                                    fList = new System.Collections.Generic.List<GeometryGym.Ifc.IfcFace>();
                                }
                            }
                            if (fList.Count > 0)
                            {
                                ritems.Add(new GeometryGym.Ifc.IfcFacetedBrep(new GeometryGym.Ifc.IfcClosedShell(fList)));
                            }
                        }
                        else
                        {
                            System.Collections.Generic.List<System.Tuple<double, double, double>> pList = new System.Collections.Generic.List<System.Tuple<double, double, double>>();
                            System.Collections.Generic.List<System.Tuple<int, int, int>> coordIndex = new System.Collections.Generic.List<System.Tuple<int, int, int>>();
                            int startIndex = 0;
                            for (int i = faces.Count - pos; i < faces.Count; i++)
                            {
                                var w = faces[i];
                                // Only the first three points are read; DrawFace4 stores
                                // triangles, so nothing is lost.
                                for (int j = 0; j < 3; j++)
                                {
                                    pList.Add(System.Tuple.Create(w[j].x, w[j].y, w[j].z));
                                }
                                // IFC coordinate indices are 1-based, and each chunk has its own
                                // point list, so indices restart per chunk. With startIndex 100,
                                // face i = 100 gets 1, 2, 3 and face 101 gets 4, 5, 6.
                                coordIndex.Add(System.Tuple.Create((i - startIndex) * 3 + 1, (i - startIndex) * 3 + 2, (i - startIndex) * 3 + 3));
                                pos--;
                                if (coordIndex.Count >= chunk)
                                {
                                    // Moving startIndex by the chunk size puts the next chunk's
                                    // first face back at index 1.
                                    startIndex += coordIndex.Count;
                                    ritems.Add(new GeometryGym.Ifc.IfcTriangulatedFaceSet(new GeometryGym.Ifc.IfcCartesianPointList3D(m_ifcdb, pList), true, coordIndex));
                                    pList = new System.Collections.Generic.List<System.Tuple<double, double, double>>();
                                    coordIndex = new System.Collections.Generic.List<System.Tuple<int, int, int>>();
                                }
                            }
                            // Faces left over after the last full chunk are flushed here. pList is
                            // empty only when the face count is an exact multiple of 100.
                            if (pList.Count > 0)
                            {
                                ritems.Add(new GeometryGym.Ifc.IfcTriangulatedFaceSet(new GeometryGym.Ifc.IfcCartesianPointList3D(m_ifcdb, pList), true, coordIndex));
                            }
                        }
                    } while (pos > 0);
                }
                catch
                {
                }
            }
            /// <summary>
            /// Converts each stored polyface according to the export setting. It makes either a
            /// faceted brep with one face per face record, or a triangulated face set that shares
            /// one point list and carries texture coordinates when present. Vertices are
            /// transformed by the matrix recorded at draw time.
            /// </summary>
            void get_polyfaces(System.Collections.Generic.List<GeometryGym.Ifc.IfcRepresentationItem> ritems, ifcrender ifcrend)
            {
                if (polyfaces.Count == 0)
                    return;
                try
                {
                    for (int i = 0; i < polyfaces.Count; i++)
                    {
                        var w = polyfaces[i];
                        if (ifcrend.mexportprops.IFCPolyFaceType == IFCPolyFaceTypeEnum.IfcFacetedBrep)
                        {
                            System.Collections.Generic.List<GeometryGym.Ifc.IfcFace> fList = new System.Collections.Generic.List<GeometryGym.Ifc.IfcFace>();
                            System.Collections.Generic.List<GeometryGym.Ifc.IfcCartesianPoint> pList = new System.Collections.Generic.List<GeometryGym.Ifc.IfcCartesianPoint>();
                            for (int j = 0; j < w.vertexlist.Count; j++)
                            {
                                var p = w.m.Transform(w.vertexlist[j]);
                                pList.Add(new GeometryGym.Ifc.IfcCartesianPoint(m_ifcdb, p.x, p.y, p.z));
                            }
                            // Face records are five integers wide; the fifth is not read here.
                            for (int j = 0; j < w.facelist.Count; j += 5)
                            {
                                System.Collections.Generic.List<GeometryGym.Ifc.IfcFaceBound> boundsList = new System.Collections.Generic.List<GeometryGym.Ifc.IfcFaceBound>();
                                System.Collections.Generic.List<GeometryGym.Ifc.IfcCartesianPoint> loopPoints = new System.Collections.Generic.List<GeometryGym.Ifc.IfcCartesianPoint>();
                                // Indices are 1-based and may be negative, so the sign is dropped
                                // and one is subtracted to index pList.
                                int f1 = Math.Abs(w.facelist[j]) - 1;
                                int f2 = Math.Abs(w.facelist[j + 1]) - 1;
                                int f3 = Math.Abs(w.facelist[j + 2]) - 1;
                                int f4 = Math.Abs(w.facelist[j + 3]) - 1;
                                loopPoints.Add(pList[f1]);
                                loopPoints.Add(pList[f2]);
                                loopPoints.Add(pList[f3]);
                                // When the fourth index repeats the third or the first, the record
                                // is a triangle and the loop keeps three points.
                                if (f4 != f3 && f4 != f1)
                                {
                                    loopPoints.Add(pList[f4]);
                                }
                                var p = new GeometryGym.Ifc.IfcPolyloop(loopPoints);
                                boundsList.Add(new GeometryGym.Ifc.IfcFaceOuterBound(p, true));
                                var face = new GeometryGym.Ifc.IfcFace(boundsList);
                                fList.Add(face);
                            }
                            var facetedBrep = new GeometryGym.Ifc.IfcFacetedBrep(new GeometryGym.Ifc.IfcClosedShell(fList));
                            ritems.Add(facetedBrep);
                        }
                        else
                        {
                            System.Collections.Generic.List<System.Tuple<double, double, double>> pList = new System.Collections.Generic.List<System.Tuple<double, double, double>>();
                            for (int j = 0; j < w.vertexlist.Count; j++)
                            {
                                var p = w.m.Transform(w.vertexlist[j]);
                                pList.Add(System.Tuple.Create(p.x, p.y, p.z));
                            }
                            var cartesianPointList = new GeometryGym.Ifc.IfcCartesianPointList3D(m_ifcdb, pList);
                            System.Collections.Generic.List<System.Tuple<int, int, int>> coordIndex = new System.Collections.Generic.List<System.Tuple<int, int, int>>();
                            System.Collections.Generic.List<System.Tuple<double, double>> texcoords = new System.Collections.Generic.List<System.Tuple<double, double>>();
                            System.Collections.Generic.List<System.Tuple<int, int, int>> texcoordIndex = new System.Collections.Generic.List<System.Tuple<int, int, int>>();
                            for (int j = 0; j < w.facelist.Count; j += 5)
                            {
                                // Each face record owns eight texture doubles (four corners, u and
                                // v each), so the face number j / 5 times 8 gives the start. For
                                // example, j = 10 is face 2 and reads from 16.
                                int texindex = j / 5 * 4 * 2;
                                // There is no subtraction here because the triangulated face set
                                // takes 1-based indices, matching the stored values.
                                int f1 = Math.Abs(w.facelist[j]);
                                int f2 = Math.Abs(w.facelist[j + 1]);
                                int f3 = Math.Abs(w.facelist[j + 2]);
                                int f4 = Math.Abs(w.facelist[j + 3]);
                                // A quad is split into triangles f1-f2-f3 and f3-f4-f1. The second
                                // triangle is added only when the fourth index differs from the
                                // third and the first.
                                coordIndex.Add(System.Tuple.Create(f1, f2, f3));
                                if (w.texcoords != null)
                                {
                                    texcoords.Add(new System.Tuple<double, double>(w.texcoords[texindex], w.texcoords[texindex + 1]));
                                    texcoords.Add(new System.Tuple<double, double>(w.texcoords[texindex + 2], w.texcoords[texindex + 3]));
                                    texcoords.Add(new System.Tuple<double, double>(w.texcoords[texindex + 4], w.texcoords[texindex + 5]));
                                    // Texture coordinates are appended three per triangle, so
                                    // Count - 2 through Count are the 1-based positions of the
                                    // three just added. After the first triangle they are 1, 2, 3.
                                    texcoordIndex.Add(new System.Tuple<int, int, int>(texcoords.Count - 2, texcoords.Count - 1, texcoords.Count));
                                }
                                if (f4 != f3 && f4 != f1)
                                {
                                    coordIndex.Add(System.Tuple.Create(f3, f4, f1));
                                    if (w.texcoords != null)
                                    {
                                        // The corner texture values follow the second triangle's
                                        // vertex order: third, fourth, then first.
                                        texcoords.Add(new System.Tuple<double, double>(w.texcoords[texindex + 4], w.texcoords[texindex + 5]));
                                        texcoords.Add(new System.Tuple<double, double>(w.texcoords[texindex + 6], w.texcoords[texindex + 7]));
                                        texcoords.Add(new System.Tuple<double, double>(w.texcoords[texindex], w.texcoords[texindex + 1]));
                                        texcoordIndex.Add(new System.Tuple<int, int, int>(texcoords.Count - 2, texcoords.Count - 1, texcoords.Count));
                                    }
                                }
                            }
                            var tfs = new GeometryGym.Ifc.IfcTriangulatedFaceSet(cartesianPointList, true, coordIndex);
                            // The texture map links the index triples and the coordinate list to
                            // this face set, and the face set records it among its textures.
                            if (w.texcoords != null)
                            {
                                var texturemap = new GeometryGym.Ifc.IfcIndexedTriangleTextureMap();
                                m_ifcdb.appendObject(texturemap);
                                texturemap.mTexCoordList = texcoordIndex.ToArray();
                                texturemap.TexCoords = new GeometryGym.Ifc.IfcTextureVertexList(m_ifcdb, texcoords);
                                texturemap.MappedTo = tfs;
                                tfs.mHasTextures.Add(texturemap);
                            }
                            ritems.Add(tfs);
                        }
                    }
                }
                catch
                {
                }
            }
            /// <summary>
            /// Builds the IFC items for this bucket. A preset representation is returned as is.
            /// Otherwise the lists are converted in this order: extruded polylines, solid polygons,
            /// polyfaces, faces, polylines; null is returned when none produced an item. Each item
            /// gets a colour and transparency style, plus a texture style when the pen has a
            /// material binding and the IFC version is at least IFC3. All items go on a
            /// presentation layer named after the layer.
            /// </summary>
            public System.Collections.Generic.List<GeometryGym.Ifc.IfcRepresentationItem> getrepresentation(vdRender render)
            {
                if (representation != null)
                    return representation;
                ifcrender ifcrend = render as ifcrender;
                System.Collections.Generic.List<GeometryGym.Ifc.IfcRepresentationItem> ritems = new System.Collections.Generic.List<GeometryGym.Ifc.IfcRepresentationItem>();
                get_extrudedplines(ritems, ifcrend);
                get_solidpolygon(ritems, ifcrend);
                get_polyfaces(ritems, ifcrend);
                get_faces(ritems, ifcrend);
                get_plines(ritems, ifcrend);
                if (ritems.Count == 0)
                    return null;
                GeometryGym.Ifc.IfcSurfaceTexture surfaceTexture = null;
                var matbind = penstyle.MaterialBind;
                // Textures are only written for IFC3 and later. The texture for an image binding
                // is built once and afterwards taken from ifcrend.textures.
                if (matbind != null && ifcrend.mexportprops.IFCVersion >= IFCVersionEnum.IFC3)
                {
                    if (!ifcrend.textures.ContainsKey(matbind))
                    {
                        // Embedded images go into the file as JPEG bytes. An invalid binding still
                        // yields a blob texture, just without raster data.
                        if (ifcrend.mexportprops.EmbedImages)
                        {
                            var blobtexture = new GeometryGym.Ifc.IfcBlobTexture();
                            if (matbind.IsValid())
                            {
                                System.IO.MemoryStream ms = new System.IO.MemoryStream();
                                matbind.Export(ms, System.Drawing.Imaging.ImageFormat.Jpeg, System.Drawing.Imaging.PixelFormat.Format32bppPArgb);
                                blobtexture.mRasterCode = ms.ToArray();
                                ms.Dispose();
                                blobtexture.mRasterFormat = "JPG";
                            }
                            surfaceTexture = blobtexture;
                        }
                        else
                        {
                            var imagetexture = new GeometryGym.Ifc.IfcImageTexture();
                            if (matbind.IsValid())
                            {
                                // An existing image file is referenced by its path. Otherwise the
                                // image is written as a JPEG beside the IFC file, named from the
                                // IFC file name plus an encoded new GUID, so each export makes its
                                // own file.
                                if (matbind.ImageFileName != "" && File.Exists(matbind.ImageFileName))
                                {
                                    imagetexture.UrlReference = matbind.ImageFileName;
                                }
                                else
                                {
                                    string filename = ifcrend.FolderPath + "/" + ifcrend.FileName + "_" + VectorDraw.Serialize.Activator.EncodeGuid(Guid.NewGuid()) + ".jpg";
                                    matbind.Export(filename,System.Drawing.Imaging.ImageFormat.Jpeg,System.Drawing.Imaging.PixelFormat.Format32bppPArgb);
                                    imagetexture.UrlReference = filename;
                                }
                            }
                            surfaceTexture = imagetexture;
                        }
                        surfaceTexture.RepeatS = true;
                        surfaceTexture.RepeatT = true;

                        // The texture transform is the inverse of the pen's material matrix, or of
                        // identity when there is none.
                        Matrix matrix = new Matrix();
                        if (penstyle.MaterialMatrix != null)
                            matrix = new Matrix(penstyle.MaterialMatrix);
                        // A zero A22 is set to 1 before Invert. For a scale matrix such as the one
                        // DrawImagePolygon builds, a zero there would make it singular.
                        if (matrix.A22 == 0)
                            matrix.A22 = 1;
                        matrix.Invert();

                        // The inverted X and Y axes and offset become the 2D operator, with the X
                        // axis length as its scale.
                        surfaceTexture.TextureTransform = new GeometryGym.Ifc.IfcCartesianTransformationOperator2D(UtilsForSave.getVector(matrix.Xdir, m_ifcdb), UtilsForSave.getVector(matrix.Ydir, m_ifcdb), UtilsForSave.getPoint(matrix.Offset, m_ifcdb), matrix.Xdir.Length);
                        m_ifcdb.appendObject(surfaceTexture);

                        ifcrend.textures.Add(matbind, surfaceTexture);
                    }
                    else
                    {
                        surfaceTexture = ifcrend.textures[matbind];
                    }
                }
                try
                {
                    System.Collections.Generic.List<GeometryGym.Ifc.IfcLayeredItem> ritemsForLayers = new System.Collections.Generic.List<GeometryGym.Ifc.IfcLayeredItem>();
                    for (int i = 0; i < ritems.Count; i++)
                    {
                        System.Collections.Generic.List<GeometryGym.Ifc.IfcPresentationStyle> pStyleList = new System.Collections.Generic.List<GeometryGym.Ifc.IfcPresentationStyle>();
                        // A new surface style is made per item with the bucket's colour and
                        // transparency.
                        var surfaceStyle = new GeometryGym.Ifc.IfcSurfaceStyle(new GeometryGym.Ifc.IfcSurfaceStyleRendering(new GeometryGym.Ifc.IfcColourRgb(m_ifcdb, color(render))) { Transparency = this.Transparency });
                        pStyleList.Add(surfaceStyle);
                        if (surfaceTexture != null)
                        {
                            pStyleList.Add(new GeometryGym.Ifc.IfcSurfaceStyle(new GeometryGym.Ifc.IfcSurfaceStyleWithTextures(surfaceTexture)));
                        }
                        GeometryGym.Ifc.IfcStyledItem styledItem = null;
                        // IFC3 and later take a style assignment list that can hold the texture
                        // style; earlier versions get the colour style alone.
                        if (ifcrend.mexportprops.IFCVersion >= IFCVersionEnum.IFC3)
                            styledItem = new GeometryGym.Ifc.IfcStyledItem(new GeometryGym.Ifc.IfcPresentationStyleAssignment(pStyleList));
                        else
                            styledItem = new GeometryGym.Ifc.IfcStyledItem(surfaceStyle);
                        // Setting Item ties the style to this representation item.
                        styledItem.Item = ritems[i];
                        ritemsForLayers.Add(ritems[i]);
                    }
                    GeometryGym.Ifc.IfcColourRgb forecolor = new GeometryGym.Ifc.IfcColourRgb(m_ifcdb, render.Palette.Forground);
                    string name = LayerName;
                    // A leading "ifc_" in the layer name is removed, matched case-insensitively,
                    // so "IFC_Walls" becomes "Walls".
                    if (name.StartsWith("ifc_", true, System.Globalization.CultureInfo.InvariantCulture))
                        name = name.Substring(4);
                    // The layer covers every item of the bucket and carries a style in the palette
                    // foreground colour.
                    var ifcLayer = new GeometryGym.Ifc.IfcPresentationLayerWithStyle(name, ritemsForLayers, new GeometryGym.Ifc.IfcSurfaceStyle(new GeometryGym.Ifc.IfcSurfaceStyleRendering(forecolor)));
                    return ritems;
                }
                catch { return null; }
            }
        }
        internal vdIFCDocument m_vdifcdoc;
        GeometryGym.Ifc.DatabaseIfc m_ifcdb;
        /// <summary>
        /// Curve resolution in effect before StartDraw; EndDraw puts it back.
        /// </summary>
        int saveCurveRes;
        /// <summary>
        /// Curve resolution used while exporting; the constructor overwrites this default.
        /// </summary>
        int mcurveresolution = 20;
        /// <summary>
        /// Path of the IFC file being written. FileName and FolderPath derive from it to name
        /// exported texture images.
        /// </summary>
        string IFCFileName = "";
        string FileName { get { return System.IO.Path.GetFileNameWithoutExtension(IFCFileName); } }
        string FolderPath { get { return System.IO.Path.GetDirectoryName(IFCFileName); } }
        /// <summary>
        /// Default export settings, replaced when the constructor receives non-null properties.
        /// </summary>
        vdIFCExportProperties mexportprops = new vdIFCExportProperties();
        /// <summary>
        /// Copies the display properties of the document's active render, then keeps the curve
        /// resolution and target file name for later use. A null exportprops leaves the default
        /// settings in place.
        /// </summary>
        public ifcrender(vdIFCDocument vdifcdoc, GeometryGym.Ifc.DatabaseIfc db, int curveresolution, string filename,vdIFCExportProperties exportprops)
        {
            m_vdifcdoc = vdifcdoc;
            m_ifcdb = db;
            if (exportprops != null)
                mexportprops = exportprops;
            MatchProperties(vdifcdoc.Document.ActiveRender);
            mcurveresolution = curveresolution;
            IFCFileName = filename;
        }
        /// <summary>
        /// Releases the base render first, then drops the document and database references and
        /// clears the bucket stack and block cache.
        /// </summary>
        override public void Dispose()
        {
            base.Dispose();
            Destroy(false);
            m_vdifcdoc = null;
            m_ifcdb = null;
            stylesdict_stack.Clear();
            stylesdict_stack = null;
            blocks.Clear();
            blocks = null;
        }
        override public void Destroy(bool bFinalized)
        {
            base.Destroy(bFinalized);
        }
        /// <summary>
        /// Always reports the realistic display mode, whatever the matched render was set to.
        /// </summary>
        public override VectorDraw.Render.vdRender.DisplayMode Display
        {
            get { return vdRender.DisplayMode.DisplayRealistic; }
        }
        /// <summary>
        /// Swaps in the export curve resolution and starts from an identity matrix, so the matrices
        /// recorded with each primitive are built on it. EndDraw restores the saved resolution.
        /// </summary>
        public override void StartDraw(bool updateproperties)
        {
            saveCurveRes = GlobalProperties.CurveResolution;
            GlobalProperties.CurveResolution = mcurveresolution;
            SetCurrentMatrix(new Matrix());
            base.StartDraw(updateproperties);
        }
        public override void EndDraw()
        {
            base.EndDraw();
            GlobalProperties.CurveResolution = saveCurveRes;
        }
        /// <summary>
        /// Layer of the object on top of the draw list, or null when that object carries no layer.
        /// </summary>
        IgrLayer getCurrentLayer()
        {
            ISupport_grLayer gr = DrawFigureList.Peek() as ISupport_grLayer;
            if (gr == null)
                return null;
            return gr.Layer;
        }
        /// <summary>
        /// For a block insert, the base push runs. On the first insert of that block, a matrix and
        /// a new bucket dictionary are pushed and the block's entities are drawn into that
        /// dictionary. The insert path then returns abort instead of the base status; the insert's
        /// geometry comes from the block cache in PopDrawFigureList.
        /// </summary>
        public override vdRender.DrawStatus PushDrawFigureList(object obj)
        {
            if (obj is vdInsert)
            {
                vdInsert insert = obj as vdInsert;
                base.PushDrawFigureList(obj);

                // Only an uncached block is drawn here. PopDrawFigureList tests the same condition
                // to pop the matching dictionary and matrix.
                if (!blocks.ContainsKey(insert.Block))
                {
                    PushToViewMatrix();
                    StartRepresentation();
                    DrawEntities(insert.Block.Entities, this);
                }
                return DrawStatus.abort;
            }
            return base.PushDrawFigureList(obj);
        }
        /// <summary>
        /// Peeks before calling the base pop, so the insert being closed is still on top. On a
        /// block's first insert, the pushed dictionary becomes a representation map at the origin
        /// (or null when empty), is cached, and the matrix from PushDrawFigureList is popped. Each
        /// insert of a block with geometry then adds a mapped item to the enclosing dictionary.
        /// </summary>
        public override vdRender.DrawStatus PopDrawFigureList()
        {
            vdFigure fig = DrawFigureList.Peek() as vdFigure;

            if (fig != null && fig is vdInsert)
            {
                vdInsert insert = fig as vdInsert;
                GeometryGym.Ifc.IfcRepresentationMap representation = null;
                if (!blocks.ContainsKey(insert.Block))
                {
                    var ifcrepres = EndRepresentation();
                    if (ifcrepres != null)
                    {
                        var shape = new GeometryGym.Ifc.IfcShapeRepresentation(ifcrepres.Extract<GeometryGym.Ifc.IfcRepresentationItem>());
                        representation = new GeometryGym.Ifc.IfcRepresentationMap(new GeometryGym.Ifc.IfcAxis2Placement3D(new GeometryGym.Ifc.IfcCartesianPoint(m_ifcdb, 0, 0, 0)), shape);
                    }
                    // A null map is cached too, so an empty block is not redrawn and gives no
                    // mapped item.
                    blocks.Add(insert.Block, representation);
                    PopMatrix();
                }
                representation = blocks[insert.Block];
                if (representation != null)
                {
                    // The placement combines the insert's own transform with the matrix that
                    // encloses it.
                    var ecsmatrix = insert.ECSMatrix * CurrentMatrix;
                    var offset = ecsmatrix.Offset;
                    GeometryGym.Ifc.IfcCartesianTransformationOperator3DnonUniform cartsian = new GeometryGym.Ifc.IfcCartesianTransformationOperator3DnonUniform();
                    cartsian.LocalOrigin = new GeometryGym.Ifc.IfcCartesianPoint(m_ifcdb, offset.x, offset.y, offset.z);
                    // Axes are normalized and their original lengths are kept as separate scales,
                    // so non-uniform scaling survives. An X axis of length 2 gives an Axis1 of
                    // length 1 and a Scale of 2.
                    var xdir = ecsmatrix.Xdir;
                    xdir.Normalize();
                    var ydir = ecsmatrix.Ydir;
                    ydir.Normalize();
                    var zdir = ecsmatrix.Zdir;
                    zdir.Normalize();

                    cartsian.Axis1 = new GeometryGym.Ifc.IfcDirection(m_ifcdb, xdir.x, xdir.y, xdir.z);
                    cartsian.Axis2 = new GeometryGym.Ifc.IfcDirection(m_ifcdb, ydir.x, ydir.y, ydir.z);
                    cartsian.Axis3 = new GeometryGym.Ifc.IfcDirection(m_ifcdb, zdir.x, zdir.y, zdir.z);
                    cartsian.Scale = ecsmatrix.Xdir.Length;
                    cartsian.Scale2 = ecsmatrix.Ydir.Length;
                    cartsian.Scale3 = ecsmatrix.Zdir.Length;

                    m_ifcdb.appendObject(cartsian);
                    GeometryGym.Ifc.IfcMappedItem ifsrepres = new GeometryGym.Ifc.IfcMappedItem(representation, cartsian);
                    IgrLayer vdlayer = getCurrentLayer();
                    GeometryGym.Ifc.IfcColourRgb forecolor = new GeometryGym.Ifc.IfcColourRgb(m_ifcdb, Palette.Forground);
                    string name = "default";
                    if (vdlayer!=null)
                        name= vdlayer.Name;
                    if (name.StartsWith("ifc_", true, System.Globalization.CultureInfo.InvariantCulture))
                        name = name.Substring(4);
                    var ifcLayer = new GeometryGym.Ifc.IfcPresentationLayerWithStyle(name, ifsrepres, new GeometryGym.Ifc.IfcSurfaceStyle(new GeometryGym.Ifc.IfcSurfaceStyleRendering(forecolor)));
                    ifsrepres.AssignLayer(ifcLayer);

                    // The insert's own hash is folded into the key, so each insert gets its own
                    // bucket instead of merging with plain geometry of the same pen and layer. The
                    // bucket's ready list makes getrepresentation return the mapped item
                    // unchanged.
                    var current = stylesdict_stack.Peek();
                    int key = PenStyle.GetHashCode();
                    if (vdlayer != null)
                        key = key * 17 + vdlayer.GetHashCode();

                    key = key * 17 + insert.GetHashCode();
                    System.Collections.Generic.List<GeometryGym.Ifc.IfcRepresentationItem> ritems = new System.Collections.Generic.List<GeometryGym.Ifc.IfcRepresentationItem>();
                    ritems.Add(ifsrepres);
                    current.Add(key, new ifcstyleprops(m_ifcdb, vdlayer, PenStyle, ritems));
                }
            }
            return base.PopDrawFigureList();
        }
        /// <summary>
        /// Opens a new bucket dictionary; each call must be matched by EndRepresentation.
        /// </summary>
        internal void StartRepresentation()
        {
            stylesdict_stack.Push(new System.Collections.Generic.Dictionary<int, ifcstyleprops>());
        }
        /// <summary>
        /// Pops the top dictionary and gathers the items of every bucket into one shape
        /// representation inside a product definition shape. Returns null when no bucket produced
        /// items. An exception ends collection silently and keeps the items gathered so far.
        /// </summary>
        internal GeometryGym.Ifc.IfcProductDefinitionShape EndRepresentation()
        {
            var dictionary = stylesdict_stack.Pop();
            System.Collections.Generic.List<GeometryGym.Ifc.IfcShapeModel> models = new System.Collections.Generic.List<GeometryGym.Ifc.IfcShapeModel>();
            System.Collections.Generic.List<GeometryGym.Ifc.IfcRepresentationItem> ritems = new System.Collections.Generic.List<GeometryGym.Ifc.IfcRepresentationItem>();
            try
            {
                foreach (var keyvalue in dictionary)
                {
                    var list = keyvalue.Value.getrepresentation(this);
                    if (list != null)
                        ritems.AddRange(list);
                }
            }
            catch { }
            GeometryGym.Ifc.IfcProductDefinitionShape productdef = null;
            if (ritems.Count > 0)
            {
                models.Add(new GeometryGym.Ifc.IfcShapeRepresentation(ritems));
                productdef = new GeometryGym.Ifc.IfcProductDefinitionShape(models);
            }
            return productdef;
        }
        /// <summary>
        /// Records the polyface with a clone of the current matrix, because the live matrix changes
        /// as drawing continues. The vertex and face lists are kept as given and only transformed
        /// at export.
        /// </summary>
        public override vdRender.DrawStatus DrawPolyface(object sender, VectorDraw.Geometry.Int32Array FaceList, VectorDraw.Geometry.gPoints VertexList)
        {
            DoubleArray textCoords = null;
            if (sender is IPolyface)
            {
                textCoords = (sender as IPolyface).TexCoords;
                // A polyface read without textures holds an empty list: it has no coordinates.
                if (textCoords != null && textCoords.Count == 0)
                    textCoords = null;
            }
            var ifcstyle = ifcstyleprops.getcurrentkey(this);
            ifcstyle.polyfaces.AddItem(new polyface() { m = CurrentMatrix.Clone() as Matrix, vertexlist = VertexList, facelist = FaceList, texcoords = textCoords });
            return this.StatusDraw;
        }
        /// <summary>
        /// Transforms the corners at once and stores one or two triangles: p1-p2-p3 and, unless p4
        /// equals p3 or p1, p3-p4-p1. The visibility flags are not used.
        /// </summary>
        public override void DrawFace4(object sender, VectorDraw.Geometry.gPoint p1, VectorDraw.Geometry.gPoint p2, VectorDraw.Geometry.gPoint p3, VectorDraw.Geometry.gPoint p4, bool visible1, bool visible2, bool visible3, bool visible4)
        {
            var ifcstyle = ifcstyleprops.getcurrentkey(this);
            bool samepoint = p4.AreEqual(p3) || p4.AreEqual(p1);
            var cp1 = CurrentMatrix.Transform(p1);
            var cp2 = CurrentMatrix.Transform(p2);
            var cp3 = CurrentMatrix.Transform(p3);
            var cp4 = CurrentMatrix.Transform(p4);
            ifcstyle.faces.AddItem(new gPoints(new gPoint[] {cp1,cp2,cp3 }));
            if (!samepoint)
                ifcstyle.faces.AddItem(new gPoints(new gPoint[] { cp3, cp4, cp1 }));
        }
        public override bool SupportLights
        {
            get
            {
                return false;
            }
        }
        public override void DrawLight(object sender, VectorDraw.Render.IRenderingLight light)
        {
            base.DrawLight(sender, light);
        }
        public override void ApplySectionClips(VectorDraw.Geometry.ISectionClips sections)
        {
            base.ApplySectionClips(sections);
        }
        /// <summary>
        /// Every visible figure passes this test, wherever it lies relative to the view.
        /// </summary>
        public override bool IsBoundaryClip(VectorDraw.Geometry.Box bound)
        {
            return true;
        }
        public override bool IsWire2d
        {
            get
            {
                return false;
            }
        }
        /// <summary>
        /// A polyline with non-zero thickness becomes vertical walls: each segment is a quad from
        /// its lower points to the same points raised by thickness in Z. For points (0,0,0),
        /// (1,0,0) and thickness 2, the quad is (0,0,0), (1,0,0), (1,0,2), (0,0,2). A thickness
        /// equal to zero within the default tolerance falls through to a plain polyline.
        /// </summary>
        public override void DrawPLine(object sender, gPoints points, double thickness, PolylineFlag plineFlag)
        {
            if (!Globals.AreEqual(thickness, 0, Globals.DefaultLinearEquality))
            {
                gPoint p1 = new gPoint();
                gPoint p2 = new gPoint();
                gPoint p3 = new gPoint();
                gPoint p4 = new gPoint();
                p1.CopyFrom(points[0]);
                p2.CopyFrom(points[0]);
                p2.z += thickness;
                for (int i = 1; i < points.Count; i++)
                {
                    p3.CopyFrom(points[i]);
                    p4.CopyFrom(points[i]);
                    p4.z += thickness;
                    DrawFace4(sender, p1, p3, p4, p2, true, true, true, true);
                    // The lower and upper copies of the segment's end point become the start of
                    // the next segment.
                    p1.CopyFrom(p3);
                    p2.CopyFrom(p4);
                }
                return;
            }
            DrawPLine(sender, points);
        }
        /// <summary>
        /// Triangle strips are first expanded to a plain vertex list. The polygon is stored with a
        /// clone of the current matrix and later becomes a single-face brep.
        /// </summary>
        public override void DrawSolidPolygon(object sender, gPoints inpoints, PolygonType ptype)
        {
            gPoints vertices = inpoints;
            if (ptype == PolygonType.STRIP)
                vertices = gPoints.gPointsFromTriangleStrip(inpoints);
            var ifcstyle = ifcstyleprops.getcurrentkey(this);
            ifcstyle.solidpolygons.AddItem(new solidpolygon() { m = CurrentMatrix.Clone() as Matrix, pts = vertices });
        }
        /// <summary>
        /// Stores the points with a clone of the current matrix; they become an IfcPolyline at
        /// export.
        /// </summary>
        public override void DrawPLine(object sender, gPoints points)
        {
            var ifcstyle = ifcstyleprops.getcurrentkey(this);
            ifcstyle.plines.AddItem(new pline() { m = CurrentMatrix.Clone() as Matrix, pts = points });
        }
        /// <summary>
        /// Draws a valid image as a textured rectangle from the origin to (cWidth, cHeight), with a
        /// scale that stretches one image across the rectangle. For example, a 200 by 100 image
        /// drawn 400 by 100 gets scale (2, 1, 1).
        /// </summary>
        public override void DrawImage(object sender, ImageBind cImage, double cWidth, double cHeight)
        {
            if (!cImage.IsValid())
                return;

            DrawImagePolygon(sender, cImage, 0, new Vector(cWidth / cImage.Width, cHeight / cImage.Height, 1), new gPoints(new gPoint[]{new gPoint(0,0),new gPoint(cWidth,0),new gPoint(cWidth,cHeight),new gPoint(0,cHeight) }) );
        }
        /// <summary>
        /// Draws the polygon under a copy of the current pen with white colour, the image as its
        /// material, and a material matrix built from the image size, the scale and the angle. The
        /// pen is pushed only around the polygon call, so the bucket that getcurrentkey picks
        /// carries this texture; it is popped afterwards.
        /// </summary>
        public override void DrawImagePolygon(object sender, ImageBind cImage, double angle, Vector scale, gPoints inpoints)
        {
            if (cImage == null || !cImage.IsValid())
                return;
            vdGdiPenStyle pensty = new vdGdiPenStyle();
            pensty.CopyFrom(PenStyle);
            pensty.MaterialBind = cImage;
            Matrix matrix = new Matrix();
            // For a 200 by 100 image at scale (2, 1, 1), this scales X by -400, Y by 100 and Z by
            // 1. getrepresentation later inverts the matrix into the texture transform.
            matrix.ScaleMatrix(-cImage.Width * scale.x, cImage.Height * scale.y, scale.z);
            matrix.RotateZMatrix(angle);
            pensty.MaterialMatrix = matrix;
            pensty.color = System.Drawing.Color.White;
            PushPenstyle(pensty);
            DrawSolidPolygon(sender, inpoints, PolygonType.CONVEX);
            PopPenstyle();
        }
        public override void DrawString(object sender, grTextStyle style, grTextStyleExtra extra, string str, Box textBox)
        {
            base.DrawString(sender, style, extra, str, textBox);
        }
        /// <summary>
        /// A line is sent through DrawPLine with zero thickness, so it becomes a two-point
        /// polyline.
        /// </summary>
        public override void DrawLine(object sender, gPoint sp, gPoint ep)
        {
            DrawPLine(sender, new gPoints(new gPoint[] { sp, ep }), 0, PolylineFlag.NONE);
        }
    }
}
