/*
 * Defines a figure that sweeps one or more closed section outlines along a sampled path and draws
 * them as quads between frame matrices placed along that path. CalculateDrawProperties samples the
 * path and sections and builds the frame list once, and Update clears that cache. Draw, ToMesh,
 * getOsnapPoints and the bounding box all read the cache. Draw pushes Placement around DrawFaces,
 * while ToMesh applies Placement to each vertex itself. Both can cap the first and last frames
 * with a filled contour built from every section and its Operation flag.
 */
using System;
using System.Runtime.InteropServices;
using VectorDraw.Serialize;
using VectorDraw.Professional.vdObjects;
using VectorDraw.Geometry;
using System.ComponentModel;
using VectorDraw.Professional.vdPrimaries;
using VectorDraw.Render;
using VectorDraw.Generics;
using VectorDraw.Professional.vdCollections;
using VectorDraw.Professional.vdFigures;
using VectorDraw.DrawElements;
using VectorDraw.Geometry.GpcWrapper;


namespace vdIFC
{
    /// <summary>
    /// COM-visible swept solid. Placement positions the whole sweep, and Sections and Path hold the
    /// geometry in its local space.
    /// </summary>
    [ClassInterface(ClassInterfaceType.None),
                ComDefaultInterface(typeof(IvdSectionPath)),
                GuidAttribute("5FCBA620-7E32-4AA1-A699-2BDE3850DE6A"),
                ComVisibleAttribute(true)]
    public class vdSectionPath : VectorDraw.Professional.vdPrimaries.vdFigure, VectorDraw.Serialize.IvdProxyFigure, IToPolyface, IvdSectionPath
    {
        #region Serialization
        /// <summary>
        /// Performs the default serialization, this method arranges the serialization of the properties.
        /// </summary>
        /// <param name="serializer">The destination class when the serialization performs.</param>
        public override void Serialize(VectorDraw.Serialize.Serializer serializer)
        {

            // Sections and Path are written from their fields and the rest through their
            // properties; each name here must match a branch in DeSerialize.
            base.Serialize(serializer);

            serializer.Serialize(this.msections, "Sections");
            serializer.Serialize(this.mpath, "Path");
            serializer.Serialize(Placement, "Placement");
            serializer.Serialize(StartParam, "StartParam");
            serializer.Serialize(EndParam, "EndParam");
            serializer.Serialize(CoverTopFaces, "CoverTopFaces");

            serializer.Serialize(GenSectionMatrix, "GenSectionMatrix");

        }
        #endregion
        #region DeSerialization
        /// <summary>
        /// Performs the default deserialization, this method arranges the deserialization of the properties.
        /// </summary>
        /// <param name="deserializer">The source class when the deserialization performs.</param>
        public override bool DeSerialize(VectorDraw.Serialize.DeSerializer deserializer, string fieldname, object value)
        {
            // The base class gets the first chance at every field; only fields it does not claim
            // are matched by name below.
            if (base.DeSerialize(deserializer, fieldname, value))
                return true;
            if (fieldname == "Sections")
            {
                msections = (vdPolyCurves)value;
            }
            else if (fieldname == "Path")
            {
                mpath = (vdCurves)value;
            }
            else if (fieldname == "Placement")
            {
                Placement = (Matrix)value;
            }
            else if (fieldname == "StartParam")
            {
                StartParam = (double)value;
            }
            else if (fieldname == "EndParam")
            {
                EndParam = (double)value;
            }
            else if (fieldname == "CoverTopFaces")
            {
                this.CoverTopFaces = (bool)value;
            }
            else if (fieldname == "GenSectionMatrix")
            {
                this.GenSectionMatrix = (bool)value;
            }
            else
                return false;
            // Reached only for a recognised field name; unknown names return false above so the
            // caller can handle them.
            return true;


        }
        #endregion

        protected override void OnOwnerChanged()
        {
            base.OnOwnerChanged();
        }
        #region IvdProxySerializer Members
        /// <summary>
        /// Perform a property match between the two instances.
        /// </summary>
        /// <param name="_from">The  instance to match with.</param>
        /// <param name="thisdocument">The document of this instance.</param>
        public override void MatchProperties(VectorDraw.Professional.vdObjects.vdPrimary _from, VectorDraw.Professional.vdObjects.vdDocument thisdocument)
        {
            // Matching with itself is a no-op. A source of another type gets only the base
            // properties, since the cast below then gives null.
            if (this == _from)
                return;
            base.MatchProperties(_from, thisdocument);
            vdSectionPath ent = _from as vdSectionPath;
            if (ent == null)
                return;

            // The sections, path and placement are cloned, so this figure and the source do not
            // share them afterwards.
            Sections = ent.Sections.Clone();
            Path = ent.Path.Clone();
            Placement = ent.Placement.Clone() as Matrix;
            StartParam = ent.StartParam;
            EndParam = ent.EndParam;
            this.CoverTopFaces = ent.CoverTopFaces;

            this.GenSectionMatrix = ent.GenSectionMatrix;
        }
        #endregion


        /// <summary>
        /// Each item is one closed section outline; its Operation is passed to the cap builders in
        /// ToMesh and DrawFaces.
        /// </summary>
        vdPolyCurves msections = new vdPolyCurves();
        /// <summary>
        /// Curves sampled in order to form the sweep path.
        /// </summary>
        vdCurves mpath = new vdCurves();
        /// <summary>
        /// Both parameters start at -1 and are handed to gPoints.Trim in getPathPoints.
        /// </summary>
        double mstartparam = -1;
        double mendparam = -1;
        bool mcovertopfaces = true;

        /// <summary>
        /// Backing store for Placement; the getter replaces null with a new Matrix.
        /// </summary>
        Matrix mworldmatrix = new Matrix();


        /// <summary>
        /// Passed to Generate3dPathMatrixes. It only changes the result for a two-point path, where
        /// false gives translation-only end frames.
        /// </summary>
        internal bool GenSectionMatrix
        {
            get { return mGenSectionMatrix; }
            set { mGenSectionMatrix = value; }
        }
        #region members
        bool mGenSectionMatrix = true;

        #endregion

        #region Constructors
        public vdSectionPath()
        {
        }
        /// <summary>
        /// With a null document the figure stays unattached and document defaults are not applied.
        /// </summary>
        public vdSectionPath(vdDocument doc)
            : this()
        {
            if (doc != null)
            {
                this.SetUnRegisterDocument(doc);

                setDocumentDefaults();
            }


        }
        /// <summary>
        /// The section and path collections are attached to the same document as the figure.
        /// </summary>
        protected override void OnDocumentSelected(vdDocument document)
        {
            base.OnDocumentSelected(document);
            this.Sections.SetUnRegisterDocument(document);
            this.Path.SetUnRegisterDocument(document);
        }
        /// <summary>
        /// Builds a prism: one section, and a path that is a single line from the local origin up
        /// local Z by thicknes. The ecsmatrix becomes the placement.
        /// </summary>
        public vdSectionPath(vdDocument doc, vdCurve section, double thicknes, Matrix ecsmatrix)
            : this(doc)
        {
            this.msections.AddItem(new vdCurves(new vdCurve[] { section }));
            // Example: thicknes 5 gives a path from (0,0,0) to (0,0,5). CalculateDrawProperties
            // then sets mThickness2d to 5, so DrawFaces can draw the section as one thick
            // polyline.
            mpath = new vdCurves(new vdCurve[] { new vdLine() { StartPoint = new gPoint(), EndPoint = new gPoint(0, 0, thicknes) } });
            this.mworldmatrix = ecsmatrix;
        }

        /// <summary>
        /// The point list is wrapped in a polyline and passed to the curve constructor above.
        /// </summary>
        public vdSectionPath(vdDocument doc, gPoints section, double thicknes, Matrix ecsmatrix)
            : this(doc, new vdPolyline() { VertexList = new Vertexes(section) }, thicknes, ecsmatrix)
        {

        }
        #endregion

        /// <summary>
        /// When true, ToMesh and DrawFaces close the sweep with filled faces at the first and last
        /// frames.
        /// </summary>
        public bool CoverTopFaces
        {
            get { return mcovertopfaces; }
            set
            {

                AddHistory("CoverTopFaces", value);
                mcovertopfaces = value;
            }
        }
        public double StartParam
        {
            get { return mstartparam; }
            set
            {
                AddHistory("StartParam", value);
                mstartparam = value;
            }
        }

        public double EndParam
        {
            get { return mendparam; }
            set
            {
                AddHistory("EndParam", value);
                mendparam = value;
            }
        }
        /// <summary>
        /// Returns a new Matrix built from Placement, so callers changing it do not alter the
        /// figure.
        /// </summary>
        public override VectorDraw.Geometry.Matrix ECSMatrix
        {
            get
            {
                return new Matrix(this.Placement);
            }
        }
        [Browsable(false)]
        public Matrix Placement
        {
            // Never returns null; a missing matrix is replaced by a new Matrix on first read.
            get
            {
                if (mworldmatrix == null)
                    mworldmatrix = new Matrix();

                return mworldmatrix;
            }
            // The history entry gets the incoming value, but the figure stores a clone of it, or a
            // new Matrix for null.
            set
            {
                AddHistory("Placement", value);

                if (value == null)
                    mworldmatrix = new Matrix();
                else
                    mworldmatrix = value.Clone() as Matrix;
            }
        }

        /// <summary>
        /// Setting this does not clear the cached draw data; call Update for the change to be
        /// drawn.
        /// </summary>
        public vdPolyCurves Sections
        {
            get { return msections; }
            set
            {
                AddHistory("Sections", value);
                msections = value;
            }
        }
        public vdCurves Path
        {
            get { return mpath; }
            set
            {
                AddHistory("Path", value);
                mpath = value;
            }
        }

        /// <summary>
        /// Frame builder for paths that UtilsForOpen.IsPoints2d accepts: one matrix per path point,
        /// aimed along the local direction and scaled at corners by GetDiagonalScale. For an open
        /// path A,B,C it yields three frames: A aimed A→B, B along the direction built from A,B,C
        /// with corner scale, and C aimed B→C.
        /// </summary>
        static vdArray<Matrix> Generate3dPathMatrixes2(gPoints mPathPoints)
        {
            vdArray<Matrix> matrices = new vdArray<Matrix>();
            gPoints gPoints = mPathPoints;

            // Fewer than two points gives an empty list, so the callers' loops over frame pairs
            // draw nothing.
            if (gPoints.Count < 2)
                return matrices;

            vdArray<Vector> vectorArray = new vdArray<Vector>();
            bool isclosed = gPoints.IsClosed();

            // On a closed path the last point repeats the first, so Count - 2 is the point before
            // the start and the first direction is built from three points like any corner.
            if (!isclosed)
                vectorArray.AddItem(Vector.CreateExtrusion(gPoints[0], gPoints[1]));
            else
                vectorArray.AddItem(Vector.CreateExtrusion(gPoints[gPoints.Count - 2], gPoints[0], gPoints[1]));


            int index;
            // Each interior point gets a direction from its two neighbours.
            for (index = 1; index < gPoints.Count - 1; ++index)
                vectorArray.AddItem(Vector.CreateExtrusion(gPoints[index - 1], gPoints[index], gPoints[index + 1]));

            // After the loop index equals Count - 1, so the open case aims the last frame along
            // the final segment, and the closed case repeats the start direction.
            if (!gPoints.IsClosed())
                vectorArray.AddItem(Vector.CreateExtrusion(gPoints[index - 1], gPoints[index]));
            else
                vectorArray.AddItem(Vector.CreateExtrusion(gPoints[gPoints.Count - 2], gPoints[0], gPoints[1]));

            // One matrix is built per direction vector, so the result has as many frames as the
            // path has points.
            for (index = 0; index < vectorArray.Count; ++index)
            {
                Matrix ApplyECS2WCSmatrix = new Matrix();

                // Interior points get the corner stretch. On a closed path the two ends use the
                // wrapped neighbours; open ends get no scale.
                if (index > 0 && index < vectorArray.Count - 1)
                    GetDiagonalScale(gPoints[index - 1], gPoints[index], gPoints[index + 1], ref ApplyECS2WCSmatrix);
                else if (isclosed)
                {
                    if (index == 0)
                        GetDiagonalScale(gPoints[vectorArray.Count - 2], gPoints[index], gPoints[index + 1], ref ApplyECS2WCSmatrix);
                    else
                        GetDiagonalScale(gPoints[index - 1], gPoints[index], gPoints[1], ref ApplyECS2WCSmatrix);
                }

                // The corner scale comes first in the matrix, then the frame is aimed along the
                // direction and moved to its path point.
                ApplyECS2WCSmatrix.ApplyECS2WCS(vectorArray[index]);
                ApplyECS2WCSmatrix.TranslateMatrix(gPoints[index]);

                matrices.AddItem(ApplyECS2WCSmatrix);
            }

            return matrices;
        }
        /// <summary>
        /// Builds the frame list for the sweep. Two-point paths may get translation-only frames,
        /// planar paths go to Generate3dPathMatrixes2, and other paths get three frames per segment
        /// pair: at the start point, at the corner with mitre scale, and at the end point. Start
        /// and end points are midpoints except at open ends.
        /// </summary>
        static vdArray<Matrix> Generate3dPathMatrixes(gPoints path, bool genmat)
        {

            // The flag only matters for a two-point path; any other point count always builds
            // oriented frames.
            if (path.Count != 2)
                genmat = true;//Must generate the matrix each time because is located in xy plane better to have same ecs for all faces

            vdArray<Matrix> matrices = new vdArray<Matrix>();
            bool singlesegment = path.Count == 2;
            if (singlesegment)
            {
                gPoint p1 = path[0];
                gPoint p2 = path[1];


                Vector v = new Vector(path[0], path[1]);


                // Translation-only frames are used when genmat is off or the segment has almost no
                // XY part, such as the vertical line from the thickness constructor. The section
                // then keeps its own XY orientation.
                if (!genmat || (Globals.AreEqual(v.x, 0, Globals.DefaultVectorEquality) && Globals.AreEqual(v.y, 0, Globals.DefaultVectorEquality)))
                {
                    Matrix m1 = new Matrix();
                    m1.TranslateMatrix(p1);
                    matrices.AddItem(m1);

                    Matrix m2 = new Matrix();
                    m2.TranslateMatrix(p2);
                    matrices.AddItem(m2);
                    return matrices;
                }

            }
            // Planar paths use the one-frame-per-point builder instead of the midpoint scheme
            // below.
            if (UtilsForOpen.IsPoints2d(path, UtilsForOpen.compareEquality))
                return Generate3dPathMatrixes2(path);

            bool isclosed = path.IsClosed();


            Matrix wcstoecsMatrix = null;
            // For an open multi-segment path with N points, i runs 1..N-2 and each step covers the
            // corner at path[i]. A closed path also runs i = N-1 and wraps to path[1]. A single
            // segment runs once.
            for (int i = 1; i < path.Count; i++)
            {
                if (!isclosed && i == path.Count - 1)
                {
                    if (!singlesegment)
                        break;
                }
                gPoint p1 = path[i - 1];
                gPoint p2 = path[i];
                // Past the first corner, or on a closed path, the start moves to the midpoint of
                // the incoming segment, so neighbouring steps meet at segment midpoints.
                if (i > 1 || isclosed)
                {
                    p1 = gPoint.MidPoint(p1, p2);
                }
                gPoint p3;
                // At the final i, path[i] repeats path[0] on a closed path, so the wrap continues
                // to path[1]. For a single segment p2 equals path[1], so the midpoint is p2
                // itself.
                if (i < path.Count - 1)
                {
                    p3 = path[i + 1];

                }
                else
                {
                    p3 = gPoint.MidPoint(p2, path[1]);

                }
                // The end moves to the midpoint of the outgoing segment, except on the last
                // segment of an open path, which keeps its true end point.
                if (i < (path.Count - 2) || (isclosed && i == (path.Count - 2)))
                {
                    p3 = gPoint.MidPoint(p2, p3);
                }
                double edgescale = 1;
                Vector normal = null;
                // The scale and the bend-plane normal come from the three points; collinear points
                // give scale 1 and a null normal.
                edgescale = GetDiagonalScale(p1, p2, p3, out normal);

                Matrix ecs1 = new Matrix();

                Vector v1 = Vector.CreateExtrusion(p1, p2);

                Vector n1 = null;


                // With a bend plane, the frame's second axis is the cross of the plane normal and
                // the direction, so the section's axes follow the bend.
                if (normal != null)
                {
                    n1 = Vector.CrossProduct(normal, v1);
                }


                double _angle = 0;
                // From the second step on, this step's unrotated start frame is expressed in the
                // previous step's end frame. The negated angle of its X axis becomes a Z rotation
                // applied to all three frames of this step.
                if (wcstoecsMatrix != null)
                {
                    Matrix t = new Matrix();
                    if (n1 != null)
                        t.ApplyECS2WCS(v1, n1);
                    else
                        t.ApplyECS2WCS(v1);

                    t.TranslateMatrix(p1);



                    t.Multiply(wcstoecsMatrix);



                    _angle = -t.Xdir.Angle2DDirection();
                }
                // The rotation is applied before the frame is aimed and moved, so it turns the
                // section about its own Z axis.
                ecs1.RotateZMatrix(_angle);

                if (n1 == null)
                    ecs1.ApplyECS2WCS(v1);
                else
                    ecs1.ApplyECS2WCS(v1, n1);

                ecs1.TranslateMatrix(p1);

                matrices.AddItem(ecs1);
                // Multi-segment paths add the corner frame, aimed along the three-point direction
                // and stretched in X by edgescale.
                if (!singlesegment)
                {
                    ecs1 = new Matrix();
                    v1 = Vector.CreateExtrusion(p1, p2, p3);


                    ecs1.RotateZMatrix(_angle);
                    ecs1.ScaleMatrix(edgescale, 1, 1);


                    if (normal != null)
                    {
                        n1 = Vector.CrossProduct(normal, v1);
                    }
                    else
                        n1 = null;

                    if (n1 == null)
                        ecs1.ApplyECS2WCS(v1);
                    else
                        ecs1.ApplyECS2WCS(v1, n1);


                    ecs1.TranslateMatrix(p2);
                    matrices.AddItem(ecs1);
                }

                // The end frame sits at p3 and points along the outgoing segment, or along p1→p2
                // for a single segment where p3 equals p2.
                ecs1 = new Matrix();
                v1 = Vector.CreateExtrusion(p2, p3);

                if (singlesegment)
                {
                    v1 = Vector.CreateExtrusion(p1, p2);
                }


                ecs1.RotateZMatrix(_angle);

                if (normal != null)
                {
                    n1 = Vector.CrossProduct(normal, v1);
                }
                else
                    n1 = null;

                if (n1 == null)
                    ecs1.ApplyECS2WCS(v1);
                else
                    ecs1.ApplyECS2WCS(v1, n1);

                ecs1.TranslateMatrix(p3);
                matrices.AddItem(ecs1);
                // Kept so the next step can measure its start-frame turn against this end frame.
                wcstoecsMatrix = ecs1.GetInvertion();
            }
            return matrices;
        }



        /// <summary>
        /// Cached draw data, filled by CalculateDrawProperties and cleared by Update. Null means
        /// not yet computed.
        /// </summary>
        gPoints mPathPoints = null;
        vdArray<gPoints> mSectionPoints = null;
        vdArray<Matrix> mMatrixes = null;
        double mThickness2d = 0;


        /// <summary>
        /// Samples the path curves into points and trims them to the StartParam..EndParam range.
        /// </summary>
        gPoints getPathPoints(int arcsamples)
        {
            gPoints nPoints = UtilsForOpen.getCurvesPathPoints(mpath, arcsamples, UtilsForOpen.compareEquality);

            nPoints.Trim(this.StartParam, this.EndParam);
            // A trim that leaves one point gets a second point just above it in Z, twice the
            // linear tolerance away, so the frame builders still have a segment.
            if (nPoints.Count == 1)
                nPoints.Add(nPoints[0] + new gPoint(0, 0, Globals.DefaultLinearEquality * 2));

            return nPoints;
        }
        /// <summary>
        /// Samples each section in order and closes it, so the last point repeats the first and the
        /// loops that run to Count - 1 include the closing edge.
        /// </summary>
        vdArray<gPoints> getSectionPoints(int arcsamples)
        {
            vdArray<gPoints> sections = new vdArray<gPoints>();

            foreach (vdCurves curve in msections)
            {
                gPoints g = UtilsForOpen.getCurvesPathPoints(curve, arcsamples, UtilsForOpen.compareEquality);
                g.makeClosed();
                sections.AddItem(g);
            }
            return sections;
        }

        /// <summary>
        /// Fills the cache once. Later calls return at once, even with a different arcsamples,
        /// until Update clears it.
        /// </summary>
        void CalculateDrawProperties(int arcsamples)
        {
            // All three lists must exist; if any is null, the whole set is rebuilt together.
            if (mPathPoints != null && mSectionPoints != null && mMatrixes != null)
                return;

            mPathPoints = this.getPathPoints(arcsamples);
            mSectionPoints = getSectionPoints(arcsamples);
            mMatrixes = Generate3dPathMatrixes(mPathPoints, GenSectionMatrix);
            mThickness2d = 0;

            // mThickness2d is set only when there is one section, one straight segment along the
            // first matrix's Z, two matrices and parallel end Z axes. In that case it is the path
            // length measured along that Z. Otherwise it stays 0, which selects face drawing.
            if (mSectionPoints.Count != 1)
                return;
            if (mPathPoints.Count != 2)
                return;
            if (mMatrixes.Count != 2)
                return;
            if (!Globals.AreEqual(mMatrixes[0].Zdir.Dot(mMatrixes[1].Zdir), 1, 0.00001))
                return;
            // The second path point is taken into the first frame's local space, where a segment
            // straight along that frame's Z has zero X and Y.
            Matrix m1 = mMatrixes[0].GetInvertion();
            Vector v1 = new Vector(m1.Transform(mPathPoints[1]) - m1.Transform(mPathPoints[0]));
            // The segment must also run along that Z, or the raised sides would miss the path.
            if (!Globals.AreEqual(v1.x, 0, Globals.DefaultLinearEquality) || !Globals.AreEqual(v1.y, 0, Globals.DefaultLinearEquality))
                return;
            mThickness2d = v1.z;

        }
        /// <summary>
        /// Builds a standalone polyface in world space. Placement is applied to each vertex,
        /// because no render matrix is pushed here.
        /// </summary>
        public VectorDraw.Professional.vdFigures.vdPolyface ToMesh(int arcsamples)
        {
            // Zero or negative means the default sample count. The result is then clamped to at
            // most mArcSamples and at least 4, and the 4 wins when mArcSamples is smaller.
            if (arcsamples <= 0)
                arcsamples = vdIFCRenderProperties.mArcSamples;

            arcsamples = Math.Min(vdIFCRenderProperties.mArcSamples, arcsamples);
            arcsamples = Math.Max(4, arcsamples);

            CalculateDrawProperties(arcsamples);

            vdPolyface mesh = new vdPolyface();
            mesh.SelectingMode = VectorDraw.Render.PolyFaceSelectingMode.PickOutline;
            mesh.MatchProperties(this, this.Document);

            // Each section edge j between frames k and k+1 becomes one quad of four new vertices,
            // so vertices are not shared between quads.
            for (int i = 0; i < mSectionPoints.Count; i++)
            {
                gPoints sectionpoint = mSectionPoints[i];
                for (int j = 0; j < sectionpoint.Count - 1; j++)
                {
                    for (int k = 0; k < mMatrixes.Count - 1; k++)
                    {
                        mesh.VertexList.Add(this.Placement.Transform(mMatrixes[k].Transform(sectionpoint[j])));
                        mesh.VertexList.Add(this.Placement.Transform(mMatrixes[k].Transform(sectionpoint[j + 1])));
                        mesh.VertexList.Add(this.Placement.Transform(mMatrixes[k + 1].Transform(sectionpoint[j + 1])));
                        mesh.VertexList.Add(this.Placement.Transform(mMatrixes[k + 1].Transform(sectionpoint[j])));

                    }
                }
            }
            // Face indices are 1-based and groups of four end with -1. For eight vertices the list
            // is 1,2,3,4,-1,5,6,7,8,-1.
            for (int i = 0; i < mesh.VertexList.Count; )
            {
                mesh.FaceList.Add(++i);
                mesh.FaceList.Add(++i);
                mesh.FaceList.Add(++i);
                mesh.FaceList.Add(++i);
                mesh.FaceList.Add(-1);

            }

            // The caps are one contour polyface from all sections, copied under the first and last
            // frames.
            if (CoverTopFaces)
            {
                vdArray<ClippingOperation> faceoperation = new vdArray<ClippingOperation>();
                vdArray<gPoints> section = new vdArray<gPoints>();
                for (int i = 0; i < mSectionPoints.Count; i++)
                {
                    faceoperation.AddItem(msections[i].Operation);
                    // Each section is copied with a flag taken from whether its signed area is
                    // positive. Its Operation is collected at the same index, so msections and
                    // mSectionPoints must stay in the same order.
                    gPoints g1 = mSectionPoints[i].Clone(false, mSectionPoints[i].Area() > 0);
                    section.AddItem(g1);
                }

                // The clipper combines the contours by their operations; a null result leaves the
                // sweep without caps.
                ClippingPolyFace tpol1 = PolygonClipper.getCountoursPolyface(section, faceoperation);

                if (tpol1 != null)
                {
                    // The cap is flattened to the Z of the first section point, so it lies in the
                    // section plane before the frame transform.
                    double z = 0;
                    if (section.Count > 0 && section[0].Count > 0)
                        z = section[0][0].z;

                    for (int i = 0; i < tpol1.vertices.Count; i++)
                    {
                        tpol1.vertices[i].z = z;
                    }

                    // The cap's indices are shifted past the vertices already in the mesh and
                    // stored negated. For example, clipper index 3 with offset 40 becomes -43.
                    int offset = mesh.VertexList.Count;

                    for (int i = 0; i < tpol1.vertices.Count; i++)
                    {
                        mesh.VertexList.Add(this.Placement.Transform(mMatrixes[0].Transform(tpol1.vertices[i])));
                    }
                    // Steps of five assume each clipper face is four indices followed by a
                    // terminator.
                    for (int i = 0; i < tpol1.facelist.Count; i += 5)
                    {
                        mesh.FaceList.AddItem(-(Math.Abs(tpol1.facelist[i]) + offset));
                        mesh.FaceList.AddItem(-(Math.Abs(tpol1.facelist[i + 1]) + offset));
                        mesh.FaceList.AddItem(-(Math.Abs(tpol1.facelist[i + 2]) + offset));
                        mesh.FaceList.AddItem(-(Math.Abs(tpol1.facelist[i + 3]) + offset));
                        mesh.FaceList.AddItem(-1);
                    }

                    // The second copy of the cap uses the last frame and a new offset, so its
                    // indices point at its own vertices.
                    offset = mesh.VertexList.Count;

                    for (int i = 0; i < tpol1.vertices.Count; i++)
                    {
                        mesh.VertexList.Add(this.Placement.Transform(mMatrixes.last().Transform(tpol1.vertices[i])));
                    }
                    for (int i = 0; i < tpol1.facelist.Count; i += 5)
                    {
                        mesh.FaceList.AddItem(-(Math.Abs(tpol1.facelist[i]) + offset));
                        mesh.FaceList.AddItem(-(Math.Abs(tpol1.facelist[i + 1]) + offset));
                        mesh.FaceList.AddItem(-(Math.Abs(tpol1.facelist[i + 2]) + offset));
                        mesh.FaceList.AddItem(-(Math.Abs(tpol1.facelist[i + 3]) + offset));
                        mesh.FaceList.AddItem(-1);
                    }

                }
            }

            return mesh;

        }
        /// <summary>
        /// Finds snaps on the one quad whose selection tag matches SegCount. DrawFaces tags each
        /// quad with (i+1)*(j+1)*(k+1) during selection, and SegCount is divided by four before
        /// comparing.
        /// </summary>
        public override bool getOsnapPoints(VectorDraw.Geometry.Matrix object2viewcs, VectorDraw.Geometry.OsnapMode mode, VectorDraw.Geometry.gPoint pickPoi, VectorDraw.Geometry.gPoint LastPoi, int SegCount, VectorDraw.Geometry.OsnapPoints osnaps)
        {
            if (mode == OsnapMode.None)
                return false;

            // Recorded so the final return can tell whether any snap was added.
            int startcount = osnaps.Count;
            if (SegCount <= 0)
                return false;


            // Uses the full default sample count, and the cached data if it already exists.
            int arcsamples = vdIFCRenderProperties.mArcSamples;
            CalculateDrawProperties(arcsamples);

            int iSegCount2 = SegCount / 4;
            for (int i = 0; i < mSectionPoints.Count; i++)
            {
                gPoints sectionpoint = mSectionPoints[i];
                for (int j = 0; j < sectionpoint.Count - 1; j++)
                {
                    for (int k = 0; k < mMatrixes.Count - 1; k++)
                    {
                        // The product is not unique to one quad, so several quads can match. The
                        // edge branch below handles each one, while the surface branch returns at
                        // the first hit.
                        if (iSegCount2 == (i + 1) * (j + 1) * (k + 1))
                        {
                            gPoints quadrant = new gPoints(new gPoint[] { mMatrixes[k].Transform(sectionpoint[j]),
                                        mMatrixes[k].Transform(sectionpoint[j + 1]),
                                        mMatrixes[k+1].Transform(sectionpoint[j + 1]),
                                        mMatrixes[k+1].Transform(sectionpoint[j]) });

                            // The corners are brought into view space so they can be compared with
                            // the pick point there.
                            object2viewcs.Transform(quadrant);


                            // The NearOn|PerpOn test picks the modes that snap to a point on the face
                            // surface. The pick point's z is interpolated over either triangle of
                            // the quad, and the first hit returns at once. All other modes fall
                            // through to per-edge line snaps.
                            if ((mode & (OsnapMode.NearOn | OsnapMode.PerpOn)) != OsnapMode.None)
                            {
                                gPoint snappoint = new gPoint(pickPoi);

                                double z = snappoint.z;
                                bool intriangle = false;
                                if (Globals.PointInTriangle(pickPoi, quadrant[0], quadrant[1], quadrant[2]) && Globals.InterpolatePointInTriangle(pickPoi, quadrant[0], quadrant[1], quadrant[2], ref z))
                                {
                                    intriangle = true;
                                    snappoint.z = z;
                                }
                                else if (quadrant.Count > 3 && Globals.PointInTriangle(pickPoi, quadrant[2], quadrant[3], quadrant[0]) && Globals.InterpolatePointInTriangle(pickPoi, quadrant[2], quadrant[3], quadrant[0], ref z))
                                {
                                    intriangle = true;
                                    snappoint.z = z;
                                }

                                if (intriangle)
                                {
                                    osnaps.AddItem(new OsnapPoint(snappoint, mode, Matrix.Identity, Matrix.Identity, OsnapPoint.PointCoordSystem.ECS, this, osnaps.RenderingObject as IvdRenderViewProperties));
                                    return true;
                                }

                            }
                            else
                            {
                                // The quad is closed so the loop below also snaps on its fourth
                                // edge, back to the first corner.
                                quadrant.makeClosed();

                                for (int r = 0; r < quadrant.Count - 1; r++)
                                {
                                    vdLine l = new vdLine() { StartPoint = quadrant[r], EndPoint = quadrant[r + 1] };
                                    l.getOsnapPoints(Matrix.Identity, mode, pickPoi, LastPoi, -1, osnaps);
                                }



                            }

                        }
                    }
                }
            }
            // Returns true only if at least one snap point was added.
            return !(osnaps.Count == startcount);
        }
        /// <summary>
        /// Draws the sweep in the frame lists' local space; Draw has already pushed Placement.
        /// Prism-like sweeps draw as a thick polyline, ifcrender gets one polyface, and other
        /// renders get one quad call at a time.
        /// </summary>
        vdRender.DrawStatus DrawFaces(vdRender render)
        {
            int arcsamples = vdIFCRenderProperties.mArcSamples;
            CalculateDrawProperties(arcsamples);

            // The thick-polyline shortcut is skipped for selection, so picking still goes through
            // the tagged quads.
            if (mThickness2d != 0 && !(render is RenderSelect))
            {
                render.PushMatrix(mMatrixes[0]);
                render.DrawPLine(this, mSectionPoints[0], mThickness2d);
                render.PopMatrix();

            }
            else if (render is ifcrender)
            {
                // Vertices form a grid of section point j by frame k, stored j-major. With two
                // frames, the first quad's 1-based indices are 1,3,4,2, which are the corners
                // (j0,k0),(j1,k0),(j1,k1),(j0,k1).
                Int32Array faces = new Int32Array();
                gPoints vertices = new gPoints();
                for (int i = 0; i < mSectionPoints.Count; i++)
                {
                    gPoints sp = mSectionPoints[i];
                    for (int j = 0; j < sp.Count; j++)
                    {
                        for (int k = 0; k < mMatrixes.Count; k++)
                        {
                            vertices.Add(mMatrixes[k].Transform(sp[j]));
                            if (k < mMatrixes.Count - 1 && j < sp.Count - 1)
                            {
                                // The count after adding the vertex is its 1-based index, so frame
                                // k+1 is at offset + 1 and the next section point is
                                // mMatrixes.Count further on.
                                int offset = vertices.Count;
                                faces.AddItem(offset);
                                faces.AddItem(offset + mMatrixes.Count);
                                faces.AddItem(offset + mMatrixes.Count + 1);
                                faces.AddItem(offset + 1);
                                faces.AddItem(-1);
                            }
                        }
                    }
                }
                render.DrawPolyface(this, faces, vertices);
            }
            else
            {
                // Drawing stops early when the render status leaves None or when messages are
                // waiting in the queue.
                for (int i = 0; i < mSectionPoints.Count; i++)
                {
                    gPoints sectionpoint = mSectionPoints[i];
                    if (render.StatusDraw != vdRender.DrawStatus.None)
                        break;

                    for (int j = 0; j < sectionpoint.Count - 1; j++)
                    {
                        if (render.StatusDraw != vdRender.DrawStatus.None)
                            break;

                        for (int k = 0; k < mMatrixes.Count - 1; k++)
                        {
                            if (render.IsMessageQueEmpty() == false)
                                break;
                            // The tag lets getOsnapPoints find the picked quad again, and it is
                            // reset to -1 after the loops.
                            if (render is RenderSelect)
                                ((RenderSelect)render).ElementUserId = (i + 1) * (j + 1) * (k + 1);

                            render.DrawFace4(this, mMatrixes[k].Transform(sectionpoint[j]),
                                     mMatrixes[k].Transform(sectionpoint[j + 1]),
                                     mMatrixes[k + 1].Transform(sectionpoint[j + 1]),
                                     mMatrixes[k + 1].Transform(sectionpoint[j]), k == 0, true, true, true);
                        }
                    }
                }
                if ((render is RenderSelect))
                    ((RenderSelect)render).ElementUserId = -1;
            }


            // Caps are added to all three drawing paths above, but not in outline display or after
            // the render has stopped.
            if (this.CoverTopFaces)
            {
                // A hatch holds every section as a child with its own operation flag, so openings
                // can be cut from the fill.
                if (render.StatusDraw == vdRender.DrawStatus.None && render.Display != VectorDraw.Render.vdRender.DisplayMode.OutLine)
                {
                    VectorDraw.DrawElements.grHatch hatch = new grHatch();
                    for (int i = 0; i < mSectionPoints.Count; i++)
                    {

                        grPLine gpl = new grPLine();
                        gpl.Points.AddRange(mSectionPoints[i]);
                        hatch.Childs.AddItem(gpl);
                        hatch.operationFlag.AddItem(msections[i].Operation);
                    }
                    // The same hatch is drawn under the first and last frames to close both ends.
                    render.PushMatrix(mMatrixes[0]);
                    hatch.Draw(render);
                    render.PopMatrix();


                    render.PushMatrix(mMatrixes.last());
                    hatch.Draw(render);
                    render.PopMatrix();
                }
            }
            return render.StatusDraw;
        }

        /// <summary>
        /// Only Placement changes; sections and path keep their local coordinates. An identity
        /// matrix returns early and is not passed to the base.
        /// </summary>
        public override void Transformby(Matrix mat)
        {
            if (mat.IsUnitMatrix())
                return;

            // The product goes through the Placement setter, so it is cloned and recorded in
            // history.
            this.Placement *= mat;

            base.Transformby(mat);
        }
        /// <summary>
        /// Gets the boundingBox of the entity
        /// </summary>
        public override VectorDraw.Geometry.Box BoundingBox
        {
            // Computed by drawing the figure into a BoundingBoxRender, then cached in mBoundBox.
            // The second emptiness check inside the lock stops two threads from computing it
            // twice.
            get
            {

                if (mBoundBox.IsEmpty && !mBoundBox.IsCalculated)
                {
                    lock (this)
                    {
                        if (mBoundBox.IsEmpty)
                        {
                            VectorDraw.Render.BoundingBoxRender bRender = new VectorDraw.Render.BoundingBoxRender(1);
                            bRender.StartDraw(true);
                            if (bRender.Started)
                            {
                                this.Draw(bRender);
                                bRender.EndDraw();
                            }
                            mBoundBox.CopyFrom(bRender.BoundigBox);
                        }
                        return mBoundBox;
                    }
                }
                else
                    return mBoundBox;
            }
        }


        /// <summary>
        /// Clears the cache so the next draw, mesh or snap rebuilds it. Property setters do not do
        /// this themselves.
        /// </summary>
        public override void Update()
        {
            base.Update();
            this.mPathPoints = null;
            this.mSectionPoints = null;
            mMatrixes = null;
            mThickness2d = 0;
        }

        /// <summary>
        /// Returns the sweep as one polyface built with the default arc sample count.
        /// </summary>
        public override vdEntities Explode()
        {
            vdEntities ents = new vdEntities();

            ents.AddItem(this.ToMesh(0));



            return ents;
        }

        /// <summary>
        /// Builds a corner stretch for Generate3dPathMatrixes2. The matrix is moved into the plane
        /// of the three points, scaled in X by the mitre factor, and moved back.
        /// </summary>
        static void GetDiagonalScale(gPoint _p1, gPoint _p2, gPoint _p3, ref Matrix mat)
        {
            // The plane normal of the three points sets the 2D frame where the corner angle is
            // measured.
            Vector normal = Vector.NormalVector(_p1, _p2, _p3);
            mat.ApplyWCS2ECS(normal);

            gPoint p1 = mat.Transform(_p1);
            gPoint p2 = mat.Transform(_p2);
            gPoint p3 = mat.Transform(_p3);


            // v1 and v2 are unit vectors from the corner to its two neighbours, and v3 is their
            // average, which lies on the bisector.
            Vector v1 = new Vector();
            v1.x = p1.x - p2.x;
            v1.y = p1.y - p2.y;
            v1.z = p1.z - p2.z;
            v1.Normalize();

            Vector v2 = new Vector();
            v2.x = p3.x - p2.x;
            v2.y = p3.y - p2.y;
            v2.z = p3.z - p2.z;
            v2.Normalize();


            Vector v3 = new Vector();
            v3.x = (v1.x + v2.x) * 0.5;
            v3.y = (v1.y + v2.y) * 0.5;
            v3.z = (v1.z + v2.z) * 0.5;


            double edgescale = 1;
            // Opposite neighbours give a zero bisector, so Normalize fails and the scale stays 1.
            if (v3.Normalize())
            {

                double delangle;
                // The gap between the bisector and the incoming edge is half the corner angle. At
                // a right-angle corner it is 45°, so the scale is 1/sin 45° ≈ 1.414.
                delangle = Globals.getAngleDir(v3.x, v3.y) - Globals.getAngleDir(v1.x, v1.y);
                if (!Globals.AreEqual(delangle, Math.PI * 0.5, Globals.DefaultLinearEquality)
                    && !Globals.AreEqualAngle(delangle, 0))
                {
                    // Stretching by 1/sin keeps the section's width across the slanted joint, so
                    // it matches the plain width on each segment.
                    edgescale = Math.Abs(1.0 / Math.Sin(delangle));
                }

            }


            mat.ScaleMatrix(edgescale, 1, 1);


            mat.ApplyECS2WCS(normal);
        }
        /// <summary>
        /// Works like the ref version but returns the scale and hands back the bend-plane normal,
        /// which Generate3dPathMatrixes uses to fix each frame's second axis.
        /// </summary>
        static double GetDiagonalScale(gPoint _p1, gPoint _p2, gPoint _p3, out Vector normal)
        {

            gPoint p1 = _p1;
            gPoint p2 = _p2;
            gPoint p3 = _p3;

            // Three collinear points have no normal; the caller then gets a null normal and scale
            // 1.
            if (!Vector.CalculateNormal3P(_p1, _p2, _p3, out normal))
            {
                normal = null;
                return 1;
            }
            Matrix normalmatrix = new Matrix();
            normalmatrix.ApplyWCS2ECS(normal);

            p1 = normalmatrix.Transform(_p1);
            p2 = normalmatrix.Transform(_p2);
            p3 = normalmatrix.Transform(_p3);


            // Same construction as the ref version: unit vectors out of the corner p2, then their
            // normalised average as the bisector.
            Vector v1 = new Vector(p2, p1);
            Vector v2 = new Vector(p2, p3);
            v1.Normalize();
            v2.Normalize();
            Vector v3 = (v1 + v2) * 0.5;

            double edgescale = 1;
            if (v3.Normalize())
            {

                double delangle;
                delangle = Globals.getAngleDir(v3.x, v3.y) - Globals.getAngleDir(v1.x, v1.y);
                // A 90° gap means a straight run, and a zero gap means a fold back. Both keep
                // scale 1; otherwise a 60° corner gives a 30° gap and scale 2.
                if (!Globals.AreEqualAngle(delangle, Math.PI * 0.5)
                    && !Globals.AreEqualAngle(delangle, 0))
                {
                    edgescale = Math.Abs(1.0 / Math.Sin(delangle));
                }

            }

            return edgescale;
        }



        /// <summary>
        /// Locked on the figure, so drawing and the bounding box calculation do not rebuild the
        /// shared cache at the same time.
        /// </summary>
        public override vdRender.DrawStatus Draw(vdRender render)
        {
            lock (this)
            {
                // When ListStart returns true, the current render status is returned and no
                // drawing is done here.
                if (ListStart(render))
                    return render.StatusDraw;
                VectorDraw.Render.vdRender.DrawStatus dstatus = base.Draw(render);
                if (dstatus == vdRender.DrawStatus.None)
                {
                    // Placement is pushed only if the base draw left the status at None, and it is
                    // popped right after DrawFaces.
                    render.PushMatrix(Placement);

                    dstatus = DrawFaces(render);
                    render.PopMatrix();

                }
                AfterDraw(render);
                if (ListEnd(render))
                    dstatus = render.StatusDraw;
                return dstatus;
            }
        }
    }
}
