/*
 * Figure that sweeps one or more closed 2D sections around an axis. The sweep runs from StartParam
 * to EndParam, measured as fractions of a full turn, and both ends can be capped. Section points
 * and per-step rotation matrices are built lazily by CalculateDrawProperties and kept until Update
 * clears them. ToMesh, getOsnapPoints and DrawFaces all read these caches, and BoundingBox reads
 * them through Draw. The cached data is in the local frame, and Placement then positions it:
 * ToMesh applies it to every vertex, while Draw pushes it on the render stack. Property setters
 * record undo history through AddHistory, and Serialize and DeSerialize use the same field names.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using VectorDraw.Generics;
using VectorDraw.Geometry;
using VectorDraw.Geometry.GpcWrapper;
using VectorDraw.Professional.ComponentModel;
using VectorDraw.Professional.vdCollections;
using VectorDraw.Professional.vdFigures;
using VectorDraw.Professional.vdObjects;
using VectorDraw.Professional.vdPrimaries;
using VectorDraw.Render;
using VectorDraw.Serialize;


namespace vdIFC
{
	/// <summary>
	/// Represents a revolved section.
	/// </summary>
	[ComDefaultInterface(typeof(IvdSectionRevolved))]
	[ClassInterface(ClassInterfaceType.None)]
	[Guid("3DAE6CF7-8EF1-4BA0-81B2-111DE505463E")]
	[ComVisible(true)]
	public class vdSectionRevolved : vdFigure, vdIFC.IToPolyface, IvdSectionRevolved
	{

		#region Privates
		/// <summary>
		/// Sweep parameters are fractions of a full revolution, since the angle is param * 2π; the
		/// defaults 0 and 1 give a 360° sweep.
		/// </summary>
		double mstartparam = 0.0;
		vdPolyCurves msections = new vdPolyCurves();
		/// <summary>
		/// The revolve axis defaults to +Z through the origin.
		/// </summary>
		Vector mAxis = new Vector(0.0, 0.0, 1.0);
		gPoint mAxisOrigin = new gPoint();
		double mendparam = 1.0;
	
		bool mcovertopfaces = true;
		/// <summary>
		/// Matrix that places the local swept geometry in world space.
		/// </summary>
		VectorDraw.Geometry.Matrix mworldmatrix = new VectorDraw.Geometry.Matrix();
		#endregion

		#region Constructors/Overrides
		public vdSectionRevolved()
			: base()
		{
		}

		public vdSectionRevolved(vdDocument doc)
			: this()
		{
			if (doc != null)
			{
				// Binds the figure to the document and applies that document's defaults only when
				// a document is given.
				this.SetUnRegisterDocument(doc);
				this.setDocumentDefaults();		
			}
		}
		public override void Serialize(Serializer serializer)
		{
			base.Serialize(serializer);
			serializer.Serialize(msections, "Sections");
			serializer.Serialize(Axis, "Axis");
			serializer.Serialize(AxisOrigin, "AxisOrigin");
			serializer.Serialize(Placement, "Placement");
			serializer.Serialize(this.StartParam, "StartParam");
			serializer.Serialize(this.EndParam, "EndParam");
			serializer.Serialize(this.CoverTopFaces, "CoverTopFaces");
		}

		public override bool DeSerialize(DeSerializer deserializer, string fieldname, object value)
		{
			// The field names must match those written by Serialize. Sections is assigned
			// directly, while the other fields go through their setters, which copy the values.
			if (base.DeSerialize(deserializer, fieldname, value))
				return true;

			if (fieldname == "Sections") msections = value as vdPolyCurves;
			else if (fieldname == "Axis") Axis = (value as Vector);
			else if (fieldname == "AxisOrigin") AxisOrigin = (value as gPoint);
			else if (fieldname == "Placement") Placement = (value as VectorDraw.Geometry.Matrix);
			else if (fieldname == "StartParam") StartParam = (double)(value);
			else if (fieldname == "EndParam") EndParam = (double)(value);
			else if (fieldname == "CoverTopFaces") CoverTopFaces = (bool)(value);
			else return false;

			return true;
		}

		protected override void OnOwnerChanged()
		{
			base.OnOwnerChanged();
		}
	
		public override VectorDraw.Geometry.Matrix ECSMatrix
		{
			get
			{
				// Gives a new matrix built from Placement rather than the stored instance.
				return new VectorDraw.Geometry.Matrix(Placement);
			}
		}

	
		public override void MatchProperties(vdPrimary _from, vdDocument thisdocument)
		{
			if (this == _from)
				return;
			
			base.MatchProperties(_from, thisdocument);
			vdSectionRevolved from = _from as vdSectionRevolved;

			if (from == null)
				return;

			// Sections is cloned explicitly. Axis, AxisOrigin and Placement are copied by their
			// own setters, so the two figures never share these objects.
			Sections = from.Sections.Clone();
			Axis = from.Axis;
			AxisOrigin = from.AxisOrigin;
			Placement = from.Placement;
			StartParam = from.StartParam;
			EndParam = from.EndParam;
			this.CoverTopFaces = from.CoverTopFaces;
		}

		protected override void OnDocumentSelected(VectorDraw.Professional.vdObjects.vdDocument document)
		{
			base.OnDocumentSelected(document);
			// The section curves follow the figure into the selected document.
			msections.SetUnRegisterDocument(document);
		}

		#endregion

		#region IvdSectionRevolved Members

		public bool CoverTopFaces
		{
			get
			{
				return this.mcovertopfaces;
			}
			set
			{
				// None of these setters clear the cached points or matrices. Update must run
				// before a changed value affects drawing, meshing or snapping.
				this.AddHistory("CoverTopFaces", value);
				this.mcovertopfaces = value;
			}
		}

		public double StartParam
		{
			get
			{
				return this.mstartparam;
			}
			set
			{
				this.AddHistory("StartParam", value);
				this.mstartparam = value;
			}
		}

		public double EndParam
		{
			get
			{
				return this.mendparam;
			}
			set
			{
				this.AddHistory("EndParam", value);
				this.mendparam = value;
			}
		}


		/// <summary>
		/// Gets or sets a matrix used to position the section in 3D space. 
		/// </summary>
		[System.ComponentModel.Browsable(false)]
		public VectorDraw.Geometry.Matrix Placement
		{
			get
			{
				if (this.mworldmatrix == null) 
					this.mworldmatrix = new VectorDraw.Geometry.Matrix();
				return this.mworldmatrix;
			}
			set
			{
				this.AddHistory("Placement", value);
				// A null value resets to a new default matrix. Any other value is stored as a
				// clone, so later edits to the caller's matrix have no effect.
				if (value == null)
				{
					this.mworldmatrix = new VectorDraw.Geometry.Matrix();
					return;
				}
				this.mworldmatrix = value.Clone() as VectorDraw.Geometry.Matrix;
			}
		}

		/// <summary>
		/// Gets or sets the PolyCurves base for this Surface of revolution. The PolyCurves have to be closed. 
		/// </summary>
		public vdPolyCurves Sections
		{
			get
			{
				return msections;
			}
			set
			{
				this.AddHistory("Sections", value);
				msections = value;
			}
		}

	

		/// <summary>
		/// Gets or sets revolve axis unit vector
		/// </summary>
		public Vector Axis
		{
			get
			{
				return this.mAxis;
			}
			set
			{
				this.AddHistory("Axis", value);
				// Null resets the axis to a new default Vector. Otherwise a copy is stored, so the
				// caller's vector can change without moving the axis.
				if (value == null)
				{
					this.mAxis = new Vector();
					return;
				}
				this.mAxis = ((gPoint)value).Clone() as Vector;
			}
		}

		/// <summary>
		/// Gets or sets revolve axis origin point
		/// </summary>
		public gPoint AxisOrigin
		{
			get
			{
				return this.mAxisOrigin;
			}
			set
			{
				this.AddHistory("AxisOrigin", value);
				if (value == null)
				{
					this.mAxisOrigin = new gPoint();
					return;
				}
				this.mAxisOrigin = value.Clone() as gPoint;
			}
		}
	

		#endregion


		#region private pipeline methods

	
		vdArray<gPoints> mSectionPoints;
		vdArray<VectorDraw.Geometry.Matrix> mMatrixes;

		/// <summary>
		/// Samples each section with arcsamples points per arc and closes the result. The list
		/// keeps the order of msections, which ToMesh and DrawFaces rely on when they read
		/// msections[i].Operation for point list i.
		/// </summary>
		private vdArray<gPoints> getSectionPoints(int arcsamples)
		{
			vdArray<gPoints> points = new vdArray<gPoints>();
			foreach (vdCurves c in this.msections)
			{
				gPoints p = UtilsForOpen.getCurvesPathPoints(c, arcsamples, UtilsForOpen.compareEquality);
				p.makeClosed();
				points.AddItem(p);				
			}
			return points;
		}

	
		/// <summary>
		/// Builds arcsamples + 1 matrices. Each one moves AxisOrigin to zero, aligns Axis with Z,
		/// rotates about Z, then undoes both steps. Example: StartParam 0, EndParam 0.25 and
		/// arcsamples 4 give interval 0.0625 and angles 0, π/8, π/4, 3π/8 and π/2, which is a
		/// quarter turn with five matrices and four bands of faces.
		/// </summary>
		vdArray<VectorDraw.Geometry.Matrix> Generate3dPathMatrixes(int arcsamples)
		{
			vdArray<VectorDraw.Geometry.Matrix> list = new vdArray<VectorDraw.Geometry.Matrix>();
			double interval = (this.EndParam - this.StartParam) / arcsamples;
			for (int i = 0; i <= arcsamples; i++)
			{
				double angle = (StartParam + (i * interval))*Math.PI*2.0;
				VectorDraw.Geometry.Matrix m = new VectorDraw.Geometry.Matrix();
				m.TranslateMatrix(mAxisOrigin*-1.0);
				m.ApplyWCS2ECS(this.Axis);
				m.RotateZMatrix(angle);
				m.ApplyECS2WCS(this.Axis);
				m.TranslateMatrix(mAxisOrigin);
				list.AddItem(m);
			}

			return list;
		}

		private void CalculateDrawProperties(int arcsamples)
		{
			// Once both caches exist, the call returns at once even if arcsamples differs. The
			// sample count of the first caller after Update is used until the next Update.
			if (mSectionPoints != null && mMatrixes != null)
				return;

			mSectionPoints = this.getSectionPoints(arcsamples);
			mMatrixes = Generate3dPathMatrixes(arcsamples);
		}


		#endregion

		#region IvdPipe Members

		/// <summary>
		/// Generates a vdPolyface object containing a mesh for this sectionRevolved
		/// </summary>
		/// <param name="arcsamples">mesh quality in circle arcs</param>
		/// <returns>polyface mesh</returns>
		public vdPolyface ToMesh(int arcsamples)
		{
			// Zero or negative requests use the default count. The value is then capped at
			// vdIFCRenderProperties.mArcSamples and raised to at least 4, so a request of 2
			// becomes 4.
			if (arcsamples <= 0)
				arcsamples = vdIFCRenderProperties.mArcSamples;
			arcsamples = Math.Min(vdIFCRenderProperties.mArcSamples, arcsamples);
			arcsamples = Math.Max(4, arcsamples);
			CalculateDrawProperties(arcsamples);
						
			vdPolyface pface = new vdPolyface() { SelectingMode = PolyFaceSelectingMode.GroupPolyfaceSelection };
			pface.MatchProperties(this, this.Document);			

			// Each section edge j at each sweep step i becomes a quad of four new vertices: the
			// edge at step i, then reversed at step i + 1, each mapped through Placement. Vertices
			// are not shared, so a closed section of P points with M matrices adds 4 * (P - 1) *
			// (M - 1) vertices.
			foreach (gPoints points in this.mSectionPoints)
			{
				for (int j = 0; j < points.Count - 1; j++)
				{
					for (int i = 0; i < mMatrixes.Count - 1; i++)
					{
						pface.VertexList.Add(Placement.Transform(mMatrixes[i].Transform(points[j])));
						pface.VertexList.Add(Placement.Transform(mMatrixes[i].Transform(points[j + 1])));
						pface.VertexList.Add(Placement.Transform(mMatrixes[i + 1].Transform(points[j + 1])));
						pface.VertexList.Add(Placement.Transform(mMatrixes[i + 1].Transform(points[j])));
					}
				}
			}

			// Face indices are 1-based, with every run of four consecutive vertices forming one
			// face ended by -1. Vertices 1 to 4 give 1,2,3,4,-1 and vertices 5 to 8 give the next
			// face. This depends on the vertex count being a multiple of four, which the loop
			// above guarantees.
			int count = 0;
			while (count < pface.VertexList.Count)
			{
				pface.FaceList.Add(++count);
				pface.FaceList.Add(++count);
				pface.FaceList.Add(++count);
				pface.FaceList.Add(++count);
				pface.FaceList.Add(-1);
			}

			if (!CoverTopFaces)
				return pface;

			// The caps combine every section outline with its clipping operation into one polygon
			// mesh from PolygonClipper. Each outline is cloned with a flag chosen by the sign of
			// its area.
			vdArray<ClippingOperation> operationFlag = new vdArray<ClippingOperation>();
			vdArray<gPoints> points2d = new vdArray<gPoints>();
			for (int i = 0; i < mSectionPoints.Count; i++)
			{
				operationFlag.AddItem(msections[i].Operation);
				gPoints p = mSectionPoints[i].Clone(false, mSectionPoints[i].Area() > 0.0) ;
				points2d.AddItem(p);
			}

			ClippingPolyFace clip = PolygonClipper.getCountoursPolyface(points2d, operationFlag);
			if (clip != null)
			{
				// All cap vertices are set to the z of the first point of the first section, so
				// the caps assume planar sections.
				double heigth = 0.0;
				if (points2d.Count > 0 && points2d[0].Count > 0)
					heigth = points2d[0][0].z;

				for (int i = 0; i < clip.vertices.Count; i++)
				{
					clip.vertices[i].z = heigth;
				}

				// Clip indices are read in groups of five, four corners plus a terminator. Each
				// index has its sign stripped, is shifted by the vertex count before the cap, and
				// is stored negated. The start cap uses the first sweep matrix, and the second
				// block repeats this with the last matrix for the end cap.
				int offset = pface.VertexList.Count;
				for (int i = 0; i < clip.vertices.Count; i++)
				{					
					pface.VertexList.Add(Placement.Transform(mMatrixes[0].Transform(clip.vertices[i])));
					
				}
				for (int i = 0; i < clip.facelist.Count; i += 5)
				{
					pface.FaceList.AddItem(-(Math.Abs(clip.facelist[i + 0]) + offset));
					pface.FaceList.AddItem(-(Math.Abs(clip.facelist[i + 1]) + offset));
					pface.FaceList.AddItem(-(Math.Abs(clip.facelist[i + 2]) + offset));
					pface.FaceList.AddItem(-(Math.Abs(clip.facelist[i + 3]) + offset));
					pface.FaceList.AddItem(-1);
				}

				offset = pface.VertexList.Count;
				for (int i = 0; i < clip.vertices.Count; i++)
				{
					pface.VertexList.Add(Placement.Transform(mMatrixes.last().Transform(clip.vertices[i])));

				}
				for (int i = 0; i < clip.facelist.Count; i += 5)
				{
					pface.FaceList.AddItem(-(Math.Abs(clip.facelist[i + 0]) + offset));
					pface.FaceList.AddItem(-(Math.Abs(clip.facelist[i + 1]) + offset));
					pface.FaceList.AddItem(-(Math.Abs(clip.facelist[i + 2]) + offset));
					pface.FaceList.AddItem(-(Math.Abs(clip.facelist[i + 3]) + offset));
					pface.FaceList.AddItem(-1);
				}

			}
			return pface;
		}


		public override bool getOsnapPoints(VectorDraw.Geometry.Matrix object2viewcs, OsnapMode mode, gPoint pickPoi, gPoint LastPoi, int SegCount, OsnapPoints osnaps)
		{
			// Returns false for OsnapMode.None or a non-positive SegCount. Otherwise it shares the
			// caches built at the default sample count.
			if (mode == OsnapMode.None)
				return false;

			int count = osnaps.Count;				

			if (SegCount <= 0)
				return false;

			int arcsamples = vdIFCRenderProperties.mArcSamples;
			CalculateDrawProperties(arcsamples);

			// Only quads whose id (k + 1) * (j + 1) * (i + 1) equals SegCount / 4 are tested,
			// using the same formula DrawFaces uses for ElementUserId. For example, SegCount 24
			// gives 6, which matches k=0, j=1, i=2 as well as other combinations with the same
			// product.
			int cycleprec = SegCount / 4;
			for (int k = 0; k < mSectionPoints.Count; k++)
			{
				gPoints points = mSectionPoints[k];
				for (int j = 0; j < points.Count - 1; j++)
				{
					for (int i = 0; i < mMatrixes.Count - 1; i++)
					{
						if (cycleprec != (k + 1) * (j + 1) * (i + 1))
							continue;

						gPoints tr = new gPoints(new gPoint[] {
                            mMatrixes[i].Transform(points[j]),
                            mMatrixes[i].Transform(points[j + 1]),
                            mMatrixes[i + 1].Transform(points[j+1]),
                            mMatrixes[i + 1].Transform(points[j])});
						
						object2viewcs.Transform( tr);
						// For near and perpendicular modes, the pick point is tested against
						// triangles 0-1-2 and 2-3-0 of the quad in view coordinates. Its z is
						// interpolated from the triangle, and the first hit adds one point and
						// returns at once. For other modes, each of the four closed edges is
						// passed to a temporary vdLine.
						if ((mode & (OsnapMode.NearOn | OsnapMode.PerpOn)) != OsnapMode.None)
						{
							gPoint pp = new gPoint(pickPoi);
							double zz = pp.z;
							bool intriangle = false;
							if (Globals.PointInTriangle(pickPoi, tr[0], tr[1], tr[2]) && Globals.InterpolatePointInTriangle(pickPoi, tr[0], tr[1], tr[2], ref zz))
							{
								intriangle = true;
								pp.z = zz;
							}
							else if (tr.Count > 3 && Globals.PointInTriangle(pickPoi, tr[2], tr[3], tr[0]) && Globals.InterpolatePointInTriangle(pickPoi, tr[2], tr[3], tr[0], ref zz))
							{
								intriangle = true;
								pp.z = zz;
							}

							if (intriangle)
							{
								osnaps.AddItem(new OsnapPoint(pp, mode, VectorDraw.Geometry.Matrix.Identity, VectorDraw.Geometry.Matrix.Identity, OsnapPoint.PointCoordSystem.WorldCs, this, osnaps.RenderingObject as IvdRenderViewProperties));
								return true;
							}
						}
						else
						{
							tr.makeClosed();							
							for (int n = 0; n < tr.Count - 1; n++)
							{
								vdLine line = new vdLine() { StartPoint = tr[n], EndPoint = tr[n + 1] };
								line.getOsnapPoints(VectorDraw.Geometry.Matrix.Identity, mode, pickPoi, LastPoi, -1, osnaps);
							}
						}

					}
				}
			}



			// True only when at least one snap point was added.
			return osnaps.Count != count;
		}

		private VectorDraw.Render.vdRender.DrawStatus DrawFaces(vdRender render)
		{  
			int arcsamples = vdIFCRenderProperties.mArcSamples;
			CalculateDrawProperties(arcsamples);

			// The ifcrender path builds one polyface with shared vertices stored point-major:
			// every matrix for point j, then point j + 1. With M matrices, ind is the 1-based
			// index of vertex (j,i), its neighbour at the next point is ind + M, and the diagonal
			// is ind + M + 1. For M = 3, the first face is 1,4,5,2. Indices keep counting across
			// sections because the vertex list is shared.
			if (render is ifcrender)
			{
				Int32Array faceslist = new Int32Array();
				gPoints vertices = new gPoints();
				for (int k = 0; k < mSectionPoints.Count; k++)
				{
					gPoints points = mSectionPoints[k];
					for (int j = 0; j < points.Count; j++)
					{
						for (int i = 0; i < mMatrixes.Count; i++)
						{
							vertices.Add(mMatrixes[i].Transform(points[j]));
							if (i < mMatrixes.Count - 1 && j < points.Count - 1)
							{
								int ind = vertices.Count;
								faceslist.AddItem(ind);
								faceslist.AddItem(ind + mMatrixes.Count);
								faceslist.AddItem(ind + mMatrixes.Count + 1);
								faceslist.AddItem(ind + 1);
								faceslist.AddItem(-1);
							}
						}
					}
				}

				render.DrawPolyface(this, faceslist, vertices);

			}
			else
			{
				// Other renderers draw each quad with DrawFace4 and stop early on a failed status
				// or pending messages. Selection renderers tag each quad with the id that
				// getOsnapPoints matches, and the tag is reset to -1 afterwards.
				for (int k = 0; k < mSectionPoints.Count; k++)
				{
					gPoints points = mSectionPoints[k];
					if (render.StatusDraw != vdRender.DrawStatus.Successed)
						break;
					for (int j = 0; j < points.Count - 1; j++)
					{
						if (render.StatusDraw != vdRender.DrawStatus.Successed)
							break;
						for (int i = 0; i < mMatrixes.Count - 1; i++)
						{
							if (!render.IsMessageQueEmpty())
								break;
							if (render is VectorDraw.Render.RenderSelect)
							{
								(render as VectorDraw.Render.RenderSelect).ElementUserId = (k + 1) * (j + 1) * (i + 1);
							}
							render.DrawFace4(this, 
								mMatrixes[i].Transform(points[j]),
								mMatrixes[i].Transform(points[j + 1]),
								mMatrixes[i + 1].Transform(points[j + 1]),
								mMatrixes[i + 1].Transform(points[j]), i == 0, true, true, true);
						}
					}
				}

				if (render is VectorDraw.Render.RenderSelect)
				{
					(render as VectorDraw.Render.RenderSelect).ElementUserId = -1;
				}
			}

			if (!CoverTopFaces)
				return render.StatusDraw;

			// Caps are skipped in FlatFrame mode. One hatch holding every section outline with its
			// operation is drawn twice: under the first sweep matrix and under the last.
			if (render.StatusDraw == vdRender.DrawStatus.Successed &&
				render.Display != vdRender.DisplayMode.FlatFrame)
			{
				VectorDraw.DrawElements.grHatch elem = new VectorDraw.DrawElements.grHatch();
				for (int i = 0; i < mSectionPoints.Count; i++)
				{
					VectorDraw.DrawElements.grPLine p = new VectorDraw.DrawElements.grPLine();
					p.Points.AddRange(mSectionPoints[i]);
					elem.Childs.AddItem(p);
					elem.operationFlag.AddItem(msections[i].Operation);
				}
				render.PushMatrix(mMatrixes[0]);
				elem.Draw(render);
				render.PopMatrix();
				render.PushMatrix(mMatrixes.last());
				elem.Draw(render);
				render.PopMatrix();
			}

			return render.StatusDraw;
		}

		public override void Transformby(VectorDraw.Geometry.Matrix mat)
		{
			// An identity matrix is ignored. Other transforms build up in Placement, and the
			// cached local points and matrices stay valid because Placement is applied after them.
			if (mat.IsUnitMatrix())
				return;
			Placement = Placement * mat;			
			base.Transformby(mat);
		}

		#endregion

		#region vdPrimary
		public override VectorDraw.Geometry.Box BoundingBox
		{
			get
			{
				// The box is computed once by drawing into a BoundingBoxRender, with the empty
				// check repeated inside the lock. Draw takes the same lock on this, which is
				// allowed because C# monitors are re-entrant.
				if (this.mBoundBox.IsEmpty && !mBoundBox.IsCalculated)
				{
					lock (this)
					{
						if (this.mBoundBox.IsEmpty)
						{
							VectorDraw.Render.BoundingBoxRender render = new VectorDraw.Render.BoundingBoxRender(1.0);
							render.StartDraw(true);
							if (render.Started)
							{
								this.Draw(render);
								render.EndDraw();
							}
							mBoundBox.CopyFrom(render.BoundigBox);
						}
						return this.mBoundBox;
					}
				}
				else
					return this.mBoundBox;

			}
		}

		public override void Update()
		{
			base.Update();
			// Clearing both caches makes the next draw, mesh or snap request rebuild the section
			// points and matrices from the current properties.
			mSectionPoints = null;
			mMatrixes = null;
		}

		public override vdEntities Explode()
		{
			vdEntities ret = new vdEntities();
			// Explodes into a single polyface built with the default sample count.
			ret.AddItem(ToMesh(0));
			return ret;
		}

		public override VectorDraw.Render.vdRender.DrawStatus Draw(vdRender render)
		{
			lock (this)
			{
				// When ListStart reports true, the current status is returned without drawing the
				// faces. Otherwise the faces are drawn with Placement pushed, so DrawFaces works
				// in local coordinates.
				if (base.ListStart(render))
					return render.StatusDraw;

				VectorDraw.Render.vdRender.DrawStatus status = base.Draw(render);
				if (status == vdRender.DrawStatus.Successed)
				{
					render.PushMatrix(Placement);
					DrawFaces(render);
					render.PopMatrix();
				}
				base.AfterDraw(render);
				if (base.ListEnd(render))
					status = render.StatusDraw;

				return status;
			}
		}		

		#endregion

	}
}
