// Stand-in of the CAD host: the render pipeline vdRender (matrix, pen-style and figure-list stacks, virtual primitives that draw no pixels), BoundingBoxRender and RenderSelect. Not the host itself; see README.
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using VectorDraw.Geometry;
using VectorDraw.Professional.Utilities;
using VectorDraw.Professional.vdObjects;
using VectorDraw.Professional.vdPrimaries;

namespace VectorDraw.Render
{
    public enum Draw3DFlagEnum
    {
        DrawBase = 0,
        DrawPerEntity = 1,
    }
    public enum PolyFaceSelectingMode
    {
        PolyFaceBasicInformation = 0,
        LineAsBox = 1,
        PickOutline = 2,
        GroupPolyfaceSelection = 3,
    }
    public enum PolylineFlag
    {
        NONE = 0,
    }
    public enum PolygonType
    {
        CONVEX = 0,
        STRIP = 1,
    }

    /// <summary>A layer as the render sees it.</summary>
    public interface IgrLayer
    {
        string Name { get; }
    }
    /// <summary>A drawn object that has a layer.</summary>
    public interface ISupport_grLayer
    {
        IgrLayer Layer { get; }
    }
    public interface IPolyface
    {
        VectorDraw.Geometry.DoubleArray TexCoords { get; }
    }
    public interface IRenderingLight
    {
    }
    public interface IvdOpenGLRender
    {
        void Flush(int timeout);
    }
    public interface IvdRenderViewProperties
    {
    }
    public partial class grTextStyle
    {
    }
    public partial class grTextStyleExtra
    {
    }

    /// <summary>An image as a render material (the image of a vdImageDef: its bytes or its file).</summary>
    public partial class ImageBind
    {
        readonly vdImageDef mImage;

        internal ImageBind(vdImageDef image)
        {
            mImage = image;
        }
        public string ImageFileName
        {
            get { return mImage.FileName ?? ""; }
        }
        public bool IsValid()
        {
            return mImage.Bytes != null || (ImageFileName != "" && File.Exists(ImageFileName));
        }
        Bitmap Load()
        {
            return mImage.Bytes != null ? new Bitmap(new MemoryStream(mImage.Bytes)) : new Bitmap(ImageFileName);
        }
        public int Width
        {
            get { using (Bitmap b = Load()) return b.Width; }
        }
        public int Height
        {
            get { using (Bitmap b = Load()) return b.Height; }
        }
        public void Export(Stream stream, ImageFormat format, PixelFormat pixelFormat)
        {
            using (Bitmap b = Load())
            using (Bitmap c = b.Clone(new Rectangle(0, 0, b.Width, b.Height), pixelFormat))
                c.Save(stream, format);
        }
        public void Export(string fileName, ImageFormat format, PixelFormat pixelFormat)
        {
            using (FileStream fs = File.Create(fileName))
                Export(fs, format, pixelFormat);
        }
    }

    /// <summary>A pen: color, alpha and an optional material. Equal values give equal pens.</summary>
    public partial class vdGdiPenStyle
    {
        public vdGdiPenStyle()
        {
            color = Color.White;
            AlphaBlending = 255;
        }
        public vdGdiPenStyle(Color color, byte alpha)
        {
            this.color = color;
            AlphaBlending = alpha;
        }
        public Color color { get; set; }
        public byte AlphaBlending { get; set; }
        public ImageBind MaterialBind { get; set; }
        public Matrix MaterialMatrix { get; set; }
        /// <summary>A locked pen is also the pen of the figures drawn while it is current.</summary>
        internal bool Locked { get; set; }

        public void CopyFrom(vdGdiPenStyle other)
        {
            color = other.color;
            AlphaBlending = other.AlphaBlending;
            MaterialBind = other.MaterialBind;
            MaterialMatrix = other.MaterialMatrix == null ? null : new Matrix(other.MaterialMatrix);
        }
        public override bool Equals(object obj)
        {
            vdGdiPenStyle p = obj as vdGdiPenStyle;
            return p != null && p.color.ToArgb() == color.ToArgb() && p.AlphaBlending == AlphaBlending && p.MaterialBind == MaterialBind;
        }
        public override int GetHashCode()
        {
            return color.ToArgb() ^ (AlphaBlending << 24) ^ (MaterialBind == null ? 0 : MaterialBind.GetHashCode());
        }
    }

    public partial class vdRenderGlobalProperties
    {
        public enum EdgeEffectFlag
        {
            /// <summary>The render's own setting.</summary>
            Default = 0,
            SurfaceOutline = 1,
        }

        string mEvTxt;

        public EdgeEffectFlag EdgeEffect { get; set; }
        /// <summary>Segments of a full circle when curves are drawn.</summary>
        public int CurveResolution { get; set; } = 32;
        public ProgressMeter MeterProgress { get; set; } = new ProgressMeter();
        /// <summary>The evaluation text drawn so far, or null.</summary>
        public string GetEvTxt()
        {
            return mEvTxt;
        }
        internal void SetEvTxt(string text)
        {
            mEvTxt = text;
        }
    }

    public partial class vdRenderPalette
    {
        public Color Forground { get; set; } = Color.White;
        public Color Background { get; set; } = Color.Black;
    }

    /// <summary>
    /// A render: figures call its primitives between StartDraw and EndDraw. It keeps a matrix
    /// stack (CurrentMatrix maps what is drawn to the render's space; PushMatrix(m) applies m
    /// first), a pen stack (PenStyle; a figure's pen is pushed with the figure) and the list of
    /// figures being drawn. The primitives draw nothing here; derived renders collect them.
    /// </summary>
    public partial class vdRender
    {
        public enum DrawStatus
        {
            Successed = 0,
            None = 0,
            Drawn = 0,
            abort = 1,
        }
        public enum DisplayMode
        {
            Wire2d = 0,
            OutLine = 1,
            FlatFrame = 2,
            DisplayRealistic = 3,
        }

        readonly List<Matrix> mMatrices = new List<Matrix>() { new Matrix() };
        readonly Stack<vdGdiPenStyle> mPens = new Stack<vdGdiPenStyle>();

        public vdRender()
        {
            StatusDraw = DrawStatus.Successed;
        }
        public vdRenderGlobalProperties GlobalProperties { get; private set; } = new vdRenderGlobalProperties();
        public vdRenderPalette Palette { get; private set; } = new vdRenderPalette();
        public DrawStatus StatusDraw { get; protected set; }
        public bool Started { get; private set; }
        public virtual DisplayMode Display
        {
            get { return DisplayMode.Wire2d; }
        }
        /// <summary>Size of one pixel in drawing units.</summary>
        public double PixelSize { get; set; } = 1.0;
        /// <summary>The figures being drawn, innermost on top.</summary>
        public Stack<object> DrawFigureList { get; } = new Stack<object>();

        public static bool IsColorEmpty(Color color)
        {
            return color.IsEmpty;
        }
        /// <summary>Takes the settings (curve resolution, edge effect, palette) of another render.</summary>
        public void MatchProperties(vdRender other)
        {
            if (other == null)
                return;
            GlobalProperties.CurveResolution = other.GlobalProperties.CurveResolution;
            GlobalProperties.EdgeEffect = other.GlobalProperties.EdgeEffect;
            GlobalProperties.MeterProgress = other.GlobalProperties.MeterProgress;
            Palette.Forground = other.Palette.Forground;
            Palette.Background = other.Palette.Background;
            PixelSize = other.PixelSize;
        }

        public virtual void StartDraw(bool updateproperties)
        {
            Started = true;
            StatusDraw = DrawStatus.Successed;
        }
        public virtual void EndDraw()
        {
            Started = false;
        }
        public virtual void Dispose()
        {
            mPens.Clear();
            DrawFigureList.Clear();
        }
        public virtual void Destroy(bool bFinalized)
        {
        }

        public Matrix CurrentMatrix
        {
            get { return mMatrices[mMatrices.Count - 1]; }
        }
        /// <summary>Starts the matrix stack anew with mat as the view matrix.</summary>
        public void SetCurrentMatrix(Matrix mat)
        {
            mMatrices.Clear();
            mMatrices.Add(new Matrix(mat));
        }
        /// <summary>What is drawn next goes through mat, then through the current matrix.</summary>
        public void PushMatrix(Matrix mat)
        {
            mMatrices.Add(mat * CurrentMatrix);
        }
        /// <summary>What is drawn next goes through the view matrix only.</summary>
        public void PushToViewMatrix()
        {
            mMatrices.Add(new Matrix(mMatrices[0]));
        }
        public void PopMatrix()
        {
            if (mMatrices.Count > 1)
                mMatrices.RemoveAt(mMatrices.Count - 1);
        }

        /// <summary>When set, the pen of everything drawn.</summary>
        public vdGdiPenStyle LockPenStyle { get; set; }
        public vdGdiPenStyle PenStyle
        {
            get { return LockPenStyle ?? (mPens.Count > 0 ? mPens.Peek() : new vdGdiPenStyle(Palette.Forground, 255)); }
        }
        public void PushPenstyle(vdGdiPenStyle pen)
        {
            mPens.Push(pen);
        }
        /// <summary>Pushes a pen of color and alpha; with lockColor the figures drawn under it take it too.</summary>
        public void PushPenstyle(Color color, bool lockColor, int alpha)
        {
            mPens.Push(new vdGdiPenStyle(color, (byte)alpha) { Locked = lockColor });
        }
        public void PopPenstyle()
        {
            if (mPens.Count > 0)
                mPens.Pop();
        }
        /// <summary>The pen of a figure: its own color, its layer's for ByLayer, the current pen for ByBlock or when that is locked.</summary>
        vdGdiPenStyle PenOf(vdFigure figure)
        {
            if (PenStyle.Locked)
                return PenStyle;
            vdColor c = figure.PenColor;
            vdColor source = c;
            if (c.ByLayer && figure.Layer != null)
                source = figure.Layer.PenColor;
            if (source.ByBlock || source.ByLayer)
                return PenStyle;
            vdGdiPenStyle pen = new vdGdiPenStyle(source.SystemColor, source.AlphaBlending);
            vdColor mat = c.MaterialImage != null ? c : source;
            if (mat.MaterialImage != null)
            {
                pen.MaterialBind = mat.MaterialImage.ImageBind;
                pen.MaterialMatrix = new Matrix(mat.MaterialMatrix);
            }
            return pen;
        }
        /// <summary>Puts obj on the figure list (with its pen when it is a figure).</summary>
        public virtual DrawStatus PushDrawFigureList(object obj)
        {
            vdFigure f = obj as vdFigure;
            mPens.Push(f != null ? PenOf(f) : PenStyle);
            DrawFigureList.Push(obj);
            return StatusDraw;
        }
        public virtual DrawStatus PopDrawFigureList()
        {
            if (DrawFigureList.Count > 0)
            {
                DrawFigureList.Pop();
                PopPenstyle();
            }
            return StatusDraw;
        }

        public bool CanUseProgressMeter
        {
            get { return false; }
        }
        public bool IsBlendingOn
        {
            get { return false; }
        }
        public bool IsCreatingList
        {
            get { return false; }
        }
        public bool IsDrawEdgeOn
        {
            get { return false; }
        }
        /// <summary>No input messages interrupt drawing here.</summary>
        public bool IsMessageQueEmpty()
        {
            return true;
        }
        public void SetBlendDrawMode(bool on)
        {
        }
        /// <summary>No OpenGL here.</summary>
        public IvdOpenGLRender OpenGLRender
        {
            get { return null; }
        }
        /// <summary>Shows the evaluation text (kept in GlobalProperties; no pixels).</summary>
        public void DrawEvTxt(string text)
        {
            GlobalProperties.SetEvTxt(text);
        }

        public virtual bool SupportLights
        {
            get { return false; }
        }
        public virtual bool IsWire2d
        {
            get { return Display == DisplayMode.Wire2d; }
        }
        /// <summary>False when what lies in bound cannot show (never here).</summary>
        public virtual bool IsBoundaryClip(Box bound)
        {
            return true;
        }
        public virtual void ApplySectionClips(ISectionClips sections)
        {
        }
        public virtual void DrawLight(object sender, IRenderingLight light)
        {
        }
        public virtual DrawStatus DrawPolyface(object sender, Int32Array FaceList, gPoints VertexList)
        {
            return StatusDraw;
        }
        public virtual void DrawFace4(object sender, gPoint p1, gPoint p2, gPoint p3, gPoint p4, bool visible1, bool visible2, bool visible3, bool visible4)
        {
        }
        public virtual void DrawSolidPolygon(object sender, gPoints inpoints, PolygonType ptype)
        {
        }
        public virtual void DrawPLine(object sender, gPoints points)
        {
        }
        /// <summary>A polyline raised by thickness along Z is drawn as one side face per segment.</summary>
        public virtual void DrawPLine(object sender, gPoints points, double thickness, PolylineFlag plineFlag)
        {
            if (thickness == 0.0)
            {
                DrawPLine(sender, points);
                return;
            }
            for (int i = 1; i < points.Count; i++)
            {
                gPoint a = points[i - 1], b = points[i];
                DrawFace4(sender, a, b, new gPoint(b.x, b.y, b.z + thickness), new gPoint(a.x, a.y, a.z + thickness), true, true, true, true);
            }
        }
        public void DrawPLine(object sender, gPoints points, double thickness)
        {
            DrawPLine(sender, points, thickness, PolylineFlag.NONE);
        }
        public virtual void DrawLine(object sender, gPoint sp, gPoint ep)
        {
            DrawPLine(sender, new gPoints(new gPoint[] { sp, ep }));
        }
        public virtual void DrawImage(object sender, ImageBind cImage, double cWidth, double cHeight)
        {
        }
        public virtual void DrawImagePolygon(object sender, ImageBind cImage, double angle, Vector scale, gPoints inpoints)
        {
        }
        public virtual void DrawString(object sender, grTextStyle style, grTextStyleExtra extra, string str, Box textBox)
        {
        }
    }

    /// <summary>Collects the box (in its view space) around everything drawn into it.</summary>
    public partial class BoundingBoxRender : vdRender
    {
        readonly Box mBox = new Box();

        public BoundingBoxRender(double pixelSize)
        {
            PixelSize = pixelSize;
        }
        public Box BoundigBox
        {
            get { return mBox; }
        }
        public override void StartDraw(bool updateproperties)
        {
            mBox.Empty();
            base.StartDraw(updateproperties);
        }
        void Add(IEnumerable<gPoint> points)
        {
            foreach (gPoint p in points)
                mBox.AddPoint(CurrentMatrix.Transform(p));
        }
        public override DrawStatus DrawPolyface(object sender, Int32Array FaceList, gPoints VertexList)
        {
            Add(VertexList);
            return StatusDraw;
        }
        public override void DrawFace4(object sender, gPoint p1, gPoint p2, gPoint p3, gPoint p4, bool visible1, bool visible2, bool visible3, bool visible4)
        {
            Add(new gPoint[] { p1, p2, p3, p4 });
        }
        public override void DrawSolidPolygon(object sender, gPoints inpoints, PolygonType ptype)
        {
            Add(inpoints);
        }
        public override void DrawPLine(object sender, gPoints points)
        {
            Add(points);
        }
        public override void DrawString(object sender, grTextStyle style, grTextStyleExtra extra, string str, Box textBox)
        {
            if (textBox != null && !textBox.IsEmpty)
                Add(new gPoint[] { textBox.Min, textBox.Max });
        }
    }

    /// <summary>The render of picking: figures tag what they draw with ElementUserId.</summary>
    public partial class RenderSelect : vdRender
    {
        public int ElementUserId { get; set; } = -1;
    }
}
