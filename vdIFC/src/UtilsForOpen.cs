/*
 * Converts IFC geometry read through GeometryGym into VectorDraw figures. createfigures walks the
 * items of a representation and hands each one to createfiguresItem. That method picks a layer and
 * builds polyfaces, polylines, curves, swept or revolved sections, or block inserts, then styles
 * each result, transforms it by the caller's matrix and adds it to the target entity collection.
 * Boolean operands and solids recurse through createPFACE; BooleanResult meshes both sides and
 * then combines or slices them. Profiles come from GetProfilesCurves, curves from CurvePoints and
 * fillcurvepoints, and placements become matrices through PlaceMentMatrix. Colours and textures
 * pass through the fillstyle overloads and SetColor against a shared reference figure, and
 * unsupported objects are recorded in the static dictionary.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using VectorDraw.Geometry;
using VectorDraw.Geometry.GpcWrapper;
using VectorDraw.Professional.Constants;
using VectorDraw.Professional.vdCollections;
using VectorDraw.Professional.vdFigures;
using VectorDraw.Professional.vdObjects;
using VectorDraw.Professional.vdPrimaries;
using vdIFC;
using GeometryGym.Ifc;
using VectorDraw.Generics;
using VectorDraw.Render;
using VectorDraw.SolidModel;
using System.Runtime.InteropServices;
using System.Drawing.Imaging;
using VectorDraw.Professional.Exceptions;

namespace vdIFC
{
  /// <summary>
  /// Static helpers used while reading a model. Apart from the constants, the only state is the
  /// static dictionary of unhandled objects, and it lives as long as the process.
  /// </summary>
  internal static class UtilsForOpen
  {
    #region Constants
    /// <summary>
    /// Segment count given to the cone, cylinder and sphere builders in createPFACE. The sphere
    /// uses it for both of its sample directions.
    /// </summary>
    public const int ArcSolidSamples = 16;
    /// <summary>
    /// Tolerance that ClearPathPoints installs as the global linear and point equality while it
    /// cleans a path. getCurvesPathPoints has a parameter with the same name that hides this
    /// constant inside that method.
    /// </summary>
    public const double compareEquality = 5e-05;
    /// <summary>
    /// Tolerance that ClearPathPoints installs as the global vector equality for the
    /// collinear-point pass.
    /// </summary>
    public const double vectorEquality = 1e-05;
    public const int MaxFaceListClear = 0;
    #endregion


    /// <summary>
    /// Cuts pf in place with the plane through origin whose normal is direction, and adds cover
    /// faces on the cut when CreateCoverFaces is set. It reports progress to the document's meter
    /// and uses the clipper's default tolerance. The returned value is true on every path through
    /// this method.
    /// </summary>
    public static bool Slice(vdPolyface pf, gPoint origin, Vector direction, bool CreateCoverFaces, bool CreatedFacesEdgesVisibility,IfcProduct product, vdDocument doc)
    {
      ClippingOperations.Slice(pf, origin, direction, CreateCoverFaces, doc.MeterProgress, ClippingOperations.DefaultEquality, null, true); 
      return true;
    }
    /// <summary>
    /// Writes the boolean combination of A and B into result, reporting progress to the document's
    /// meter and using the default clipping tolerance. Callers check result.FaceList to see whether
    /// the operation produced anything.
    /// </summary>
    public static void CombinePolyfacesEx(vdPolyface result , vdPolyface A, vdPolyface B, BooleanOperation operation,IfcProduct product, vdDocument doc)
    {
      ClippingOperations.Combine(result, A, B, operation, doc.MeterProgress, ClippingOperations.DefaultEquality, false);
    }
    /// <summary>
    /// Rounds the corner at p2 between segments p1-p2 and p2-p3 with the given radius. p12 receives
    /// the tangent point on the first segment, p23 the one on the second, and the return value is
    /// the bulge of the arc from p12 to p23. When FilletLineLine reports failure, it returns 0 and
    /// leaves both points null. The profile builders read that 0 as "keep the sharp corner".
    /// </summary>
    public static double filletradius(double radius, gPoint p1, gPoint p2, gPoint p3 , out gPoint p12, out gPoint p23)
    {
      double bulge = 0;
      p12 = null;
      p23 = null;
      // The sign of the triangle's area gives the turning direction. A positive area swaps the two
      // end points so that FilletLineLine always sees the corner in one orientation.
      double area = Globals.GetAreaFrom3Pts(p1, p2, p3);
      if (area > 0)
      {
        gPoint temp = p1;
        p1 = p3;
        p3 = temp;
      }
      double distancefromconer, angle1, angle2;
      // p2 is passed both as the end of the first line and as the start of the second. The segment
      // midpoints identify which part of each line is meant. p00 receives the fillet centre, and
      // angle1 and angle2 the directions from the centre to the two tangent points, so Polar from
      // p00 by the radius gives those points.
      if (Fillet.FilletLineLine(radius, ref p1, ref p2, ref p3, ref p2, gPoint.MidPoint(p1, p2), gPoint.MidPoint(p2, p3), out gPoint p00, out distancefromconer, out angle1, out angle2))
      {
        p12 = p00.Polar(angle1, radius);
        p23 = p00.Polar(angle2, radius);
        // The centre argument is a fresh origin point, so the bulge is taken from the radius and
        // the two angles only.
        bulge = Globals.Arc2Bulge(new gPoint(), radius, angle1, angle2);
        // Undoes the earlier swap so that p12 lies on the caller's p1-p2 and p23 on p2-p3. The
        // bulge sign is negated because the arc is now walked the other way round.
        if (area > 0)
        {
          gPoint p = p12;
          p12 = p23;
          p23 = p;
          bulge *= -1;
        }
        
      }
      return bulge;
    }
    
    /// <summary>
    /// Strips points from pts in place under this class's tolerances. It saves the three global
    /// equality defaults, installs compareEquality and vectorEquality, removes duplicate points and
    /// then points lying in line with their neighbours, and restores the saved values. Duplicates
    /// are removed first, so the collinear pass sees distinct consecutive points.
    /// </summary>
    public static void ClearPathPoints(gPoints pts)
    {
      // The previous global values are kept so that the global state after the call is the same as
      // before it.
      double SAVE_VDDEFAULTLINEAREQUALITY = Globals.DefaultLinearEquality;
      double SAVE_VDDEFAULTPOINTEQUALITY = Globals.DefaultPointEquality;
      double SAVE_VDDEFAULTVECTOREQUALITY = Globals.DefaultVectorEquality;
      Globals.DefaultLinearEquality = compareEquality;
      Globals.DefaultPointEquality = compareEquality;
      Globals.DefaultVectorEquality = vectorEquality;
      pts.RemoveEqualPoints();
      pts.RemoveInLinePoints();

      Globals.DefaultLinearEquality = SAVE_VDDEFAULTLINEAREQUALITY;
      Globals.DefaultPointEquality = SAVE_VDDEFAULTPOINTEQUALITY;
      Globals.DefaultVectorEquality = SAVE_VDDEFAULTVECTOREQUALITY;
    }

    /// <summary>
    /// Joins the curves into one point chain. Each curve is sampled with arcsamples samples per
    /// arc, moved from its ECS to world coordinates, turned round where needed so that it continues
    /// the chain, and appended. The chain is then cleaned by ClearPathPoints. compareEquality here
    /// is the parameter, not the class constant. Curves with fewer than two sample points add
    /// nothing, and an empty input gives an empty list.
    /// </summary>
    public static gPoints getCurvesPathPoints(IEnumerable curves, int arcsamples , double compareEquality)
    {
      gPoints polypath = new gPoints();
      foreach (vdCurve curve in curves)
      {
        // The samples are cloned so that the ECS transform below works on a copy of the list the
        // curve returned.
        gPoints curvepoints = curve.GetSamplePoints(arcsamples, 0).Clone() as gPoints;
        curve.ECSMatrix.Transform(curvepoints);
        if(curvepoints.Count >= 2)
        { 
          if (polypath.Count > 0)
            {
              // Once the chain has started, a closed curve (first and last sample equal) is
              // skipped, so only the first contributing curve can be closed. The next three cases
              // are tested in order: the curve ends at the chain's end, the curve ends at the
              // chain's start, and the curve starts at the chain's start. A curve that already
              // starts at the chain's end, or touches neither end, is appended as it is.
              if (curvepoints.IsClosed(compareEquality))
              {
                continue;
              }
              else if (curvepoints.Last().AreEqual(polypath.Last(), compareEquality))
              {
                curvepoints.Reverse();
              }
              else if (curvepoints.Last().AreEqual(polypath[0], compareEquality))
              {
                // The curve ends where the chain starts, so both are reversed. Example: chain A,B
                // and curve C,A become chain B,A and curve A,C, giving B,A,A,C after the append;
                // ClearPathPoints later drops the repeated A.
                curvepoints.Reverse();
                polypath.Reverse();
              }
              else if (curvepoints[0].AreEqual(polypath[0], compareEquality))
              {
                // The curve starts where the chain starts, so only the chain is reversed. The
                // shared point then sits at the chain's end, where the curve begins.
                polypath.Reverse();
              }
            }
          // The shared joint point is appended a second time here; the cleanup at the end removes
          // such duplicates.
          foreach (gPoint pp in curvepoints)
            polypath.Add(pp);
        }
      }
      UtilsForOpen.ClearPathPoints(polypath); 
      return polypath;
    }

    /// <summary>
    /// Treats fewer than three points, or points with no triple from which GetPointsNormal can form
    /// a normal, as planar. Otherwise the points are tested against that normal's plane with the
    /// given tolerance.
    /// </summary>
    public static bool IsPoints2d(gPoints pts, double equality)
    {
      Vector normal = UtilsForOpen.GetPointsNormal(pts);
      if (normal == null)
        return true;
      return pts.Is2D(equality, normal);
    }
    
    /// <summary>
    /// Returns the normal of the first ordered triple i&lt;j&lt;k that Vector.NormalVector accepts.
    /// Pairs whose consecutive points coincide within the default vector tolerance are skipped. It
    /// returns null for fewer than three points, or when every triple fails, for example when all
    /// points are the same. In the worst case the search tries every triple of the list.
    /// </summary>
    public static Vector GetPointsNormal(gPoints pts)
    {
      if (pts.Count < 3)
        return null;
      Vector normal = new Vector();
      for (int p1index = 0; p1index < pts.Count - 2; p1index++)
        for (int p2index = p1index + 1; p2index < pts.Count - 1; p2index++)
        {
          if (pts[p2index].AreEqual(pts[p1index], Globals.DefaultVectorEquality))
            continue;
          for (int p3index = p2index + 1; p3index < pts.Count; p3index++)
          {
            if (pts[p3index].AreEqual(pts[p2index], Globals.DefaultVectorEquality))
              continue;
            if (Vector.NormalVector(pts[p1index], pts[p2index], pts[p3index], ref normal))
              return normal;
          }
        }
      return null;
    }

    /// <summary>
    /// Registry of IFC objects that the converter met but did not handle, keyed by context and type
    /// name. Being static, it accumulates across every document read in the process.
    /// </summary>
    public static Dictionary<string, object> dictionary = new Dictionary<string, object>();
    /// <summary>
    /// Records obj under "context:TypeName" and keeps only the first object seen for each key, so
    /// the dictionary holds one sample per unhandled type and place. Null objects are ignored.
    /// Example: createfiguresItem passes "createfigures:", so an unhandled item of type T is stored
    /// under "createfigures::T".
    /// </summary>
    public static void AddToDictionay(object obj, string ex)
    {
      if (obj == null)  return;
      string str = string.Format("{0}:{1}", ex, obj.GetType().Name);
      if (!dictionary.ContainsKey( str))
        dictionary.Add(str, obj);
    }
    public static void printDictionay(vdIFCDocument doc)
    {
    }
    
    /// <summary>
    /// Maps the item's first presentation layer to a document layer named "IFC_" plus the IFC layer
    /// name, and creates that layer on first use. It returns null when there is no assignment, when
    /// the first assignment is null, or when the composed name is not a valid table name; callers
    /// then fall back to their own layer. An existing layer is returned unchanged, so its colour is
    /// the one set by whichever item created it.
    /// </summary>
    public static VectorDraw.Professional.vdPrimaries.vdLayer getlayer(IfcLayeredItem item, vdIFCDocument doc)
    {
      vdLayer newlay = null;
      if (item.LayerAssignments!=null &&  item.LayerAssignments.Count > 0)
      {
        IfcPresentationLayerAssignment layer = item.LayerAssignments[0];
        if (layer != null)
        {
          // Example: an IFC layer named Walls maps to the document layer IFC_Walls.
          string layername = string.Format("IFC_{0}", layer.Name);
          if (!InvalidTableNameException.IsTableNameValid(layername))
            return newlay;
          newlay = doc.Document.Layers.FindName(layername);
          if (newlay != null)
          {
            return newlay;
          }

          newlay = doc.Document.Layers.Add(layername);
          // A new layer takes the IFC layer colour, or a by-block pen colour when the IFC colour
          // is empty.
          if (layer.LayerColour.IsEmpty)
            newlay.PenColor = new vdColor(VectorDraw.Professional.vdObjects.vdColor.ColorType.VdByBlock);
          else
            newlay.PenColor = new vdColor(layer.LayerColour);
        }
      }
      return newlay;
    }

    /// <summary>
    /// Applies a style colour to fig, using tmpStyled as the reference colour shared by the figures
    /// built in one pass. A null or by-block colour changes nothing. If the reference is still
    /// by-block, it adopts the colour and fig is set to by-block so that it inherits. If the
    /// reference already holds a different colour, fig gets the colour explicitly. If the colours
    /// are equal, fig is set to by-block. tmpStyled must not be null, while fig may be.
    /// </summary>
    static void SetColor(vdColor color, vdFigure fig, vdFigure tmpStyled)
    {
      if (color != null && !color.ByBlock)
      {
        if (tmpStyled.PenColor.ByBlock)
        {
          tmpStyled.PenColor = color;
          if (fig != null)
            fig.PenColor.ByBlock = true;
        }
        else if (!tmpStyled.PenColor.Equals(color))
        {
          if (fig != null)
            fig.PenColor = color;
        }
        else if (fig != null)
          fig.PenColor.ByBlock = true;
      }
    }

    /// <summary>
    /// Builds a colour from one surface style. Rendering entries set the RGB colour and the alpha,
    /// and texture entries attach an image as the colour's material. Entries are processed in
    /// order, and a later rendering entry overwrites the colour and alpha set by an earlier one on
    /// the same vdColor. The colour is then applied through SetColor. The method returns true when
    /// a colour was produced; otherwise fig, if present, is set to by-block.
    /// </summary>
    public static bool fillstyle(vdIFCDocument doc, IfcSurfaceStyle styles, vdFigure fig, vdFigure tmpStyled)
    {
      vdColor color = null;
      if (styles != null)
      {
        if (styles.Styles != null && styles.Styles.Count > 0)
        {
          for (int i = 0; i < styles.Styles.Count; i++)
          {
            if (styles.Styles[i] is IfcSurfaceStyleRendering)
            {
              IfcSurfaceStyleRendering rendering = styles.Styles[i] as IfcSurfaceStyleRendering;
              // IFC transparency from 0 to 1 maps to alpha from 255 to 0, and NaN or a value of
              // zero or less keeps full opacity. Example: 0.25 gives (1 - 0.25) * 255 = 191.25,
              // which the byte cast truncates to 191.
              byte transparency = 255;
              if (double.IsNaN(rendering.Transparency) == false && rendering.Transparency > 0)
                transparency = (byte)((1 - rendering.Transparency) * 255);

              if (rendering.SurfaceColour != null)
              {
                // Reuses a colour already built, for example by a texture entry earlier in the
                // list, so that its material image and matrix survive the new RGB and alpha
                // values.
                if (color != null)
                {
                  color.SystemColor = rendering.SurfaceColour.Colour;
                  color.AlphaBlending = transparency;
                }
                else
                  color = new vdColor(rendering.SurfaceColour.Colour, transparency);
              }
            }
            else if (styles.Styles[i] is IfcSurfaceStyleWithTextures)
            {
              IfcSurfaceStyleWithTextures texture = styles.Styles[i] as IfcSurfaceStyleWithTextures;
              // Only the first texture of the entry is used. mTextures holds database indices, so
              // the texture object is looked up in the IFC database.
              if (texture.mTextures.Count > 0)
              {
                IfcSurfaceTexture surfaceTexture = texture.Database[texture.mTextures[0]] as IfcSurfaceTexture;
                if (surfaceTexture != null)
                {
                  // Images are cached in the document under the texture's database index, so a
                  // texture shared by several styles is converted only once.
                  string id = string.Format("IFC_{0}", surfaceTexture.Index);
                  vdImageDef img = doc.Document.Images.FindName(id);
                  if (img == null)
                  {
                    img = doc.Document.Images.Add(id);
                    // Image textures store only their URL as the file name; pixel textures are
                    // decoded into a bitmap here; blob textures pass their raw bytes straight to
                    // the image.
                    if (surfaceTexture is IfcImageTexture)
                    {
                      img.FileName = (surfaceTexture as IfcImageTexture).UrlReference;
                    }
                    else if (surfaceTexture is IfcPixelTexture)
                    {
                      // ColourComponents picks the bitmap format: 1 gives 8-bit indexed, 2 gives
                      // 16-bit 555, 3 gives 24-bit RGB and 4 gives premultiplied 32-bit ARGB. Any
                      // other count keeps the 24-bit default.
                      PixelFormat format = PixelFormat.Format24bppRgb;
                      byte[] pixels = (surfaceTexture as IfcPixelTexture).mPixel;
                      int colors = (surfaceTexture as IfcPixelTexture).ColourComponents;
                      if (colors == 1)
                        format = PixelFormat.Format8bppIndexed;
                      else if (colors == 2)
                        format = PixelFormat.Format16bppRgb555;
                      else if (colors == 3)
                        format = PixelFormat.Format24bppRgb;
                      else if (colors == 4)
                        format = PixelFormat.Format32bppPArgb;
                      Bitmap bitmap = new Bitmap((surfaceTexture as IfcPixelTexture).Width, (surfaceTexture as IfcPixelTexture).Height, format);
                      BitmapData bitmapData = bitmap.LockBits(new System.Drawing.Rectangle(0, 0, bitmap.Width, bitmap.Height), ImageLockMode.ReadWrite, format);
                      // The copy is limited to the smaller of the pixel array and the locked
                      // buffer. Example: a 3 x 2 bitmap at 24 bits has 9 bytes per row, rounded up
                      // to a 12-byte stride, so the buffer holds 24 bytes and an 18-byte pixel
                      // array copies 18 bytes.
                      long bufferSize = (long)Math.Abs(bitmapData.Stride) * bitmapData.Height;
                      int copyLength = (int)Math.Min((long)pixels.Length, bufferSize);
                      Marshal.Copy(pixels, 0, bitmapData.Scan0, copyLength);
                      bitmap.UnlockBits(bitmapData);
                      // Rotate180FlipX amounts to a vertical flip, so the row order of the copied
                      // pixel data is reversed.
                      bitmap.RotateFlip(RotateFlipType.Rotate180FlipX);
                      System.IO.MemoryStream ms = new System.IO.MemoryStream();
                      // The bitmap is encoded as a BMP in memory, and that stream's buffer becomes
                      // the image's byte data.
                      bitmap.Save(ms, ImageFormat.Bmp);
                      img.InternalSetBytes(new ByteArray(ms.GetBuffer()));
                      ms.Close();
                      bitmap.Dispose();
                    }
                    else if (surfaceTexture is IfcBlobTexture)
                    {
                      img.InternalSetBytes(new ByteArray((surfaceTexture as IfcBlobTexture).mRasterCode));
                    }
                  }

                  // A texture with no rendering colour before it starts from a copy of the
                  // reference figure's pen colour, so the material sits on that colour.
                  if (color == null)
                    color = tmpStyled.PenColor.Clone() as vdColor;
                  color.MaterialImage = img;
                  // The texture transform (optional, identity when absent) is inverted before it is
                  // combined into the material matrix.
                  Matrix mt = surfaceTexture.TextureTransform == null ? new Matrix() : GetMatrix(surfaceTexture.TextureTransform);
                  Matrix t = mt.GetInvertion();
                  // The inverted transform is multiplied onto the colour's current material matrix
                  // rather than replacing it.
                  color.MaterialMatrix =  color.MaterialMatrix * t;
                }
              }
            }
          }
        }
      }
      // SetColor does nothing for a null colour, so the check after it is what marks an unstyled
      // figure as by-block.
      SetColor(color, fig, tmpStyled);
      if (color == null && fig != null)
        fig.PenColor.ByBlock = true;
      return color != null;
    }

    /// <summary>
    /// Finds the surface style of a representation item through its styled-item link and applies it
    /// with the overload above. Only the first entry of the styled item is examined. If that entry
    /// is a presentation style assignment, each surface style inside it is applied in turn and the
    /// last one's result counts; otherwise the entry is applied directly when it is itself a
    /// surface style. When no colour results, fig, if present, is set to by-block.
    /// </summary>
    public static void fillstyle(vdIFCDocument doc, IfcProduct product, IfcRepresentationItem item, vdFigure fig, vdFigure tmpStyled)
    {
      bool col = false;
      if (item != null)
      {
        IfcStyledItem style = item.StyledByItem;
        if (style != null)
        {
          if (style.Styles != null && style.Styles.Count > 0)
          {
            IfcPresentationStyleAssignment xpresentstyle = style.Styles[0] as IfcPresentationStyleAssignment;
            if (xpresentstyle != null)
            {
              if (xpresentstyle.Styles != null && xpresentstyle.Styles.Count > 0)
              {
                for (int i = 0; i < xpresentstyle.Styles.Count; i++)
                  if (xpresentstyle.Styles[i] is IfcSurfaceStyle)
                  {
                    IfcSurfaceStyle surface = xpresentstyle.Styles[i] as IfcSurfaceStyle;
                    col = fillstyle(doc, surface, fig, tmpStyled);
                  }
              }
            }
            else
            {
              if(style.Styles[0] is IfcSurfaceStyle)
                col = fillstyle(doc, style.Styles[0] as IfcSurfaceStyle, fig, tmpStyled);
            }
          }
        }
      }

      if (col == false && fig != null)
        fig.PenColor.ByBlock = true;
      return;
    }


    /// <summary>
    /// Composes a placement chain into one matrix. It walks PlacementRelTo upward and multiplies
    /// each relative placement onto the right of the running product. Example: placement A relative
    /// to B gives identity * A * B. The walk stops at the first parent that is not an
    /// IfcLocalPlacement, and a null placement gives the identity.
    /// </summary>
    public static Matrix LocalPlaceMentMatrix(IfcLocalPlacement p)
    {
      Matrix mm = new Matrix();
      if (p != null)
      {
        do
        {
          mm = mm * UtilsForOpen.PlaceMentMatrix(p.RelativePlacement);
          p = p.PlacementRelTo as IfcLocalPlacement ;
        }
        while (p != null);
      }
      return mm;
    }
    /// <summary>
    /// Builds the transform of a cartesian operator. The origin is LocalOrigin, the X axis is Axis1
    /// and the Y axis is Axis2, defaulting to the origin and the unit axes. X and Y are then scaled
    /// by Scale (1 when NaN), while Z keeps scale 1. Here it serves the texture transforms in
    /// fillstyle.
    /// </summary>
    public static Matrix GetMatrix(IfcCartesianTransformationOperator matoper)
    {
      gPoint origin = new gPoint();
      double scale = 1;
      Vector X = new Vector(1, 0, 0);
      Vector Y = new Vector(0, 1, 0);
      if (!double.IsNaN(matoper.Scale))
        scale = matoper.Scale;
      if (matoper.Axis1 != null)
        X = new Vector(matoper.Axis1.DirectionRatioX, matoper.Axis1.DirectionRatioY, matoper.Axis1.DirectionRatioZ);
      if (matoper.Axis2 != null)
        Y = new Vector(matoper.Axis2.DirectionRatioX, matoper.Axis2.DirectionRatioY, matoper.Axis2.DirectionRatioZ);

      if (matoper.LocalOrigin != null)
      {
        origin.x = matoper.LocalOrigin.Coordinates.Item1;
        origin.y = matoper.LocalOrigin.Coordinates.Item2;
        origin.z = matoper.LocalOrigin.Coordinates.Item3;
      }
      Matrix matrix = new Matrix();
      matrix.SetFrom(origin, X, Y);
      matrix.ScaleMatrix(scale, scale, 1);
      return matrix;
    }

    /// <summary>
    /// Turns an IFC axis placement into a matrix: orient so that Z follows Axis and X follows
    /// RefDirection, then translate to Location. A 3D placement can supply all three; a 2D
    /// placement supplies only location and X and keeps Z at (0,0,1). Missing parts default to the
    /// origin, (1,0,0) and (0,0,1), and a null placement or any other placement type gives the
    /// identity.
    /// </summary>
    public static Matrix PlaceMentMatrix(IfcAxis2Placement placement)
    {
      gPoint origin = new gPoint();
      Vector X = new Vector(1,0,0);
      Vector Z = new Vector(0,0,1);
      IfcAxis2Placement3D tmpplace = (placement as IfcAxis2Placement3D);
      IfcAxis2Placement2D tmpplace2 = (placement as IfcAxis2Placement2D);
      if (tmpplace != null)
      {
        if (tmpplace.Location != null)
        {
          origin.x = tmpplace.Location.Coordinates.Item1;
          origin.y = tmpplace.Location.Coordinates.Item2;
          origin.z = tmpplace.Location.Coordinates.Item3;
        }
        if (tmpplace.RefDirection != null)
          X = new Vector(tmpplace.RefDirection.DirectionRatioX, tmpplace.RefDirection.DirectionRatioY, tmpplace.RefDirection.DirectionRatioZ);

        if (tmpplace.Axis != null)
          Z = new Vector(tmpplace.Axis.DirectionRatioX, tmpplace.Axis.DirectionRatioY, tmpplace.Axis.DirectionRatioZ);
      }
      else if (tmpplace2 != null)
      {
        if (tmpplace2.Location != null)
        {
          origin.x += tmpplace2.Location.Coordinates.Item1;
          origin.y += tmpplace2.Location.Coordinates.Item2;
          origin.z += tmpplace2.Location.Coordinates.Item3;
        }
        if (tmpplace2.RefDirection != null)
          X = new Vector(tmpplace2.RefDirection.DirectionRatioX, tmpplace2.RefDirection.DirectionRatioY, tmpplace2.RefDirection.DirectionRatioZ);
      }
      Matrix matrix = new Matrix();
      matrix.ApplyECS2WCS(Z, X);
      matrix.TranslateMatrix(origin);
      return matrix;
    }
    /// <summary>
    /// Appends IFC faces to shared polyface lists. Vertex indices are one-based, each face takes
    /// four index slots followed by -1, and negative indices mark edges drawn invisible. In each
    /// face, the first polyloop of an outer bound becomes the boundary and every other polyloop
    /// with more than two points is a hole. A single triangle or quad is written directly; anything
    /// else is triangulated with its holes by PolygonClipper. Bounds that are not polyloops are
    /// recorded in the dictionary and skipped.
    /// </summary>
    static void fillFaces(IfcRepresentationItem ritem, ReadOnlyCollection<IfcFace> ifsFaces, gPoints vertexlist, Int32Array facelist)
    {
      foreach (IfcFace face in ifsFaces)
      {
        gPoints outerBound = new gPoints();
        vdArray<gPoints> innerBounds = new vdArray<gPoints>();
        for (int j = 0; j < face.Bounds.Count; j++)
        {
          IfcFaceBound faceBound = face.Bounds[j];
          if (faceBound.Bound is IfcPolyloop )
          {
            // first_outer holds only while no boundary has been collected, so a second outer bound
            // is treated as a hole. An outer bound with two or fewer points leaves room for a
            // later one.
            bool first_outer = outerBound.Count == 0 && faceBound is IfcFaceOuterBound;
            ReadOnlyCollection<IfcCartesianPoint> tmpItems = (faceBound.Bound as IfcPolyloop).Polygon;
            // Loops of two or fewer points cannot enclose an area and are dropped.
            if (tmpItems.Count > 2)
            {
              gPoints outerLine;
              if (first_outer)
                outerLine = outerBound;
              else
                outerLine = new gPoints();

              for (int k = 0; k < tmpItems.Count; k++)
              {
                gPoint p1 = new gPoint(tmpItems[k].Coordinates.Item1, tmpItems[k].Coordinates.Item2, tmpItems[k].Coordinates.Item3);
                outerLine.Add(p1);
              }
              if (!first_outer)
                innerBounds.AddItem(outerLine);
            }
          }
          else
          {
            AddToDictionay(ritem ,"fillFaces");
          }
        }
        vdArray<ClippingOperation> clipOperations = new vdArray<ClippingOperation>();
        vdArray<gPoints> polylines = new vdArray<gPoints>();
        // The operations line up with the loops: the outer boundary is NEW and each hole is
        // ADDToVoid. A face without an outer boundary gets NEW for every loop, so each loop
        // becomes its own region.
        bool hasOuterBound = outerBound.Count > 0;
        if (hasOuterBound)
        {
          polylines.AddItem(outerBound);
          clipOperations.AddItem(ClippingOperation.VdOpNEW);
        }
        for (int j = 0; j < innerBounds.Count; j++)
        {
          clipOperations.AddItem(hasOuterBound ? ClippingOperation.VdOpADDToVoid : ClippingOperation.VdOpNEW);
          polylines.AddItem(innerBounds[j]);
        }

        if (polylines.Count > 0)
        {
          Vector normal = UtilsForOpen.GetPointsNormal(polylines[0]);
          // Fast path for one loop of three or four points. It is reversed when its area, measured
          // about its own normal, is positive, and its points are then appended as new vertices.
          if (polylines.Count == 1 && ((polylines[0].Count == 3) || (polylines[0].Count == 4)))
          {
            if (normal != null && polylines[0].Area3D(normal) > 0)
              polylines[0].Reverse();
            for (int j = 0; j < polylines[0].Count; j++)
            {
              vertexlist.Add(polylines[0][j]);
              // The vertex count right after the Add is the one-based index of the vertex just
              // added. Example: with 10 vertices already present, a quad is written as
              // 11,12,13,14,-1.
              facelist.AddItem(vertexlist.Count);
            }
            if (polylines[0].Count == 3)//triangle add 2 times the last number
              facelist.AddItem(-facelist[facelist.Count - 1]);

            facelist.AddItem(-1);
          }
          else
          {
            // General path: all loops are rotated into the plane of the first loop's normal, or
            // left as they are when no normal exists, so that the 2D clipper can triangulate them.
            Matrix Normal = new Matrix();
            if (normal != null)
              Normal.ApplyWCS2ECS(normal);
            for (int j = 0; j < polylines.Count; j++)
              Normal.Transform(polylines[j]);

            // The plane's height after the rotation is read from the first point. Clipper output
            // is set back to this z before the inverse rotation returns it to world coordinates.
            double Zcoord = polylines[0][0].z;
            Matrix Back = Normal.GetInvertion();
            ClippingPolyFace pf = PolygonClipper.getCountoursPolyface(polylines, clipOperations);
            if (pf != null)
            {
              for (int j = 0; j < pf.vertices.Count; j++)
              {
                pf.vertices[j].z = Zcoord;
                pf.vertices[j] = Back.Transform(pf.vertices[j]);
              }
              // Clipper indices count within the clipper's own vertex list, so each magnitude is
              // offset by the vertices already present and its sign is kept. Example: with shift
              // 10, index -3 becomes -13 and index 4 becomes 14.
              int shift = vertexlist.Count;
              for (int j = 0; j < pf.vertices.Count; j++)
                vertexlist.Add(pf.vertices[j].x, pf.vertices[j].y, pf.vertices[j].z);
              // The clipper's face list is read in groups of five, four indices and a terminator;
              // the terminator is written as -1 here rather than copied.
              for (int j = 0; j < pf.facelist.Count; j += 5)
              {
                int vertex1 = pf.facelist[j];
                facelist.AddItem((Math.Abs(vertex1) + shift) * (vertex1 < 0 ? -1 : 1));
                vertex1 = pf.facelist[j + 1];
                facelist.AddItem((Math.Abs(vertex1) + shift) * (vertex1 < 0 ? -1 : 1));
                vertex1 = pf.facelist[j + 2];
                facelist.AddItem((Math.Abs(vertex1) + shift) * (vertex1 < 0 ? -1 : 1));
                vertex1 = pf.facelist[j + 3];
                facelist.AddItem((Math.Abs(vertex1) + shift) * (vertex1 < 0 ? -1 : 1));
                facelist.AddItem(-1);
              }
            }

          }
        }
      }
    }
    /// <summary>
    /// Converts a trim parameter into the curve's own parameter. For circles and ellipses, a value
    /// in degrees (when the file's angle units are not radians) is converted to radians and
    /// normalised by FixAngle. Example: 450 degrees gives 2.5 * PI before normalising. NaN and
    /// parameters of other curves pass through unchanged.
    /// </summary>
    private static double CurveParam(vdCurve curve, DatabaseIfc db ,double param)
    {
      if (double.IsNaN(param)) return param;
      if (curve is vdCircle || curve is vdEllipse)
      {
        if (db.Factory.Options.AngleUnitsInRadians == false)
          return Globals.FixAngle(Globals.DegreesToRadians( param) );
      }
      return  param;
    }
    /// <summary>
    /// Converts an IFC point to a gPoint using all three coordinates; a null point gives null.
    /// </summary>
    private static gPoint CartesianPoint(IfcCartesianPoint cp)
    {
      if (cp == null) return null;
      return new gPoint(cp.Coordinates.Item1, cp.Coordinates.Item2, cp.Coordinates.Item3);
    }
    /// <summary>
    /// Trims a basis curve to the two trim values of an IfcTrimmedCurve; each trim is either a
    /// parameter or a cartesian point. When SenseAgreement is false the trims are swapped, so the
    /// curve is still built in its own increasing direction. Circles become arcs unless the span is
    /// a full turn, lines are rebuilt between their two parameter positions, and ellipses get new
    /// start and end angles. Other curve types are left as they are.
    /// </summary>
    private static void  Break(ref vdCurve curve, IfcTrimmedCurve tc,Matrix world2ecs)
    {
      IfcTrimmingSelect trim1 = tc.Trim1;
      IfcTrimmingSelect trim2 = tc.Trim2;
      if (!tc.SenseAgreement)
      {
        IfcTrimmingSelect temp = trim1;
        trim1 = trim2;
        trim2 = temp;
      }
      // These defaults apply when a trim gives neither form: the curve's own start and end
      // parameters.
      double startparam = curve.getStartParam();
      double endparam = curve.getEndParam();
      gPoint startpoint = curve.getStartPoint();
      gPoint endpoint = curve.getEndPoint();
      gPoint center=null;
      if ( curve is vdCircle )
        center = (curve as vdCircle).Center;
      else if (curve is vdEllipse)
        center = (curve as vdEllipse).Center;
      // A parameter value takes precedence over a point, and a point index of 0 is treated as no
      // point.
      if (double.IsNaN(trim1.IfcParameterValue) == false)
      {
        startparam = CurveParam(curve, tc.Database, trim1.IfcParameterValue);
      }
      else if ( trim1.IfcCartesianPoint!=0 && tc.Database[trim1.IfcCartesianPoint] is IfcCartesianPoint )
      {
        gPoint pt = CartesianPoint(tc.Database[trim1.IfcCartesianPoint] as IfcCartesianPoint);
        pt = world2ecs.Transform(pt);
        // A point trim is first mapped into the curve's local frame. It becomes an angle about the
        // centre for circles and ellipses, and a distance from the start point for other curves.
        if (center != null )
          startparam = center.GetAngle(pt);
        else
          startparam = startpoint.Distance3D(pt);
      }
      if (double.IsNaN(trim2.IfcParameterValue) == false)
      {
        endparam = CurveParam(curve, tc.Database, trim2.IfcParameterValue);
      }
      else if (trim2.IfcCartesianPoint != 0 && tc.Database[trim2.IfcCartesianPoint] is IfcCartesianPoint)
      {
        gPoint pt = CartesianPoint(tc.Database[trim2.IfcCartesianPoint] as IfcCartesianPoint);
        pt = world2ecs.Transform(pt);
        if (center != null)
          endparam = center.GetAngle(pt);
        else
          endparam = startpoint.Distance3D(pt);
      }
      // A span equal to 2 * PI within the angular tolerance keeps the full circle. Example: trims
      // of 0 and PI give an arc from angle 0 to PI.
      if (curve is vdCircle)
      {
        if (!(Globals.AreEqual(endparam - startparam, Globals.TwoPI,Globals.DefaultAngularEquality) || Globals.AreEqual(endparam - startparam, Globals.TwoPI, 0)))
        {
          vdArc arc = new vdArc()
          {
            Center = (curve as vdCircle).Center,
            Radius = (curve as vdCircle).Radius,
            StartAngle = startparam,
            EndAngle = endparam
          };
          curve = arc;
        }
      }
      else if (curve is vdLine)
      {
        // The line runs from its start along dir = end - start, so parameter t maps to start + t *
        // dir. Example: start (0,0,0), dir (2,0,0) and trims 1 and 3 give a line from (2,0,0) to
        // (6,0,0).
        Vector dir = new Vector((curve as vdLine).StartPoint, (curve as vdLine).EndPoint);
        startpoint = (curve as vdLine).StartPoint + (dir * startparam);
        endpoint = (curve as vdLine).StartPoint + (dir * endparam);
        (curve as vdLine).StartPoint = startpoint;
        (curve as vdLine).EndPoint = endpoint;
      }
      else if (curve is vdEllipse)
      {
        if (!(Globals.AreEqual(endparam - startparam, Globals.TwoPI, Globals.DefaultAngularEquality) || Globals.AreEqual(endparam - startparam, Globals.TwoPI, 0)))
        {
          (curve as vdEllipse).StartAngle = startparam;
          (curve as vdEllipse).EndAngle = endparam;
        }
      }
    }
    /// <summary>
    /// Converts one IFC curve into VectorDraw curves appended to curves. It handles polylines;
    /// trimmed lines, circles and ellipses; indexed poly curves; unbounded lines, drawn one
    /// direction vector long; full circles and ellipses; composite curves, by recursing over their
    /// segments; and B-splines with knots, as spline polylines. Any other kind is recorded in the
    /// dictionary. The type argument is passed through the recursion unchanged.
    /// </summary>
    private static void fillcurvepoints(IfcCurve curve, vdArray<vdCurve> curves, int type)
    {
      
      if (curve is IfcPolyline)
      {
        IfcPolyline polyline = curve as IfcPolyline;
        Vertexes vertexlist = new Vertexes();
        for (int j = 0; j < polyline.Points.Count; j++)
        {
          gPoint p1 = new gPoint(polyline.Points[j].Coordinates.Item1, polyline.Points[j].Coordinates.Item2, polyline.Points[j].Coordinates.Item3);
          vertexlist.Add(p1);
        }
        vdCurve poly = new vdPolyline() { VertexList = vertexlist };
        curves.AddItem(poly);
      }
      else if (curve is IfcTrimmedCurve)
      {
        IfcTrimmedCurve trimmed = curve as IfcTrimmedCurve;
        if (trimmed.BasisCurve is IfcLine)
        {
          IfcLine line = (trimmed.BasisCurve as IfcLine);
          Vector dir = new Vector(line.Dir.Orientation.DirectionRatioX, line.Dir.Orientation.DirectionRatioY, line.Dir.Orientation.DirectionRatioZ);
          gPoint p1 = new gPoint(line.Pnt.Coordinates.Item1, line.Pnt.Coordinates.Item2, line.Pnt.Coordinates.Item3);
          gPoint p2 = p1;
          // Setting the end one direction vector from the start gives Break the parameter scale it
          // expects: one unit of parameter is one dir length.
          p2+= dir;
          vdCurve fig = new vdLine() { StartPoint = p1, EndPoint = p2 };
          Break(ref fig, trimmed, Matrix.Identity);
          curves.AddItem(fig);
        }
        else if (trimmed.BasisCurve is IfcCircle)
        {
          IfcCircle circle = trimmed.BasisCurve as IfcCircle;
          // The circle is built at the origin and trimmed in its local frame, where point trims
          // are mapped with the inverse placement. Only then is it moved by the placement.
          Matrix mt = PlaceMentMatrix(circle.Position);
          vdCurve fig = new vdCircle() { Radius = circle.Radius };
          Matrix world2ecs = mt.GetInvertion();
          Break(ref fig, trimmed, world2ecs);
          fig.Transformby(mt);
          curves.AddItem(fig);
        }
        else if (trimmed.BasisCurve is IfcEllipse)
        {
          IfcEllipse ellipse = (trimmed.BasisCurve as IfcEllipse);
          Matrix mt = PlaceMentMatrix(ellipse.Position);
          // Same order as for the circle. SemiAxis1 becomes the major length and SemiAxis2 the
          // minor length, with a full sweep before trimming.
          vdCurve fig = new vdEllipse() { MajorLength = ellipse.SemiAxis1, MinorLength = ellipse.SemiAxis2, StartAngle = 0, EndAngle = Globals.TwoPI };
          Matrix world2ecs = mt.GetInvertion();
          Break(ref fig, trimmed, world2ecs);
          fig.Transformby(mt);
          curves.AddItem(fig);
        }
        else
        {
          // The key reads "fillcurvepoints:" plus the trimmed curve's type name, then ":" and the
          // basis curve's type name.
          AddToDictionay(trimmed.BasisCurve,"fillcurvepoints:" + trimmed.GetType().Name);
        }
      }
      else if (curve is IfcIndexedPolyCurve)
      {
        // Points come from a 2D list (z = 0) or a 3D list, and segment indices are one-based.
        // Without segments, the whole point list becomes one polyline.
        IfcIndexedPolyCurve PolyCurve = curve as IfcIndexedPolyCurve;
        if (PolyCurve.Points !=null)
        {
          gPoints points = new gPoints();
          if (PolyCurve.Points is IfcCartesianPointList2D)
          {
            System.Tuple<double, double>[] coordList= (PolyCurve.Points as IfcCartesianPointList2D).CoordList;
            for (int j = 0; j < coordList.Length; j++)
              points.Add(coordList[j].Item1,coordList[j].Item2,0);
          }
          else if (PolyCurve.Points is IfcCartesianPointList3D)
          {
            System.Tuple<double, double, double>[] coordList = (PolyCurve.Points as IfcCartesianPointList3D).CoordList;
            for (int j = 0; j < coordList.Length; j++)
              points.Add(coordList[j].Item1, coordList[j].Item2, coordList[j].Item3);
          }
          if (PolyCurve.Segments != null)
          {
            for (int j = 0; j < PolyCurve.Segments.Count; j++)
            {
              IfcLineIndex line = PolyCurve.Segments[j] as IfcLineIndex;
              IfcArcIndex arc = PolyCurve.Segments[j] as IfcArcIndex;
              if (line != null)
              {
                // Only the Start and End indices are used. Example: a line index of (1,2) joins
                // points[0] and points[1].
                curves.AddItem(new vdLine(points[line.Start - 1], points[line.End - 1]));
              }
              else if (arc != null )
              {
                Vector normal;
                // Three-point arcs are solved in their own plane. The points are rotated into the
                // XY frame of that plane, centre, radius and angles are fitted there, and the arc
                // is rotated back with the inverse. The argument order is start, end, then mid.
                Vector.CalculateNormal3P(points[arc.Start - 1], points[arc.End - 1], points[arc.Mid - 1], out normal);
                Matrix world2ecs = new Matrix();
                world2ecs.ApplyWCS2ECS(normal);
                gPoint start = world2ecs.Transform(points[arc.Start - 1]);
                gPoint end = world2ecs.Transform(points[arc.End - 1]);
                gPoint mid = world2ecs.Transform(points[arc.Mid - 1]);

                gPoint center;
                double radios,startangle,endangle;
                if (Globals.ArcFrom3Points(start, end, mid, out center, out radios, out startangle, out endangle))
                {
                  vdArc fig = new vdArc() { Center = center, Radius = radios, StartAngle = startangle, EndAngle=endangle };
                  fig.Transformby(world2ecs.GetInvertion());
                  curves.AddItem(fig);
                }
                else
                {
                  // When ArcFrom3Points finds no arc, a straight line from the arc's start to its
                  // end takes its place.
                  curves.AddItem(new vdLine(points[arc.Start - 1], points[arc.End - 1]));
                }
              }
            }
          }
          else
          {
            curves.AddItem(new vdPolyline() { VertexList = new Vertexes(points) });
          }
        }
      }
      else if (curve is IfcLine)
      {
        IfcLine line = (curve as IfcLine);
        Vector dir = new Vector(line.Dir.Orientation.DirectionRatioX, line.Dir.Orientation.DirectionRatioY, line.Dir.Orientation.DirectionRatioZ);
        gPoint p1=new gPoint(line.Pnt.Coordinates.Item1, line.Pnt.Coordinates.Item2, line.Pnt.Coordinates.Item3);
        gPoint p2 = p1;
        p2+=dir;
        vdCurve fig = new vdLine() { StartPoint = p1, EndPoint = p2 };
        curves.AddItem(fig);
      }
      else if (curve is IfcCircle)
      {
        IfcCircle circle = (curve as IfcCircle);
        Matrix mt = PlaceMentMatrix(circle.Position);
        vdCurve fig = new vdCircle() { Radius = circle.Radius };
        fig.Transformby(mt);
        curves.AddItem(fig);
      }
      else if (curve is IfcEllipse)
      {
        IfcEllipse ellipse = (curve as IfcEllipse);
        Matrix mt = PlaceMentMatrix(ellipse.Position);
        vdCurve fig = new vdEllipse() { MajorLength = ellipse.SemiAxis1, MinorLength = ellipse.SemiAxis2, StartAngle = 0, EndAngle = Globals.TwoPI };
        fig.Transformby(mt);
        curves.AddItem(fig);
      }
      else if (curve is IfcCompositeCurve)
      {
        IfcCompositeCurve composite = curve as IfcCompositeCurve;
        for (int j = 0; j < composite.Segments.Count; j++)
        {
          fillcurvepoints(composite.Segments[j].ParentCurve, curves, type);
        }
      }
      else if (curve is IfcBSplineCurveWithKnots)
      {
        // Control points become the polyline vertices, and the knot values are copied in their
        // list order. Degree 2 selects the quadratic spline flag; every other degree selects the
        // cubic one.
        IfcBSplineCurveWithKnots bspline = curve as IfcBSplineCurveWithKnots;
        Vertexes vertexes = new Vertexes();
        for (int k = 0; k < bspline.ControlPointsList.Count; k++)
        {
          gPoint p1 = new gPoint(bspline.ControlPointsList[k].Coordinates.Item1, bspline.ControlPointsList[k].Coordinates.Item2, bspline.ControlPointsList[k].Coordinates.Item3);
          vertexes.Add(p1);
        }
        DoubleArray knots = new DoubleArray();
        for (int k = 0; k < bspline.Knots.Count; k++)
        {
          knots.Add(bspline.Knots[k]);
        }
        vdPolyline newline = new vdPolyline()
        {
          VertexList = vertexes,
          Knots =knots,
          SPlineFlag = (bspline.Degree == 2) ? VdConstSplineFlag.VdUniformQSplinePoly : VdConstSplineFlag.VdUniformCSplinePoly
        };
        curves.AddItem(newline);
      }
      else
      {
        AddToDictionay(curve,"fillcurvepoints:");
      }
    }
    /// <summary>
    /// Entry point for bounded curves used as profiles, sweep paths and boundaries. Composite
    /// curves are expanded segment by segment here, and every other listed kind goes directly to
    /// fillcurvepoints. Anything else is recorded and gives an empty list.
    /// </summary>
    private static vdArray<vdCurve> CurvePoints(IfcBoundedCurve ifccurve, int type)
    {
      vdArray<vdCurve> curves = new vdArray<vdCurve>();
      if (ifccurve is IfcCompositeCurve)
      {
        IfcCompositeCurve composite = ifccurve as IfcCompositeCurve;
        for (int j = 0; j < composite.Segments.Count; j++)
        {
          fillcurvepoints(composite.Segments[j].ParentCurve, curves, type);
        }
      }
      else if (ifccurve is IfcPolyline)
      {
        fillcurvepoints(ifccurve, curves, type);
      }
      else if (ifccurve is IfcTrimmedCurve)
      {
        fillcurvepoints(ifccurve, curves, type);
      }
      else if (ifccurve is IfcIndexedPolyCurve )
      {
        fillcurvepoints(ifccurve, curves, type);
      }
      else if (ifccurve is IfcBSplineCurve)
      {
        fillcurvepoints(ifccurve, curves, type);
      }
      else if (ifccurve is IfcBSplineCurveWithKnots)
      {
        fillcurvepoints(ifccurve, curves, type);
      }
      else
      {
        AddToDictionay(ifccurve, "curvepoints:");
      }
      return curves;
    }

    /// <summary>
    /// Evaluates an IFC boolean between two operands already converted by createPFACE. Union,
    /// intersection and difference map to the clipper's union, intersect and cut, and any other
    /// operator value keeps union. Both sides are meshed and combined, except that half-space
    /// operands are used as slicing planes. The thickness is stored under IFC_thick on the first
    /// operand's mesh and on a non-empty combination, so that an enclosing boolean can read it.
    /// </summary>
    public static vdFigure BooleanResult(vdFigure fig1, vdFigure fig2, IfcBooleanOperator bop, Matrix mm, VectorDraw.Professional.vdCollections.vdEntities blockEntities, IfcProduct product, vdIFCDocument doc)
    {
      BooleanOperation op = BooleanOperation.VdOpBUNION;
      switch (bop)
      {
        case IfcBooleanOperator.UNION:
          op = BooleanOperation.VdOpBUNION;
          break;
        case IfcBooleanOperator.INTERSECTION:
          op = BooleanOperation.VdOpBINTERSECT;
          break;
        case IfcBooleanOperator.DIFFERENCE:
          op = BooleanOperation.VdOpBCUT;
          break;
      }
      double thick = 0;
      // The thickness is the length of the first operand's extrusion path. Half-space cutters are
      // lengthened by it so they reach through the whole solid. A first operand that could not be
      // converted gives none.
      if (fig1 is vdSectionPath)
      {
        thick = (fig1 as vdSectionPath).Path[0].Length();
      }
      else 
      {
        if (fig1 != null && fig1.XProperties["IFC_thick"] != null)
          thick = (double)fig1.XProperties["IFC_thick"];
      }
      // Polygonal bounded half-space: the end of its path line is raised in z by the thickness.
      // The figure is then meshed and sliced by the stored IFC_section plane, and the sliced mesh
      // becomes the second operand.
      if (fig2 != null && fig2.XProperties["IFC_section"] != null)
      {
        ((fig2 as vdSectionPath).Path[0] as vdLine).EndPoint.z += thick;
        fig2.Update();
        vdPolyface ncopy = (fig2 as vdSectionPath).ToMesh(0);
        Matrix sect = fig2.XProperties["IFC_section"] as Matrix;
        Slice(ncopy, sect.Offset, sect.Zdir, true, false, product, doc.Document);
        fig2 = ncopy;
      }
      vdPolyface pf1 =null;
      vdPolyface pf2 =null;
      // The first operand becomes a polyface directly, or through ToMesh for figures that can
      // produce one. Anything else, including null, leaves pf1 null.
      if ( fig1 is vdPolyface)
        pf1 =fig1 as vdPolyface;
      else if (fig1 is IToPolyface)
        pf1 = (fig1 as IToPolyface).ToMesh(0);

      if (pf1 != null)
      {
        pf1.XProperties["IFC_thick"] = thick;
      }
      // A plain half-space carries IFC_section_slice as {point, normal}. The first operand is then
      // sliced in place by that plane and pf2 stays null, so no combine follows and pf1 is
      // returned.
      if (pf1 != null && fig2 != null && fig2.XProperties["IFC_section_slice"] != null)
      {
        object[] slice = fig2.XProperties["IFC_section_slice"] as object[];
        if (!Slice(pf1, slice[0] as gPoint, slice[1] as Vector, true, false, product, doc.Document))
        {}
      }
      else if (fig2 is vdPolyface)
        pf2 = fig2 as vdPolyface;
      else if (fig2 is IToPolyface)
        pf2 = (fig2 as IToPolyface).ToMesh(0);

      if (pf1 != null && pf2 != null)
      {
        // The combination is written into a fresh polyface. If it has no faces, the first operand
        // is returned unchanged instead of an empty solid.
        vdPolyface tmp = new vdPolyface(doc.Document)
        {
          SelectingMode =  PolyFaceSelectingMode.PolyFaceBasicInformation,
        };
        CombinePolyfacesEx(tmp, pf1, pf2, op, product, doc.Document);
        if (tmp.FaceList.Count == 0)
        {
          return pf1;
        }
        else
        {
          tmp.XProperties["IFC_thick"] = thick;
          return tmp;
        }
      }
      // When only one side could be meshed, that side is returned; with neither side, the result
      // is null.
      if (pf1 != null)
        return pf1;

      if (pf2 != null)
        return pf2;
      return null;
    }
    /// <summary>
    /// Converts one boolean operand or solid into a single figure in the item's own coordinates.
    /// Callers such as createfiguresItem set the layer and apply mm afterwards. Booleans and CSG
    /// solids recurse, swept and revolved areas become section figures, and face sets and
    /// primitives become polyfaces. Half-spaces become section figures carrying plane data for
    /// BooleanResult. Built figures are styled through fillstyle; unhandled input is recorded and
    /// gives null.
    /// </summary>
    public static vdFigure createPFACE(IfcBooleanOperand ritem, Matrix mm, VectorDraw.Professional.vdCollections.vdEntities blockEntities, vdIFCDocument doc, IfcProduct product, vdFigure tmpStyled)
    {
      vdFigure result = null;
      if (ritem is IfcBooleanResult)
      {
        IfcBooleanResult resultbotton = ritem as IfcBooleanResult;
        vdFigure fig1 = createPFACE(resultbotton.FirstOperand, mm,blockEntities , doc, product, tmpStyled);
        // Each operand is styled with the boolean node's own style. fillstyle accepts a null
        // operand.
        fillstyle(doc, product, resultbotton, fig1, tmpStyled);
        vdFigure fig2 = createPFACE(resultbotton.SecondOperand, mm, blockEntities, doc, product, tmpStyled);
        fillstyle(doc, product, resultbotton, fig2, tmpStyled);
        return BooleanResult(fig1,fig2, resultbotton.Operator, mm, blockEntities, product,doc);
      }
      else if (ritem is IfcPolygonalBoundedHalfSpace)
      {
        IfcPolygonalBoundedHalfSpace space = ritem as IfcPolygonalBoundedHalfSpace;
        // mt places the boundary polygon. section is the base plane's placement when the base is
        // an IfcPlane and otherwise a copy of mt. The two flips leave Zdir reversed only when
        // AgreementFlag is false.
        Matrix mt = PlaceMentMatrix(space.Position);
        Matrix section = new Matrix(mt);
        if (space.BaseSurface is IfcPlane)
        {
          section = PlaceMentMatrix((space.BaseSurface as IfcPlane).Position);
        }
        section.Zdir *= -1;
        if (space.AgreementFlag) 
        {
          section.Zdir *= -1;
        }
        // Only the first curve of the boundary is sampled, and its points are moved out of that
        // curve's ECS. A boundary that yields no curve or no points gives a null result.
        vdArray<vdCurve> pos = UtilsForOpen.CurvePoints(space.PolygonalBoundary, 0);
        gPoints pts = new gPoints();
        if (pos.Count > 0)
        {
          pts = pos[0].GetSamplePoints(0, 0);
          pos[0].ECSMatrix.Transform(pts);
        }
        if (pts.Count > 0)
        {
          // BooleanResult recognises this figure by its IFC_section entry, raises its path by the
          // solid's thickness and slices its mesh with the stored plane.
          return new vdSectionPath(doc.Document, pts, 0, mt) 
          {
          XProperties =
          {
            ["IFC_section"]=section,
          }
          };
        }
      }
      else if (ritem is IfcExtrudedAreaSolid)
      {
        IfcExtrudedAreaSolid extruded = ritem as IfcExtrudedAreaSolid;
        // The extrusion path is a line from the local origin along the normalised direction, depth
        // units long. Example: direction (0,0,2) and depth 3 give an end point of (0,0,3).
        Vector extDir = new Vector(0, 0, 1);
        if (extruded.ExtrudedDirection != null)
        {
          extDir = new Vector(extruded.ExtrudedDirection.DirectionRatioX, extruded.ExtrudedDirection.DirectionRatioY, extruded.ExtrudedDirection.DirectionRatioZ);
        }
        extDir.Normalize();
        double depth = extruded.Depth;
        Matrix mt = PlaceMentMatrix(extruded.Position);
        vdArray<vdArray<vdCurve>> innercurves;
        vdArray<vdCurve> outer = UtilsForOpen.GetProfilesCurves(extruded.SweptArea,doc, out innercurves);

        vdSectionPath sect = new vdSectionPath(doc.Document);
        sect.Path = new vdCurves(new vdCurve[]{new vdLine(){
          StartPoint=new gPoint(),EndPoint= new gPoint(0,0,0)+(extDir*depth)
        }
        });
        sect.GenSectionMatrix = false;
        // The outer curves form one ADD group and each hole gets its own ADDToVoid group. The
        // position matrix is set as the placement instead of being applied to the curves.
        vdCurves outerprofile = new vdCurves() { Operation = ClippingOperation.VdOpADD };
        foreach (vdCurve ccc in outer)
          outerprofile.AddItem(ccc);
        sect.Sections = new vdPolyCurves(new vdCurves[] { outerprofile });
        for (int i = 0; i < innercurves.Count; i++)
        {
          outerprofile = new vdCurves() { Operation = ClippingOperation.VdOpADDToVoid };
          for(int j =0; j < innercurves[i].Count;j++)
                outerprofile.AddItem(innercurves[i][j]);
          sect.Sections.AddItem(outerprofile);
        }

        sect.Placement = mt;

        fillstyle(doc, product, extruded, sect, tmpStyled);

        
        return sect;
      }
      else if (ritem is IfcSweptDiskSolid)
      {
        // The section is the outer circle, plus a second circle in its own group when InnerRadius
        // is positive. The directrix curves form the path, and StartParam and EndParam are copied
        // as they are. A directrix that is not a bounded curve is recorded and gives a null
        // result.
        IfcSweptDiskSolid swept = ritem as IfcSweptDiskSolid;
        if (swept.Directrix is IfcBoundedCurve)
        {
          vdPolyCurves path = new vdPolyCurves();
          //path circle
          vdCurve curvecircle = null;
            curvecircle = new vdCircle(doc.Document)
            {
              Radius = swept.Radius
            };
          path.AddItem( new vdCurves(new vdCurve[] { curvecircle }));
          vdCurve curveinnercircle = null;
          //inner circle
          if (swept.InnerRadius > 0)
          {
            curveinnercircle = new vdCircle()
            {
              Radius = swept.InnerRadius
            };
            path.AddItem(new vdCurves(new vdCurve[] { curveinnercircle }));
          }
          //directrix

          vdArray<vdCurve> directrix = UtilsForOpen.CurvePoints(((IfcSweptDiskSolid)ritem).Directrix as IfcBoundedCurve , 0);
          vdSectionPath section = new vdSectionPath(doc.Document);

          section.Sections = path;

            section.StartParam = swept.StartParam;
            section.EndParam = swept.EndParam;
            foreach (vdCurve curve in directrix)
            {
              section.Path.AddItem(curve);
            }

          fillstyle(doc, product, swept  , section, tmpStyled);
          return section;
        }
        else
          AddToDictionay(swept.Directrix,"createpface:" + ritem.GetType().Name);
      }
      else if (ritem is IfcFacetedBrep)
      {
        // Only the outer shell is converted; fillFaces appends its faces into the new polyface's
        // own vertex and face lists.
        vdPolyface pf = new vdPolyface(doc.Document)
        {
          SelectingMode = PolyFaceSelectingMode.PolyFaceBasicInformation
        };
        IfcFacetedBrep solid = ritem as IfcFacetedBrep;
        fillFaces(ritem, solid.Outer.CfsFaces, pf.VertexList, pf.FaceList);
        if (pf.FaceList.Count < MaxFaceListClear)
          pf.ClearVerticies();

        fillstyle(doc, product, solid, pf, tmpStyled);
        return pf;
      }
      else if (ritem is IfcHalfSpaceSolid)
      {
        // Produces an otherwise empty section figure whose payload is IFC_section_slice: the plane
        // origin and the plane's Z direction, reversed when AgreementFlag is true. A base surface
        // that is not an IfcPlane uses the identity, meaning the origin and +Z.
        IfcHalfSpaceSolid space = ritem as IfcHalfSpaceSolid;
        Matrix section = new Matrix();
        if (space.BaseSurface is IfcPlane)
        {
          section = PlaceMentMatrix((space.BaseSurface as IfcPlane).Position);
        }
        var fig = new vdSectionPath(doc.Document);
        fig.XProperties["IFC_section_slice"] = new object[] 
          {
            section.Offset, section.Zdir*( space.AgreementFlag?-1:1 )
          };
        return fig;
      }
      else if (ritem is IfcRevolvedAreaSolid)
      {
        IfcRevolvedAreaSolid revolved = ritem as IfcRevolvedAreaSolid;
        Matrix matrix = PlaceMentMatrix(revolved.Position);
        double angle = revolved.Angle;
        if (revolved.Database.Factory.Options.AngleUnitsInRadians == false)
          angle = Globals.DegreesToRadians(angle);
        // The angle is capped at one full turn. Example: 400 degrees is about 6.98 radians, at
        // least 2 * PI, so it becomes exactly 2 * PI; 90 degrees becomes PI / 2.
        angle = angle >= Globals.TwoPI ? Globals.TwoPI : Globals.FixAngle(angle);

        vdArray<vdArray<vdCurve>> innercurves;
        vdArray<vdCurve> outer = UtilsForOpen.GetProfilesCurves(revolved.SweptArea, doc, out innercurves);

        // The revolution axis is read from the IFC axis placement, whose location and axis
        // direction must both be present.
        gPoint axisorigin = new gPoint(revolved.Axis.Location.Coordinates.Item1, revolved.Axis.Location.Coordinates.Item2, revolved.Axis.Location.Coordinates.Item3);
        Vector axisdir = new Vector(revolved.Axis.Axis.DirectionRatioX, revolved.Axis.Axis.DirectionRatioY, revolved.Axis.Axis.DirectionRatioZ);
        vdSectionRevolved sect = new vdSectionRevolved(doc.Document);
        sect.Axis = axisdir;
        sect.AxisOrigin = axisorigin;
        sect.StartParam = 0;
        // EndParam is a fraction of a full turn. For example, an angle of PI gives 0.5 and 2*PI
        // gives 1. A full turn stays a full turn; smaller angles are kept in range by FixAngle.
        sect.EndParam = angle / Globals.TwoPI;

        vdCurves outerprofile = new vdCurves() { Operation = ClippingOperation.VdOpADD };
        foreach (vdCurve ccc in outer)
          outerprofile.AddItem(ccc);
        sect.Sections = new vdPolyCurves(new vdCurves[] { outerprofile });
        for (int i = 0; i < innercurves.Count; i++)
        {
          outerprofile = new vdCurves() { Operation = ClippingOperation.VdOpADDToVoid };
          for (int j = 0; j < innercurves[i].Count; j++)
            outerprofile.AddItem(innercurves[i][j]);
          sect.Sections.AddItem(outerprofile);
        }
        sect.Placement = matrix;
        fillstyle(doc, product, revolved, sect, tmpStyled);
        return sect;
      }
      else if (ritem is IfcTriangulatedFaceSet)
      {
        // Coordinates come from a 3D list or a 2D list (z = 0). Each triangle uses one-based
        // indices and becomes a four-slot face with the third index repeated. Example: (4,5,6) is
        // written as 4,5,6,6,-1.
        IfcTriangulatedFaceSet face = ritem as IfcTriangulatedFaceSet;
        IfcCartesianPointList3D points3d = face.Coordinates as IfcCartesianPointList3D;
        IfcCartesianPointList2D points2d = face.Coordinates as IfcCartesianPointList2D;
        gPoints cList = new gPoints();
        Int32Array Indexes = new Int32Array();
        if (points3d != null)
        {
          for (int k = 0; k < points3d.CoordList.Length; k++)
          {
            cList.Add(points3d.CoordList[k].Item1, points3d.CoordList[k].Item2, points3d.CoordList[k].Item3);
          }
        }
        else if (points2d != null)
        {
          for (int k = 0; k < points2d.CoordList.Length; k++)
          {
            cList.Add(points2d.CoordList[k].Item1, points2d.CoordList[k].Item2 , 0);
          }
        }
        for (int k = 0; k < face.CoordIndex.Count; k++)
        {
          Indexes.AddItem(face.CoordIndex[k].Item1);
          Indexes.AddItem(face.CoordIndex[k].Item2);
          Indexes.AddItem(face.CoordIndex[k].Item3);
          Indexes.AddItem(face.CoordIndex[k].Item3);
          Indexes.AddItem(-1);
        }

        DoubleArray texCoord;
        texCoord = new DoubleArray();
        // Texture coordinates come only from the first texture map, and only when it has one entry
        // per triangle. Each face then gets four UV pairs in the order of its index slots, with
        // the third pair repeated; UV indices are one-based.
        if (face.HasTextures.Count > 0)
        {
          IfcIndexedTriangleTextureMap texmap = face.HasTextures[0] as IfcIndexedTriangleTextureMap;
          if (texmap != null)
          {
            System.Tuple<int, int, int>[] list = texmap.mTexCoordList;
            if (list.Length == face.CoordIndex.Count)
            {
              System.Tuple<double, double>[] list2 = texmap.TexCoords.mTexCoordsList;

              for (int j = 0; j < list.Length; j++)
              {
                texCoord.Add(list2[list[j].Item1 - 1].Item1);
                texCoord.Add(list2[list[j].Item1 - 1].Item2);
                texCoord.Add(list2[list[j].Item2 - 1].Item1);
                texCoord.Add(list2[list[j].Item2 - 1].Item2);
                texCoord.Add(list2[list[j].Item3 - 1].Item1);
                texCoord.Add(list2[list[j].Item3 - 1].Item2);
                texCoord.Add(list2[list[j].Item3 - 1].Item1);
                texCoord.Add(list2[list[j].Item3 - 1].Item2);
              }
            }
          }
        }
        // Without coordinates or triangles nothing is built, and the method falls through to
        // return null.
        if (cList.Count > 0 && Indexes.Count > 0)
        {
          vdPolyface newitem = new vdPolyface(doc.Document, cList, Indexes)
          {
            TexCoords = texCoord,
            SelectingMode = PolyFaceSelectingMode.PolyFaceBasicInformation
          };
          fillstyle(doc, product, face, newitem, tmpStyled);
          return newitem;
        }
      }
      else if (ritem is IfcPolygonalFaceSet)
      {
        // Each face is rotated into the plane of its outer loop and triangulated together with its
        // holes, or written directly when it is a single loop of three to four points. It is then
        // set back to that plane's z, rotated back, and collected for one merged polyface.
        IfcPolygonalFaceSet face = ritem as IfcPolygonalFaceSet;
        IfcCartesianPointList3D points3d = face.Coordinates as IfcCartesianPointList3D;
        IfcCartesianPointList2D points2d = face.Coordinates as IfcCartesianPointList2D;
        gPoints cList = new gPoints();
        if (points3d != null)
        {
          for (int k = 0; k < points3d.CoordList.Length; k++)
          {
            cList.Add(points3d.CoordList[k].Item1, points3d.CoordList[k].Item2, points3d.CoordList[k].Item3);
          }
        }
        else if (points2d != null)
        {
          for (int k = 0; k < points2d.CoordList.Length; k++)
          {
            cList.Add(points2d.CoordList[k].Item1, points2d.CoordList[k].Item2 , 0);
          }
        }
        vdArray<ClippingPolyFace> allfaces = new vdArray<ClippingPolyFace>();
        foreach (IfcIndexedPolygonalFace ipface in face.Faces)
        {
          vdArray<gPoints> polygons = new vdArray<gPoints>();
          vdArray<ClippingOperation> faceOps = new vdArray<ClippingOperation>();

          gPoints items = new gPoints();
          foreach (int index in ipface.CoordIndex)
          {
            items.Add(new gPoint(cList[index - 1]));
          }
          // The normal comes from the outer loop only, and holes are moved by the same rotation.
          // Points are copied from cList, so the rotation leaves the shared coordinate list
          // untouched.
          Vector n = GetPointsNormal(items);
          Matrix mm2 = new Matrix();
          mm2.ApplyWCS2ECS(n);
          mm2.Transform(items);
          double zcoord = items[0].z;

          polygons.AddItem(items);
          faceOps.AddItem(ClippingOperation.VdOpNEW);
          if (ipface is IfcIndexedPolygonalFaceWithVoids)
          {
            foreach (ReadOnlyCollection<int> innerPolygon in (ipface as IfcIndexedPolygonalFaceWithVoids).InnerCoordIndices)
            {
              gPoints innerItems = new gPoints();
              foreach (int index2 in innerPolygon)
                innerItems.Add(new gPoint(cList[index2 - 1]));
              mm2.Transform(innerItems);
              polygons.AddItem(innerItems);
              faceOps.AddItem(ClippingOperation.VdOpADDToVoid);
            }
          }
          ClippingPolyFace useFace = null;
          if (polygons.Count > 0 && polygons[0].Count > 2)
          {
            // A single loop with fewer than five points skips the clipper: indices 1..n, a
            // triangle padded with a repeated 3, then -1. Example: a quad gives 1,2,3,4,-1 and a
            // triangle 1,2,3,3,-1.
            if (polygons.Count == 1 && polygons[0].Count < 5)
            {
              useFace = new ClippingPolyFace();
              useFace.vertices = new Vertexes(polygons[0]);
              useFace.facelist = new Int32Array();
              for (int j = 0; j < polygons[0].Count; j++)
                useFace.facelist.Add((j + 1));
              if(useFace.facelist.Count==3) //triangle add 2 times last.
                useFace.facelist.Add(3);
              useFace.facelist.Add(-1);
            }
            else
              useFace = PolygonClipper.getCountoursPolyface(polygons, faceOps);
          }
          if (useFace != null)
          {
            // Clipper output lies in the rotated XY plane, so the recorded z is restored before
            // the inverse rotation puts the face back in place.
            for (int j = 0; j < useFace.vertices.Count; j++)
              useFace.vertices[j].z = zcoord;
            mm2.GetInvertion().Transform(useFace.vertices);
            allfaces.AddItem(useFace);
          }
        }
        // Every face's vertices and indices are merged into one ClippingPolyFace before becoming
        // the polyface.
        ClippingPolyFace merged = new ClippingPolyFace();
        foreach (ClippingPolyFace ccface in allfaces)
        {
          merged.Merge(ccface, true);
        }

        vdPolyface pf = new vdPolyface(doc.Document) {SelectingMode = PolyFaceSelectingMode.PolyFaceBasicInformation };
        {
          gPoints gc = new gPoints();

          foreach (Vertex vert in merged.vertices)
          {
            // The vertices are copied into a gPoints list, while the merged face list object is
            // assigned to the polyface as it is.
            gc.Add(new gPoint(vert.VertexPoint));
          }
          pf.FaceList = merged.facelist;
          pf.VertexList = gc;
          fillstyle(doc, product, face, pf, tmpStyled);
          return pf;
        }
      }
      else if (ritem is IfcRectangularPyramid )
      {
        // The base rectangle runs from the origin to (XLength, YLength), and the apex sits above
        // its centre at Height. Faces are the base quad and four triangles, each padded by
        // repeating apex index 5. The shape is built in local coordinates and then moved by the
        // position.
        IfcRectangularPyramid cone = ritem as IfcRectangularPyramid;
        Matrix mt = PlaceMentMatrix(cone.Position);
        gPoints vertexList = new gPoints();
        vertexList.Add(0, 0, 0);
        vertexList.Add(cone.XLength, 0, 0);
        vertexList.Add(cone.XLength, cone.YLength, 0);
        vertexList.Add(0, cone.YLength, 0);
        vertexList.Add(cone.XLength * 0.5, cone.YLength * 0.5, cone.Height);
        Int32Array FaceList = new Int32Array(
          new int[]
          {
            1,2,3,4,-1,
            1,2,5,5,-1,
            2,3,5,5,-1,
            3,4,5,5,-1,
            4,1,5,5,-1
          });
        vdPolyface pf = new vdPolyface(doc.Document, vertexList, FaceList) { SelectingMode = PolyFaceSelectingMode.PolyFaceBasicInformation };
        pf.Transformby(mt);

        fillstyle(doc, product, cone, pf, tmpStyled);
        return pf;
      }
      else if (ritem is IfcRightCircularCone)
      {
        IfcRightCircularCone cone = ritem as IfcRightCircularCone;
        Matrix mt = PlaceMentMatrix(cone.Position);
        vdPolyface pf = new vdPolyface(doc.Document){SelectingMode = PolyFaceSelectingMode.PolyFaceBasicInformation };
        // The cone is built at the local origin with the bottom radius, a top radius of 0, the
        // height and ArcSolidSamples segments, then moved by the placement.
        pf.CreateCone(new gPoint(), cone.mBottomRadius, 0, cone.mHeight, ArcSolidSamples);
        pf.Transformby(mt);
        fillstyle(doc, product, cone, pf, tmpStyled);
        return pf;
      }
      else if (ritem is IfcRightCircularCylinder)
      {
        IfcRightCircularCylinder cone = ritem as IfcRightCircularCylinder;
        Matrix mt = PlaceMentMatrix(cone.Position);
        vdPolyface pf = new vdPolyface(doc.Document) {SelectingMode = PolyFaceSelectingMode.PolyFaceBasicInformation };
        // The cylinder is the same cone builder with equal bottom and top radii.
        pf.CreateCone(new gPoint(), cone.mRadius, cone.mRadius, cone.mHeight, ArcSolidSamples);
        pf.Transformby(mt);
        fillstyle(doc, product, cone, pf, tmpStyled);
        return pf;
      }
      else if (ritem is IfcSphere)
      {
        IfcSphere sphere = ritem as IfcSphere;
        Matrix mt = PlaceMentMatrix(sphere.Position);
        vdPolyface pf = new vdPolyface(doc.Document) { SelectingMode = PolyFaceSelectingMode.PolyFaceBasicInformation };
        // The sphere uses ArcSolidSamples in both sample directions, centred at the local origin
        // before the placement moves it.
        pf.CreateSphere(new gPoint(), sphere.mRadius, ArcSolidSamples, ArcSolidSamples );
        pf.Transformby(mt);
        fillstyle(doc, product, sphere, pf, tmpStyled);
        return pf;
      }
      else if (ritem is IfcBlock)
      {
        IfcBlock box = ritem as IfcBlock;
        Matrix mt = PlaceMentMatrix(box.Position);

        vdPolyface pf = new vdPolyface(doc.Document) { SelectingMode = PolyFaceSelectingMode.PolyFaceBasicInformation };
        // The box is built from the local origin with the three edge lengths, then moved by the
        // position.
        pf.CreateBox(new gPoint(), box.XLength, box.YLength, box.ZLength, 0);
        pf.Transformby(mt);
        
        fillstyle(doc, product, box, pf, tmpStyled);
        return pf;
      }
      else if (ritem is IfcCsgSolid)
      {
        // The tree root is converted as an ordinary operand. A root that is not a boolean operand
        // arrives as null, matches no branch, and gives null.
        return createPFACE((ritem as IfcCsgSolid).TreeRootExpression as IfcBooleanOperand, mm, blockEntities, doc, product, tmpStyled);
      }
      else if (ritem is IfcSurfaceCurveSweptAreaSolid)
      {
        // The reference plane's orientation, without its translation, is applied to every profile
        // curve. The directrix curves become the sweep path and the solid's own position becomes
        // the placement.
        IfcSurfaceCurveSweptAreaSolid profile = ritem as IfcSurfaceCurveSweptAreaSolid;
        Matrix m = new Matrix();
        if (profile.ReferenceSurface is IfcPlane)
        {
          m = PlaceMentMatrix((profile.ReferenceSurface as IfcPlane).Position);
          m.Offset = new gPoint();
        }
        vdArray<vdCurve> path = new vdArray<vdCurve>();
        fillcurvepoints(profile.Directrix, path, 1);
        vdArray<vdArray<vdCurve>> innercurves;
        vdArray<vdCurve> outer = GetProfilesCurves(profile.SweptArea, doc, out innercurves);

        vdSectionPath ipath = new vdSectionPath(doc.Document);
        // Every directrix curve is part of the sweep path.
        ipath.Path = new vdCurves(path.ToArray());
        vdCurves outerprofile = new vdCurves() { Operation = ClippingOperation.VdOpADD };
        foreach (vdCurve ccc in outer)
          outerprofile.AddItem(ccc);
        ipath.Sections = new vdPolyCurves(new vdCurves[] { outerprofile });
        for (int i = 0; i < innercurves.Count; i++)
        {
          outerprofile = new vdCurves() { Operation = ClippingOperation.VdOpADDToVoid };
          for (int j = 0; j < innercurves[i].Count; j++)
            outerprofile.AddItem(innercurves[i][j]);
          ipath.Sections.AddItem(outerprofile);
        }
        foreach (vdCurves curvs in ipath.Sections)
        {
          foreach (vdCurve cc in curvs)
          {
            cc.Transformby(m);
          }
        }
        ipath.GenSectionMatrix = false;
        

        ipath.Placement =PlaceMentMatrix(profile.Position);

        fillstyle(doc, product, profile, ipath, tmpStyled);
        return ipath;
      }
      else
      {
        AddToDictionay(ritem, "createpface:");
      }
      return result;
    }
    /// <summary>
    /// Turns an IFC profile into outer curves plus groups of hole curves in the profile's 2D frame.
    /// Arbitrary profiles reuse the curve converters. Parametric shapes are drawn as polylines or
    /// circles around the profile origin and moved by the profile position. Corners are rounded
    /// either by the polyline's FilletRadius or by filletradius bulges. Unknown profiles are
    /// recorded and return empty lists; innercurves is assigned on every path.
    /// </summary>
    public static vdArray<vdCurve> GetProfilesCurves(IfcProfileDef profile, vdIFCDocument doc, out vdArray<vdArray<vdCurve>> innercurves)
    {
      vdArray<vdCurve> outercurves = new vdArray<vdCurve>();
      innercurves = new vdArray<vdArray<vdCurve>>();
      if (profile is IfcArbitraryClosedProfileDef)
      {
        // All curves produced from the outer curve are added, and each void curve becomes its own
        // hole group.
        foreach (vdCurve ccc in UtilsForOpen.CurvePoints(((IfcArbitraryClosedProfileDef)profile).OuterCurve, 1))
          outercurves.AddItem(ccc);
        if (profile is IfcArbitraryProfileDefWithVoids)
        {
          for (int i = 0; i < (profile as IfcArbitraryProfileDefWithVoids).InnerCurves.Count; i++)
          {
            vdArray<vdCurve> voidcurves = new vdArray<vdCurve>();
            fillcurvepoints((profile as IfcArbitraryProfileDefWithVoids).InnerCurves[i], voidcurves, 1);
            innercurves.AddItem(voidcurves);
          }
        }
      }
      else if (profile is IfcIShapeProfileDef)
      {
        // The outline starts at the bottom-left corner and walks counter-clockwise; thickweb is
        // the flange overhang beside the web. Example: width 200, depth 300, flange 10 and web 6
        // give thickweb 97 and an inner height of 280, with points (-100,-150), (100,-150),
        // (100,-140), (3,-140), (3,140), (100,140), (100,150), (-100,150), (-100,140), (-3,140),
        // (-3,-140), (-100,-140), (-100,-150).
        IfcIShapeProfileDef items = profile as IfcIShapeProfileDef;
        Matrix mt = UtilsForOpen.PlaceMentMatrix(items.Position);
        double width = items.OverallWidth;
        double thick = items.FlangeThickness;
        double thickweb = (items.OverallWidth - items.WebThickness) * 0.5;
        double depth = items.OverallDepth - items.FlangeThickness * 2;
        gPoint p0 = new gPoint(-items.OverallWidth * 0.5, -items.OverallDepth * 0.5);
        gPoints pts = new gPoints();
        int ind = -1;
        pts.Add(p0); ind++;
        pts.Add(pts[ind].Polar(0, width)); ind++;
        pts.Add(pts[ind].Polar(Globals.HalfPI, thick)); ind++;
        pts.Add(pts[ind].Polar(Math.PI, thickweb)); ind++;
        pts.Add(pts[ind].Polar(Globals.HalfPI, depth)); ind++;
        pts.Add(pts[ind].Polar(0, thickweb)); ind++;
        pts.Add(pts[ind].Polar(Globals.HalfPI, thick)); ind++;
        pts.Add(pts[ind].Polar(Math.PI, width)); ind++;
        pts.Add(pts[ind].Polar(-Globals.HalfPI, thick)); ind++;
        pts.Add(pts[ind].Polar(0, thickweb)); ind++;
        pts.Add(pts[ind].Polar(-Globals.HalfPI, depth)); ind++;
        pts.Add(pts[ind].Polar(Math.PI, thickweb)); ind++;
        pts.Add(pts[ind].Polar(-Globals.HalfPI, thick));
        vdPolyline pc = new vdPolyline(doc.Document, pts);
        if (items.FilletRadius > 0)
        {
          pc.FilletRadius(items.FilletRadius);
        }
        pc.Transformby(mt);
        outercurves.AddItem(pc);
      }
      else if (profile is IfcRectangleHollowProfileDef)
      {
        IfcRectangleHollowProfileDef items = profile as IfcRectangleHollowProfileDef;
        double depth = items.XDim;
        double width = items.YDim;
        Matrix mt = UtilsForOpen.PlaceMentMatrix(items.Position);
        // The rectangle is centred on the origin, XDim along local X and YDim along Y, and closed
        // by repeating its first corner.
        gPoints outline = new gPoints(new gPoint[] { new gPoint(-depth * 0.5, -width * 0.5), new gPoint(depth * 0.5, -width * 0.5), new gPoint(depth * 0.5, width * 0.5), new gPoint(-depth * 0.5, width * 0.5), new gPoint(-depth * 0.5, -width * 0.5) });
        vdPolyline outerpoly = new vdPolyline(doc.Document, outline);
        if (items.OuterFilletRadius > 0)
        {
          outerpoly.FilletRadius(items.OuterFilletRadius);
        }
        // The inner loop is smaller by twice the wall. For example, 100 x 50 with wall 5 gives 90
        // x 40. It is added as a void.
        depth -= items.WallThickness * 2;
        width -= items.WallThickness * 2;
        outline = new gPoints(new gPoint[] { new gPoint(-depth * 0.5, -width * 0.5), new gPoint(depth * 0.5, -width * 0.5), new gPoint(depth * 0.5, width * 0.5), new gPoint(-depth * 0.5, width * 0.5), new gPoint(-depth * 0.5, -width * 0.5) });
        vdPolyline innerpoly = new vdPolyline(doc.Document, outline);
        if (items.InnerFilletRadius > 0)
        {
          innerpoly.FilletRadius(items.InnerFilletRadius);
        }
        outerpoly.Transformby(mt);
        innerpoly.Transformby(mt);
        outercurves.AddItem(outerpoly);
        innercurves.AddItem(new vdArray<vdCurve>(new vdCurve[] { innerpoly }));
      }
      else if (profile is IfcRectangleProfileDef)
      {
        IfcRectangleProfileDef items = profile as IfcRectangleProfileDef;
        double depth = items.XDim;
        double width = items.YDim;
        Matrix mt = UtilsForOpen.PlaceMentMatrix(items.Position);
        gPoints outline = new gPoints(new gPoint[] { new gPoint(-depth * 0.5, -width * 0.5), new gPoint(depth * 0.5, -width * 0.5), new gPoint(depth * 0.5, width * 0.5), new gPoint(-depth * 0.5, width * 0.5), new gPoint(-depth * 0.5, -width * 0.5) });
        vdPolyline fig = new vdPolyline(doc.Document, outline);
        if (items is IfcRoundedRectangleProfileDef)
        {
          double radius = (items as IfcRoundedRectangleProfileDef).RoundingRadius;
          if (radius > 0)
          {
            fig.FilletRadius(radius);
          }
        }
        fig.Transformby(mt);
        outercurves.AddItem(fig);
      }
      else if (profile is IfcCircleHollowProfileDef)
      {
        // The hole radius is Radius minus WallThickness. Example: 50 and 5 give a hole of radius
        // 45.
        IfcCircleHollowProfileDef items = profile as IfcCircleHollowProfileDef;
        Matrix mt = UtilsForOpen.PlaceMentMatrix(items.Position);
        vdCircle fig = new vdCircle(doc.Document) { Center = new gPoint(0, 0, 0), Radius = items.Radius };
        fig.Transformby(mt);
        outercurves.AddItem(fig);
        fig = new vdCircle(doc.Document) { Center = new gPoint(0, 0, 0), Radius = items.Radius - items.WallThickness };
        fig.Transformby(mt);
        innercurves.AddItem(new vdArray<vdCurve>(new vdCurve[] { fig }));
      }
      else if (profile is IfcCircleProfileDef)
      {
        IfcCircleProfileDef items = profile as IfcCircleProfileDef;
        Matrix mt = UtilsForOpen.PlaceMentMatrix(items.Position);
        vdCircle fig = new vdCircle(doc.Document) { Center = new gPoint(0, 0, 0), Radius = items.Radius };
        fig.Transformby(mt);
        outercurves.AddItem(fig);
      }
      else if (profile is IfcCompositeProfileDef)
      {
        // The outer curves of all sub-profiles are collected into one list; innercurves is
        // reassigned by each recursive call.
        IfcCompositeProfileDef items = profile as IfcCompositeProfileDef;
        for (int i = 0; i < items.Profiles.Count; i++)
        {
          outercurves.AddRange(GetProfilesCurves(items.Profiles[i], doc, out innercurves));
        }
      }
      else if (profile is IfcCShapeProfileDef)
      {
        // p1..p6 trace the outer edge of a C that is open on the +X side. Example: width 50, depth
        // 100 and girth 20 give (25,-30), (25,-50), (-25,-50), (-25,50), (25,50), (25,30). The
        // parallel edge one wall thickness away is reversed and appended to close the wall. This
        // happens only when the offset yields exactly one polyline; otherwise nothing is added.
        IfcCShapeProfileDef items = profile as IfcCShapeProfileDef;
        Matrix mt = UtilsForOpen.PlaceMentMatrix(items.Position);
        Vertexes outline = new Vertexes();
        gPoint p1 = new gPoint(items.Width * 0.5, -items.Depth * 0.5 + items.Girth);
        outline.Add(p1);
        gPoint p2 = p1.Polar(Math.PI * 1.5,items.Girth);
        outline.Add(p2);
        gPoint p3 = p2.Polar(Math.PI, items.Width);
        outline.Add(p3);
        gPoint p4 = p3.Polar(Globals.HalfPI, items.Depth);
        outline.Add(p4);
        gPoint p5 = p4.Polar(0, items.Width);
        outline.Add(p5);
        gPoint p6 = p5.Polar(Math.PI * 1.5, items.Girth);
        outline.Add(p6);
        vdArray<Vertexes> polys = Offset.OffsetStatic.Offset(outline, items.WallThickness * -1);
        if (polys != null && polys.Count == 1)
        {
          polys[0].Reverse();
          outline.AddRange(polys[0]);
          outline.makeClosed();
          vdPolyline poly = new vdPolyline(doc.Document, outline);
          if (items.InternalFilletRadius > 0)
          {
            poly.FilletRadius(items.InternalFilletRadius);
          }
          poly.Transformby(mt);
          outercurves.AddItem(poly);
        }
      }
      else if (profile is IfcEllipseProfileDef)
      {
        IfcEllipseProfileDef items = profile as IfcEllipseProfileDef;
        Matrix mt = UtilsForOpen.PlaceMentMatrix(items.Position);
        // The first semi axis lies along the position's X axis.
        vdEllipse ellipse = new vdEllipse(doc.Document, new gPoint(), items.mSemiAxis1, items.mSemiAxis2, 0,0, Globals.TwoPI);
        ellipse.Transformby(mt);
        outercurves.AddItem(ellipse);
      }
      else if (profile is IfcLShapeProfileDef)
      {
        IfcLShapeProfileDef items = profile as IfcLShapeProfileDef;
        // Missing values default to equal legs, no slope and no rounding. These defaults are
        // written back into the IFC object, so later readers see them too.
        if (double.IsNaN(items.Width))
          items.Width = items.Depth;
        if (double.IsNaN(items.LegSlope))
          items.LegSlope = 0;
        if (double.IsNaN(items.EdgeRadius))
          items.EdgeRadius = 0;
        if (double.IsNaN(items.FilletRadius))
          items.FilletRadius = 0;
        Matrix mt = UtilsForOpen.PlaceMentMatrix(items.Position);
        double slope = items.LegSlope;
        if (profile.Database != null && profile.Database.Factory.Options.AngleUnitsInRadians == false)
          slope = Globals.DegreesToRadians(slope);
        Vertexes polyline = new Vertexes();
        // p2 and p5 are the leg tips at thickness; p6 and p7 are one unit along the sloped inner
        // edges, and p77 is where those edges meet, the inner corner. Example: width and depth
        // 100, thickness 10 and slope 0 give p1 (-50,50), p2 (-40,50), p3 (-50,-50), p4 (50,-50),
        // p5 (50,-40) and p77 (-40,-40).
        gPoint p1 = new gPoint(-items.Width * 0.5, items.Depth * 0.5);
        gPoint p2 = p1.Polar(0, items.Thickness);
        gPoint p3 = p1.Polar(Math.PI * 1.5, items.Depth);
        gPoint p4 = p3.Polar(0, items.Width);
        gPoint p5 = p4.Polar(Globals.HalfPI, items.Thickness);
        gPoint p6 = p5.Polar(Math.PI - slope, 1);
        gPoint p7 = p2.Polar(Math.PI * 1.5 + slope, 1);
        gPoint p77 = new gPoint();
        // The outline is built only when the two inner edges intersect; otherwise the profile
        // yields no curve.
        if (Globals.IntersectionLL2D(p5, p6, p2, p7, p77) != 0)
        {
          double r;
          gPoint p12, p23;
          polyline.Add(p1);
          polyline.Add(p3);
          polyline.Add(p4);
          // A rounded corner adds two points: the first tangent point carries the arc's bulge and
          // the second a bulge of 0. When filletradius returns 0, the sharp corner point is kept
          // instead.
          r = filletradius(items.EdgeRadius, p4, p5, p77, out p12, out p23);
          if (r != 0)
          {
            polyline.Add(p12.x, p12.y, p12.z, r);
            polyline.Add(p23.x, p23.y, p23.z, 0);

          }
          else
            polyline.Add(p5);
          r = filletradius(items.FilletRadius, p5, p77, p2, out p12, out p23);
          if (r != 0)
          {
            polyline.Add(p12.x, p12.y, p12.z, r);
            polyline.Add(p23.x, p23.y, p23.z, 0);

          }
          else
            polyline.Add(p77);
          r = filletradius(items.EdgeRadius, p77, p2, p1, out p12, out p23);
          if (r != 0)
          {
            polyline.Add(p12.x, p12.y, p12.z, r);
            polyline.Add(p23.x, p23.y, p23.z, 0);

          }
          else
            polyline.Add(p2);
          polyline.makeClosed();
          vdPolyline poly = new vdPolyline(doc.Document, polyline);
          poly.Transformby(mt);
          outercurves.AddItem(poly);
        }
      }
      else if (profile is IfcTrapeziumProfileDef)
      {
        IfcTrapeziumProfileDef items = profile as IfcTrapeziumProfileDef;
        Matrix mt = UtilsForOpen.PlaceMentMatrix(items.Position);
        // p2 is the top-left corner, shifted right by TopXOffset from above p1. Example: bottom
        // 100, top 60, offset 20 and height 40 give (-50,-20), (-30,20), (30,20), (50,-20).
        gPoint p1 = new gPoint(-items.mBottomXDim * 0.5, -items.mYDim * 0.5);
        gPoint p2 = p1.Polar(Globals.HalfPI, items.mYDim);
        p2 = p2.Polar(0, items.mTopXOffset);
        gPoint p3 = p2.Polar(0, items.mTopXDim);
        gPoint p4 = new gPoint(items.mBottomXDim * 0.5, -items.mYDim * 0.5);
        Vertexes polyline = new Vertexes();
        polyline.Add(p1);
        polyline.Add(p2);
        polyline.Add(p3);
        polyline.Add(p4);
        polyline.makeClosed();
        vdPolyline poly = new vdPolyline(doc.Document, polyline);
        poly.Transformby(mt);
        outercurves.AddItem(poly);
      }
      else if (profile is IfcTShapeProfileDef)
      {
        IfcTShapeProfileDef items = profile as IfcTShapeProfileDef;
        Matrix mt = UtilsForOpen.PlaceMentMatrix(items.Position);
        Vertexes polyline = new Vertexes();
        double r = 0;
        if (double.IsNaN(items.WebSlope))
          items.WebSlope = 0;
        if (double.IsNaN(items.FlangeEdgeRadius))
          items.FlangeEdgeRadius = 0;
        if (double.IsNaN(items.FilletRadius))
          items.FilletRadius = 0;
        if (double.IsNaN(items.WebEdgeRadius))
          items.WebEdgeRadius = 0;
        double slope = items.WebSlope;
        if (profile.Database != null && profile.Database.Factory.Options.AngleUnitsInRadians == false)
          slope = Globals.DegreesToRadians(slope);
        gPoint p12, p23;
        // panel is the length of the sloped web edge, chosen so that its vertical extent equals
        // Depth - FlangeThickness. A positive slope moves both bottom web corners inward by (Depth
        // - FlangeThickness) * tan(slope). Example: slope 0, depth 200, flange 20 x 100 and web 10
        // give p0 (-50,100), p1 (50,100), p2 (50,80), p3 (5,80), p4 (5,-100), p7 (-5,-100), p6
        // (-5,80), p5 (-50,80).
        double panel = (items.Depth - items.FlangeThickness) / Math.Cos(slope);
        gPoint p0 = new gPoint(-items.FlangeWidth * 0.5, items.Depth * 0.5, 0);
        gPoint p1 = p0.Polar(0, items.FlangeWidth);
        gPoint p2 = p1.Polar(Math.PI * 1.5, items.FlangeThickness);
        gPoint p3 = p2.Polar(Math.PI, (items.FlangeWidth - items.WebThickness) * 0.5);
        gPoint p4 = p3.Polar(Math.PI * 1.5 - slope, panel);
        gPoint p5 = p0.Polar(Math.PI * 1.5, items.FlangeThickness);
        gPoint p6 = p5.Polar(0, (items.FlangeWidth - items.WebThickness) * 0.5);
        gPoint p7 = p6.Polar(Math.PI * 1.5 + slope, panel);
        // The outline runs p0, p1, then rounded or sharp corners at p2, p3, p4, p7, p6 and p5 in
        // that order, using the flange-edge, root-fillet and web-edge radii.
        polyline.Add(p0);
        polyline.Add(p1);
        r = filletradius(items.FlangeEdgeRadius, p1, p2, p3, out p12, out p23);
        if (r != 0)
        {
          polyline.Add(p12.x, p12.y, p12.z, r);
          polyline.Add(p23.x, p23.y, p23.z, 0);
        }
        else
            polyline.Add(p2);
        r = filletradius(items.FilletRadius, p2, p3, p4, out p12, out p23);
        if (r != 0)
        {
          polyline.Add(p12.x, p12.y, p12.z, r);
          polyline.Add(p23.x, p23.y, p23.z, 0);
        }
        else
          polyline.Add(p3);
        r = filletradius(items.WebEdgeRadius, p3, p4, p7, out p12, out p23);
        if (r != 0)
        {
          polyline.Add(p12.x, p12.y, p12.z, r);
          polyline.Add(p23.x, p23.y, p23.z, 0);
        }
        else
          polyline.Add(p4);
        r = filletradius(items.WebEdgeRadius, p4, p7, p6, out p12, out p23);
        if (r != 0)
        {
          polyline.Add(p12.x, p12.y, p12.z, r);
          polyline.Add(p23.x, p23.y, p23.z, 0);
        }
        else
          polyline.Add(p7);
        r = filletradius(items.FilletRadius, p7, p6, p5, out p12, out p23);
        if (r != 0)
        {
          polyline.Add(p12.x, p12.y, p12.z, r);
          polyline.Add(p23.x, p23.y, p23.z, 0);
        }
        else
          polyline.Add(p6);
        r = filletradius(items.FlangeEdgeRadius, p6, p5, p0, out p12, out p23);
        if (r != 0)
        {
          polyline.Add(p12.x, p12.y, p12.z, r);
          polyline.Add(p23.x, p23.y, p23.z, 0);
        }
        else
          polyline.Add(p5);
        polyline.makeClosed();
        vdPolyline poly = new vdPolyline(doc.Document, polyline);
        poly.Transformby(mt);
        outercurves.AddItem(poly);
      }
      else if (profile is IfcUShapeProfileDef)
      {
        IfcUShapeProfileDef items = profile as IfcUShapeProfileDef;
        Matrix mt = UtilsForOpen.PlaceMentMatrix(items.Position);
        Vertexes polyline = new Vertexes();
        double r = 0;
        if (double.IsNaN(items.FlangeSlope))
          items.FlangeSlope = 0;
        if (double.IsNaN(items.FilletRadius))
          items.FilletRadius = 0;
        if (double.IsNaN(items.EdgeRadius))
          items.EdgeRadius = 0;
        double slope = items.FlangeSlope;
        if (profile.Database != null && profile.Database.Factory.Options.AngleUnitsInRadians == false)
          slope = Globals.DegreesToRadians(slope);
        // dep is the rise of the sloped inner flange face across the overhang. p3 is raised and p6
        // lowered by it, so the flanges get thinner toward their tips. Example: overhang 44 and
        // slope 5 degrees give dep of about 3.85.
        double dep = (items.FlangeWidth - items.WebThickness) * Math.Tan(slope);
        gPoint p12, p23;
        // With slope 0, flange 50, depth 100, flange thickness 10 and web 6, the points are p0
        // (-25,-50), p1 (-25,50), p2 (25,50), p3 (25,40), p4 (-19,40), p5 (-19,-40), p6 (25,-40),
        // p7 (25,-50). The outline starts at p7 so that the corners from p3 to p6 can be rounded.
        gPoint p0 = new gPoint(-items.FlangeWidth * 0.5, -items.Depth * 0.5);
        gPoint p1 = p0.Polar(Globals.HalfPI, items.Depth);
        gPoint p2 = p1.Polar(0, items.FlangeWidth);
        gPoint p3 = p2.Polar(Math.PI * 1.5, items.FlangeThickness);
        gPoint p4 = p3.Polar(Math.PI, items.FlangeWidth - items.WebThickness);
        gPoint p5 = p4.Polar(Math.PI * 1.5, items.Depth - items.FlangeThickness * 2);
        gPoint p6 = p5.Polar(0, items.FlangeWidth - items.WebThickness);
        gPoint p7 = p6.Polar(Math.PI * 1.5, items.FlangeThickness);
        p3 = p3.Polar(Globals.HalfPI, dep);
        p6 = p6.Polar(Math.PI * 1.5, dep);
        polyline.Add(p7);
        polyline.Add(p0);
        polyline.Add(p1);
        polyline.Add(p2);
        r = filletradius(items.EdgeRadius, p2, p3, p4, out p12, out p23);
        if (r != 0)
        {
          polyline.Add(p12.x, p12.y, p12.z, r);
          polyline.Add(p23.x, p23.y, p23.z, 0);

        }
        else
          polyline.Add(p3);
        r = filletradius(items.FilletRadius, p3, p4, p5, out p12, out p23);
        if (r != 0)
        {
          polyline.Add(p12.x, p12.y, p12.z, r);
          polyline.Add(p23.x, p23.y, p23.z, 0);
        }
        else
          polyline.Add(p4);
        r = filletradius(items.FilletRadius, p4, p5, p6, out p12, out p23);
        if (r != 0)
        {
          polyline.Add(p12.x, p12.y, p12.z, r);
          polyline.Add(p23.x, p23.y, p23.z, 0);
        }
        else
          polyline.Add(p5);
        r = filletradius(items.EdgeRadius, p5, p6, p7, out p12, out p23);
        if (r != 0)
        {
          polyline.Add(p12.x, p12.y, p12.z, r);
          polyline.Add(p23.x, p23.y, p23.z, 0);

        }
        else
          polyline.Add(p6);
        polyline.makeClosed();
        vdPolyline poly = new vdPolyline(doc.Document, polyline);
        poly.Transformby(mt);
        outercurves.AddItem(poly);
      }
      else if (profile is IfcZShapeProfileDef)
      {
        IfcZShapeProfileDef items = profile as IfcZShapeProfileDef;
        Matrix mt = UtilsForOpen.PlaceMentMatrix(items.Position);
        Vertexes polyline = new Vertexes();
        double r = 0;
        if (double.IsNaN(items.mFilletRadius))
          items.mFilletRadius = 0;
        if (double.IsNaN(items.mEdgeRadius))
          items.mEdgeRadius = 0;
        gPoint p12, p23;
        // The top flange reaches left and the bottom flange right. Example: flange 50, web 6,
        // depth 100 and flange thickness 8 give p0 (-47,50), p1 (3,50), p2 (3,-42), p3 (47,-42),
        // p4 (47,-50), p5 (-3,-50), p6 (-3,42), p7 (-47,42). Root fillets go at p2 and p6 and edge
        // radii at p3 and p7.
        gPoint p0 = new gPoint(-items.mFlangeWidth + items.mWebThickness * 0.5, items.mDepth * 0.5);
        gPoint p1 = p0.Polar(0, items.mFlangeWidth);
        gPoint p2 = p1.Polar(Math.PI * 1.5, items.mDepth - items.mFlangeThickness);
        gPoint p3 = p2.Polar(0, items.mFlangeWidth - items.mWebThickness);
        gPoint p4 = p3.Polar(Math.PI * 1.5, items.mFlangeThickness);
        gPoint p5 = p4.Polar(Math.PI, items.mFlangeWidth);
        gPoint p6 = p5.Polar(Globals.HalfPI, items.mDepth - items.mFlangeThickness);
        gPoint p7 = p6.Polar(Math.PI, items.mFlangeWidth - items.mWebThickness);
        polyline.Add(p0);
        polyline.Add(p1);
        r = filletradius(items.mFilletRadius, p1, p2, p3, out p12, out p23);
        if (r != 0)
        {
          polyline.Add(p12.x, p12.y, p12.z, r);
          polyline.Add(p23.x, p23.y, p23.z, 0);
        }
        else
          polyline.Add(p2);
        r = filletradius(items.mEdgeRadius, p2, p3, p4, out p12, out p23);
        if (r != 0)
        {
          polyline.Add(p12.x, p12.y, p12.z, r);
          polyline.Add(p23.x, p23.y, p23.z, 0);
        }
        else
          polyline.Add(p3);
        polyline.Add(p4);
        polyline.Add(p5);
        r = filletradius(items.mFilletRadius, p5, p6, p7, out p12, out p23);
        if (r != 0)
        {
          polyline.Add(p12.x, p12.y, p12.z, r);
          polyline.Add(p23.x, p23.y, p23.z, 0);
        }
        else
          polyline.Add(p6);
        r = filletradius(items.mEdgeRadius, p6, p7, p0, out p12, out p23);
        if (r != 0)
        {
          polyline.Add(p12.x, p12.y, p12.z, r);
          polyline.Add(p23.x, p23.y, p23.z, 0);
        }
        else
          polyline.Add(p7);
        polyline.makeClosed();
        vdPolyline poly = new vdPolyline(doc.Document, polyline);
        poly.Transformby(mt);
        outercurves.AddItem(poly);
      }
      else
      {
        AddToDictionay(profile, "GetProfilesCurves:");
      }
      return outercurves;
    }
    /// <summary>
    /// Converts one representation item into entities added to blockEntities, transformed by mm and
    /// put on a layer. The item's own presentation layer comes first, then the layer passed in,
    /// then the standard layer. Surface models and faceted breps become polyfaces; booleans and
    /// other solids go through createPFACE; polylines and curves become curve entities. A bounding
    /// box clips entities already collected, a mapped item becomes an insert of a cached block, and
    /// extruded and revolved surfaces become section figures. Other items are recorded.
    /// </summary>
    public static void createfiguresItem(IfcRepresentationItem ritem, Matrix mm, VectorDraw.Professional.vdCollections.vdEntities blockEntities, vdIFCDocument doc, IfcProduct product, vdFigure tmpStyled, vdLayer layer)
    {
      vdLayer newlay = getlayer(ritem, doc);
      if (newlay != null)
        layer = newlay;
      if (layer == null)
        layer = doc.Document.Layers.Standard;

      if (ritem is IfcShellBasedSurfaceModel)
      {
        vdPolyface pf = new vdPolyface(doc.Document) { SelectingMode = PolyFaceSelectingMode.PolyFaceBasicInformation };
        foreach (IfcShell shells in (ritem as IfcShellBasedSurfaceModel).SbsmBoundary)
        {
          // All shells append into the same vertex and face lists, so the surface model becomes
          // one polyface.
          fillFaces(ritem, shells.CfsFaces, pf.VertexList, pf.FaceList);
        }
        // Empty results are dropped, so an item whose faces were all skipped adds nothing.
        if (pf.FaceList.Count > 0)
        {
          if (pf.FaceList.Count < MaxFaceListClear)
            pf.ClearVerticies();
          pf.Transformby(mm);
          pf.Layer = layer;
          fillstyle(doc, product, ritem, pf, tmpStyled);
          blockEntities.Add(pf);
        }
      }
      else if (ritem is IfcFaceBasedSurfaceModel)
      {
        vdPolyface pf = new vdPolyface(doc.Document) { SelectingMode = PolyFaceSelectingMode.PolyFaceBasicInformation };
        foreach (IfcConnectedFaceSet shells in (ritem as IfcFaceBasedSurfaceModel).FbsmFaces)
        {
          fillFaces(ritem, shells.CfsFaces, pf.VertexList, pf.FaceList);
        }
        if (pf.FaceList.Count > 0)
        {
          if (pf.FaceList.Count < MaxFaceListClear)
            pf.ClearVerticies();
          pf.Transformby(mm);
          pf.Layer = layer;
          fillstyle(doc, product, ritem, pf, tmpStyled);
          blockEntities.Add(pf);
        }
      }
      else if (ritem is IfcFacetedBrep)
      {
        vdPolyface pf = new vdPolyface(doc.Document) { SelectingMode = PolyFaceSelectingMode.PolyFaceBasicInformation };
        IfcFacetedBrep faces = ritem as IfcFacetedBrep;
        fillFaces(ritem, faces.Outer.CfsFaces, pf.VertexList, pf.FaceList);
        if (pf.FaceList.Count > 0)
        {
          if (pf.FaceList.Count < MaxFaceListClear)
            pf.ClearVerticies();
          pf.Transformby(mm);
          pf.Layer = layer;
          fillstyle(doc, product, ritem, pf, tmpStyled);
          blockEntities.Add(pf);
        }
      }
      else if (ritem is IfcBooleanResult)
      {
        // Styling happens three times: each operand gets the boolean's style, then the result gets
        // the item's style. Only the result is moved by mm, because createPFACE works in item
        // coordinates.
        IfcBooleanResult resultbotton = ritem as IfcBooleanResult;
        vdFigure fig1 = createPFACE(resultbotton.FirstOperand, mm,blockEntities, doc, product, tmpStyled);
        fillstyle(doc, product, resultbotton, fig1, tmpStyled);
        vdFigure fig2 = createPFACE(resultbotton.SecondOperand, mm, blockEntities, doc, product, tmpStyled);
        fillstyle(doc, product, resultbotton, fig2, tmpStyled);
        vdFigure bresult = BooleanResult(fig1, fig2, resultbotton.Operator, mm, blockEntities, product, doc);
        if (bresult != null)
        {
          bresult.Layer = layer;
          fillstyle(doc, product, ritem, bresult, tmpStyled);
          bresult.Transformby(mm);
          blockEntities.Add(bresult);
        }

      }
      else if (ritem is IfcBooleanOperand)
      {
        vdFigure fig1 = createPFACE(ritem as IfcBooleanOperand, mm, blockEntities, doc, product, tmpStyled);
        if (fig1 != null)
        {
          fig1.Layer = layer;
          fillstyle(doc, product, ritem, fig1, tmpStyled);
          fig1.Transformby(mm);
          blockEntities.Add(fig1);
        }
      }
      else if (ritem is IfcPolyline)
      {
        IfcPolyline polyline = ritem as IfcPolyline;
        gPoints cList = new gPoints();
        for (int j = 0; j < polyline.Points.Count; j++)
        {
          gPoint p1 = new gPoint(polyline.Points[j].Coordinates.Item1, polyline.Points[j].Coordinates.Item2, polyline.Points[j].Coordinates.Item3);
          cList.Add(p1);
        }
        vdPolyline polylineEnt = new vdPolyline(doc.Document, cList);
        polylineEnt.Layer = layer;
        fillstyle(doc, product, ritem, polylineEnt, tmpStyled);
        polylineEnt.Transformby(mm);
        blockEntities.Add(polylineEnt);
      }
      else if (ritem is IfcBoundingBox)
      {
        IfcBoundingBox box = ritem as IfcBoundingBox;
        double expandX = 0;
        double expandY = 0;
        double expandZ = 0;
        // The box is a rectangle at Corner extruded by ZDim with mm as its matrix, then meshed.
        // Each live polyface-capable entity collected so far is intersected with it into a new
        // polyface with the same properties. A non-empty result is appended and the original is
        // flagged Deleted rather than removed.
        vdSectionPath path = new vdSectionPath(doc.Document, new vdRect()
        {
          InsertionPoint = new gPoint(box.Corner.Coordinates.Item1, box.Corner.Coordinates.Item2, box.Corner.Coordinates.Item3) - new gPoint(expandX, expandY, expandZ),
          Width = box.XDim + expandX * 2,
          Height = box.YDim + expandY * 2
        }, box.ZDim + expandZ * 2, mm);
        vdPolyface boundbox = path.ToMesh(0);
        // The count is taken before the loop, so the clipped results appended during the loop are
        // not clipped again.
        int count = blockEntities.Count;
        for (int j = 0; j < count; j++)
        {
          vdFigure existing = blockEntities[j];
          if (existing.Deleted)
          continue;
          if (existing is vdPolyface || existing is IToPolyface)
          {
            vdPolyface pf = new vdPolyface(doc.Document) {SelectingMode = PolyFaceSelectingMode.PolyFaceBasicInformation };
            pf.MatchProperties(existing, doc.Document);
            pf.Layer = layer;
            fillstyle(doc, product, ritem, pf, tmpStyled);
            UtilsForOpen.CombinePolyfacesEx(pf, existing is vdPolyface ? (vdPolyface)existing : ((IToPolyface)existing).ToMesh(0), boundbox,
              BooleanOperation.VdOpBINTERSECTOpen, product, doc.Document);

            if (pf.FaceList.Count > 0)
            {
              existing.Deleted = true;
              blockEntities.AddItem(pf);
            }
          }
        }
      }
      else if (ritem is IfcMappedItem)
      {
        IfcMappedItem mapped = ritem as IfcMappedItem;
        IfcCartesianTransformationOperator opMap = mapped.MappingTarget;
        double scalex = 1;
        double scaley = 1;
        double scalez = 1;
        // Scale defaults to 1 and applies to all three axes. A non-uniform operator can then
        // override the Y and Z scales.
        if (!double.IsNaN(opMap.Scale))
          scalex = scaley = scalez = opMap.Scale;
        Matrix mt = new Matrix();
        // The operator's axes and LocalOrigin define the matrix, and each axis is then scaled.
        // LocalOrigin must be present. Example: Scale 2 on a non-uniform operator with Scale2 3
        // and Scale3 NaN gives X * 2, Y * 3 and Z * 2.
        if (opMap.Axis1 != null)
          mt.Xdir =  new Vector(opMap.Axis1.DirectionRatioX, opMap.Axis1.DirectionRatioY, opMap.Axis1.DirectionRatioZ);
        if (opMap.Axis2 != null)
          mt.Ydir = new Vector(opMap.Axis2.DirectionRatioX, opMap.Axis2.DirectionRatioY, opMap.Axis2.DirectionRatioZ);
        mt.Offset = new gPoint(opMap.LocalOrigin.Coordinates.Item1, opMap.LocalOrigin.Coordinates.Item2, opMap.LocalOrigin.Coordinates.Item3);
        if(opMap is IfcCartesianTransformationOperator3D)
        {
          var mpoint = opMap as IfcCartesianTransformationOperator3D;
          if (mpoint.Axis3 != null)
            mt.Zdir = new Vector(mpoint.Axis3.DirectionRatioX, mpoint.Axis3.DirectionRatioY, mpoint.Axis3.DirectionRatioZ);
        }
        if (opMap is IfcCartesianTransformationOperator3DnonUniform)
        {
          var mpoint = opMap as IfcCartesianTransformationOperator3DnonUniform;
          if(!double.IsNaN(mpoint.Scale2))
            scaley = mpoint.Scale2;
          if (!double.IsNaN(mpoint.Scale3))
            scalez = mpoint.Scale3;
        }
        mt.Xdir *= scalex;
        mt.Ydir *= scaley;
        mt.Zdir *= scalez;
        // createMap reuses or builds the block. The insert is transformed by mt * mm, and the
        // block's stored IFC_Color is passed through SetColor against the same reference figure
        // after the item's own style.
        VectorDraw.Professional.vdFigures.vdInsert blockreference = createMap(mapped.MappingSource, product, doc);
        vdBlock block = blockreference.Block;
        blockreference.Transformby(mt * mm);
        blockreference.Layer = layer;
        fillstyle(doc, product, ritem, blockreference , tmpStyled);
        if (block != null)
        {
          SetColor((block.XProperties["IFC_Color"] as vdColor), blockreference, tmpStyled);
        }
        blockEntities.Add(blockreference);
      }
      else if (ritem is IfcGeometricCurveSet)
      {
        // Only elements that are curves are converted; other members of the set are skipped. Each
        // curve gets the document defaults before its layer, style and transform are applied.
        foreach (IfcGeometricSetSelect ifccurve in (ritem as IfcGeometricCurveSet).Elements)
        {
          if (ifccurve is IfcCurve)
          {
            vdArray<vdCurve> curves = new vdArray<vdCurve>();
            fillcurvepoints(ifccurve as IfcCurve , curves,1);
            for (int k = 0; k < curves.Count; k++)
            {
              vdCurve ent = curves[k];
              ent.SetUnRegisterDocument(doc.Document);
              ent.setDocumentDefaults();
              ent.Layer = layer;
              fillstyle(doc, product, ritem, ent, tmpStyled);
              ent.Transformby(mm);
              blockEntities.Add(ent);
            }
          }
        }
      }
      else if (ritem is IfcCurve)
      {
        vdArray<vdCurve> curves = new vdArray<vdCurve>();
        fillcurvepoints(ritem as IfcCurve , curves,1);
        for (int k = 0; k < curves.Count; k++)
        {
          vdCurve ent = curves[k];
          ent.SetUnRegisterDocument(doc.Document);
          ent.setDocumentDefaults();
          ent.Layer = layer;
          fillstyle(doc, product, ritem, ent, tmpStyled);
          ent.Transformby(mm);
          blockEntities.Add(ent);
        }
      }
      else if (ritem is IfcSurfaceOfLinearExtrusion)
      {
        // Built like the extruded solid in createPFACE, but from SweptCurve and mDepth, with top
        // covers turned off and mm applied here.
        IfcSurfaceOfLinearExtrusion extruded = ritem as IfcSurfaceOfLinearExtrusion;
        Vector extDir = new Vector(0, 0, 1);
        if (extruded.ExtrudedDirection != null)
        {
          extDir = new Vector(extruded.ExtrudedDirection.DirectionRatioX, extruded.ExtrudedDirection.DirectionRatioY, extruded.ExtrudedDirection.DirectionRatioZ);
        }
        extDir.Normalize();
        double depth = extruded.mDepth;
        Matrix mt = UtilsForOpen.PlaceMentMatrix(extruded.Position);
        vdArray<vdArray<vdCurve>> innercurves;
        vdArray<vdCurve> outer = UtilsForOpen.GetProfilesCurves(extruded.SweptCurve, doc, out innercurves);

        vdSectionPath sect = new vdSectionPath(doc.Document);
        sect.Path = new vdCurves(new vdCurve[]{new vdLine(){
          StartPoint=new gPoint(),EndPoint= new gPoint(0,0,0)+(extDir*depth)
        }
        });
        sect.GenSectionMatrix = false;
        sect.CoverTopFaces = false;
        vdCurves outerprofile = new vdCurves() { Operation = ClippingOperation.VdOpADD };
        foreach (vdCurve ccc in outer)
          outerprofile.AddItem(ccc);
        sect.Sections = new vdPolyCurves(new vdCurves[] { outerprofile });
        for (int i = 0; i < innercurves.Count; i++)
        {
          outerprofile = new vdCurves() { Operation = ClippingOperation.VdOpADDToVoid };
          for (int j = 0; j < innercurves[i].Count; j++)
            outerprofile.AddItem(innercurves[i][j]);
          sect.Sections.AddItem(outerprofile);
        }
        sect.Placement = mt;
        sect.Layer = layer;
        fillstyle(doc, product, ritem, sect, tmpStyled);
        sect.Transformby(mm);
        blockEntities.Add(sect);
      }
      else if (ritem is IfcSurfaceOfRevolution)
      {
        // The revolved section always spans a full turn (EndParam 1); AxisPosition must supply
        // both location and axis.
        IfcSurfaceOfRevolution revolution = ritem as IfcSurfaceOfRevolution;
        Matrix mt = UtilsForOpen.PlaceMentMatrix(revolution.Position);

        vdArray<vdArray<vdCurve>> innercurves;
        vdArray<vdCurve> outer = UtilsForOpen.GetProfilesCurves(revolution.SweptCurve, doc, out innercurves);

        gPoint axisorigin = new gPoint(revolution.AxisPosition.Location.Coordinates.Item1, revolution.AxisPosition.Location.Coordinates.Item2, revolution.AxisPosition.Location.Coordinates.Item3);
        Vector axisdir = new Vector(revolution.AxisPosition.Axis.DirectionRatioX, revolution.AxisPosition.Axis.DirectionRatioY, revolution.AxisPosition.Axis.DirectionRatioZ);
        vdSectionRevolved sect = new vdSectionRevolved(doc.Document);
        sect.Axis = axisdir;
        sect.AxisOrigin = axisorigin;
        sect.StartParam = 0;
        sect.EndParam = 1;

        vdCurves outerprofile = new vdCurves() { Operation = ClippingOperation.VdOpADD };
        foreach (vdCurve ccc in outer)
          outerprofile.AddItem(ccc);
        sect.Sections = new vdPolyCurves(new vdCurves[] { outerprofile });
        for (int i = 0; i < innercurves.Count; i++)
        {
          outerprofile = new vdCurves() { Operation = ClippingOperation.VdOpADDToVoid };
          for (int j = 0; j < innercurves[i].Count; j++)
            outerprofile.AddItem(innercurves[i][j]);
          sect.Sections.AddItem(outerprofile);
        }
        sect.Placement = mt;
        sect.Layer = layer;
        fillstyle(doc, product, ritem, sect, tmpStyled);
        sect.Transformby(mm);

        blockEntities.Add(sect);
      }
      else
      {
        AddToDictionay(ritem, "createfigures:");
      }
    }
    /// <summary>
    /// Returns a new insert of the block for a representation map, building the block on first use
    /// under "IFC_" plus the map's database index. Later calls find the block by name and skip the
    /// build, so only the first caller's product and style are used while building it.
    /// </summary>
    public static VectorDraw.Professional.vdFigures.vdInsert createMap(IfcRepresentationMap source, IfcProduct product, vdIFCDocument doc)
    {
      Matrix mtMap = UtilsForOpen.PlaceMentMatrix(source.MappingOrigin);
      IfcRepresentation catalogue = source.MappedRepresentation;
      
      string blockname = string.Format("IFC_{0}", source.Index);
      vdBlock block = doc.Document.Blocks.FindName(blockname);
      if (block == null)
      {
        block = doc.Document.Blocks.Add(blockname);
        // The block's figures are built with the map origin as matrix into a temporary collection.
        // Entities flagged Deleted, such as those replaced by a bounding-box clip, are left out of
        // the block.
        VectorDraw.Professional.vdCollections.vdEntities entitiesCollection = new vdEntities();
        entitiesCollection.SetUnRegisterDocument(doc.Document);
        // A fresh reference figure with a by-layer pen colour is used for the build, and its pen
        // colour afterwards is copied into the block's IFC_Color.
        vdFigure tmpStyled = new vdLine() { PenColor = new vdColor() { ColorFlag = vdColor.ColorType.VdByLayer } };
        createfigures(catalogue, mtMap, entitiesCollection, doc, product, tmpStyled);
        foreach (vdFigure blockent in entitiesCollection)
        {
          if (!blockent.Deleted)
            block.Entities.AddItem(blockent);
        }
        // Empties the temporary collection after its figures have been added to the block.
        entitiesCollection.RemoveAll();
        block.XProperties["IFC_Color"]= tmpStyled.PenColor.Clone() as vdColor;
      }
      return new vdInsert(doc.Document){Block = block};
    }
    /// <summary>
    /// Converts every item of a representation; the representation's own presentation layer, when
    /// there is one, is the fallback for items without one. A representation with a null item list
    /// does nothing.
    /// </summary>
    public static void createfigures(IfcRepresentation r, Matrix mm, VectorDraw.Professional.vdCollections.vdEntities blockEntities, vdIFCDocument doc, IfcProduct product, vdFigure tmpStyled)
    {
      if (r.Items == null) return;
      vdLayer newlay = getlayer(r, doc);
      foreach (IfcRepresentationItem item in r.Items)
      {
        createfiguresItem(item, mm, blockEntities, doc, product, tmpStyled, newlay);
      }
      
    }

    /// <summary>
    /// Fills a missing layer with the document's active layer and a missing line type with
    /// by-block. A figure without a document is left untouched.
    /// </summary>
    public static void  EnsureFigureDocumentDefaults(vdFigure fig)
    {
      if (fig.Document == null)
        return;
      
      if (fig.Layer == null)
        fig.Layer = fig.Document.ActiveLayer;
      if (fig.LineType == null)
        fig.LineType = fig.Document.LineTypes.ByBlock;
    }
  }
}
