// Replacement of the IFC toolkit: styled items, presentation and surface styles, textures, texture maps, colours. Own code written from the callers in vdIFC; see README.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace GeometryGym.Ifc
{
    /// <summary>Select of IfcPresentationStyle and IfcPresentationStyleAssignment (what a styled item holds).</summary>
    public interface IfcStyleAssignmentSelect { }
    /// <summary>Select of the elements of a surface style (shading or rendering, textures).</summary>
    public interface IfcSurfaceStyleElementSelect { }

    public partial class IfcStyledItem : IfcRepresentationItem
    {
        IfcRepresentationItem mItem;
        internal IfcStyledItem() { }
        /// <summary>In IFC2X3 a styled item holds presentation style assignments only.</summary>
        public IfcStyledItem(IfcStyleAssignmentSelect style) { Styles.Add(style); ((BaseClassIfc)style).Database.appendObject(this); }
        /// <summary>Setting it makes this the item's StyledByItem.</summary>
        public IfcRepresentationItem Item
        {
            get { return mItem; }
            set { mItem = value; if (value != null) value.StyledByItem = this; }
        }
        public List<IfcStyleAssignmentSelect> Styles { get; set; } = new List<IfcStyleAssignmentSelect>();
        /// <summary>
        /// The styled item's Name is always written empty in this stub, unlike GeometryGym, whose
        /// IfcStyledItem keeps a Name and writes it.
        /// </summary>
        protected internal override string[] StepAttributes(ReleaseVersion release) { return new[] { "mItem", "Styles", "" }; }
        protected internal override void Initialize() { Item = mItem; }
    }

    public partial class IfcPresentationStyleAssignment : BaseClassIfc, IfcStyleAssignmentSelect
    {
        internal IfcPresentationStyleAssignment() { }
        public IfcPresentationStyleAssignment(List<IfcPresentationStyle> styles) { Styles = styles; styles[0].Database.appendObject(this); }
        public List<IfcPresentationStyle> Styles { get; set; } = new List<IfcPresentationStyle>();
        protected internal override string[] StepAttributes(ReleaseVersion release) { return new[] { "Styles" }; }
    }

    public abstract partial class IfcPresentationStyle : BaseClassIfc, IfcStyleAssignmentSelect { }

    public partial class IfcSurfaceStyle : IfcPresentationStyle
    {
        internal IfcSurfaceStyle() { }
        /// <summary>A style for both sides with the one element.</summary>
        public IfcSurfaceStyle(IfcSurfaceStyleElementSelect style) { Styles.Add(style); ((BaseClassIfc)style).Database.appendObject(this); }
        public List<IfcSurfaceStyleElementSelect> Styles { get; set; } = new List<IfcSurfaceStyleElementSelect>();
        protected internal override string[] StepAttributes(ReleaseVersion release) { return new[] { "", ".BOTH.", "Styles" }; }
    }

    public partial class IfcColourRgb : BaseClassIfc
    {
        internal IfcColourRgb() { }
        public IfcColourRgb(DatabaseIfc db, Color colour) { Red = colour.R / 255.0; Green = colour.G / 255.0; Blue = colour.B / 255.0; db.appendObject(this); }
        /// <summary>0 to 1.</summary>
        public double Red { get; set; }
        public double Green { get; set; }
        public double Blue { get; set; }
        /// <summary>The opaque colour of the components.</summary>
        public Color Colour { get { return Color.FromArgb(Byte(Red), Byte(Green), Byte(Blue)); } }
        static int Byte(double v) { return double.IsNaN(v) ? 0 : (int)Math.Round(Math.Max(0, Math.Min(1, v)) * 255); }
        /// <summary>
        /// The colour's Name is always written empty in this stub, unlike GeometryGym, which keeps
        /// a Name on colour specifications and writes it.
        /// </summary>
        protected internal override string[] StepAttributes(ReleaseVersion release) { return new[] { "", "Red", "Green", "Blue" }; }
    }

    /// <summary>Transparency is NaN when not given.</summary>
    public partial class IfcSurfaceStyleShading : BaseClassIfc, IfcSurfaceStyleElementSelect
    {
        public IfcColourRgb SurfaceColour { get; set; }
        public double Transparency { get; set; } = double.NaN;
        protected internal override string[] StepAttributes(ReleaseVersion release) { return release == ReleaseVersion.IFC2x3 ? new[] { "SurfaceColour" } : new[] { "SurfaceColour", "Transparency" }; }
    }

    public partial class IfcSurfaceStyleRendering : IfcSurfaceStyleShading
    {
        internal IfcSurfaceStyleRendering() { }
        public IfcSurfaceStyleRendering(IfcColourRgb surfaceColour) { SurfaceColour = surfaceColour; surfaceColour.Database.appendObject(this); }
        /// <summary>The reflectance method is written NOTDEFINED.</summary>
        protected internal override string[] StepAttributes(ReleaseVersion release) { return new[] { "SurfaceColour", "Transparency", "", "", "", "", "", "", ".NOTDEFINED." }; }
    }

    public partial class IfcSurfaceStyleWithTextures : BaseClassIfc, IfcSurfaceStyleElementSelect
    {
        internal IfcSurfaceStyleWithTextures() { }
        public IfcSurfaceStyleWithTextures(IfcSurfaceTexture texture) { Textures.Add(texture); texture.Database.appendObject(this); }
        public List<IfcSurfaceTexture> Textures { get; set; } = new List<IfcSurfaceTexture>();
        /// <summary>The indices of the textures in the database.</summary>
        public List<int> mTextures { get { return Textures.Select(t => t.Index).ToList(); } }
        protected internal override string[] StepAttributes(ReleaseVersion release) { return new[] { "Textures" }; }
    }

    public abstract partial class IfcSurfaceTexture : BaseClassIfc
    {
        public bool RepeatS { get; set; } = true;
        public bool RepeatT { get; set; } = true;
        public IfcCartesianTransformationOperator2D TextureTransform { get; set; }
        /// <summary>The attributes of IfcSurfaceTexture for the release, which every subtype extends; the IFC2X3 texture type is written TEXTURE.</summary>
        protected static string[] Inherited(ReleaseVersion release)
        {
            // For IFC4, Mode and the texture parameters are always written empty in this stub,
            // unlike GeometryGym, whose IfcSurfaceTexture keeps both and writes them.
            return release == ReleaseVersion.IFC2x3 ? new[] { "RepeatS", "RepeatT", ".TEXTURE.", "TextureTransform" } : new[] { "RepeatS", "RepeatT", "", "TextureTransform", "" };
        }
        /// <summary>A STEP binary ("0" and hex digits, the first digit telling the unused leading bits) as bytes.</summary>
        internal static byte[] FromBinary(string s)
        {
            string hex = string.IsNullOrEmpty(s) ? "" : s.Substring(1);
            if (hex.Length % 2 == 1)
                hex = "0" + hex;
            return Enumerable.Range(0, hex.Length / 2).Select(i => System.Convert.ToByte(hex.Substring(i * 2, 2), 16)).ToArray();
        }
        internal static string ToBinary(byte[] b) { return b == null ? null : "0" + BitConverter.ToString(b).Replace("-", ""); }
    }

    public partial class IfcImageTexture : IfcSurfaceTexture
    {
        public string UrlReference { get; set; }
        protected internal override string[] StepAttributes(ReleaseVersion release) { return Extend(Inherited(release), "UrlReference"); }
    }

    public partial class IfcBlobTexture : IfcSurfaceTexture
    {
        public string mRasterFormat;
        public byte[] mRasterCode;
        /// <summary>IFC2X3 declares the raster code as a BOOLEAN, so only its presence is written there.</summary>
        bool RasterCodeFlag { get { return mRasterCode != null && mRasterCode.Length > 0; } set { } }
        protected internal override string[] StepAttributes(ReleaseVersion release) { return Extend(Inherited(release), "mRasterFormat", release == ReleaseVersion.IFC2x3 ? "RasterCodeFlag" : "mRasterCode"); }
    }

    public partial class IfcPixelTexture : IfcSurfaceTexture
    {
        public int Width { get; set; }
        public int Height { get; set; }
        public int ColourComponents { get; set; }
        /// <summary>The pixels one after the other, ColourComponents bytes each.</summary>
        public byte[] mPixel = new byte[0];
        List<byte[]> PixelStep
        {
            set { mPixel = value.SelectMany(b => b).ToArray(); }
            get { int n = Math.Max(1, ColourComponents); return Enumerable.Range(0, mPixel.Length / n).Select(i => mPixel.Skip(i * n).Take(n).ToArray()).ToList(); }
        }
        protected internal override string[] StepAttributes(ReleaseVersion release) { return Extend(Inherited(release), "Width", "Height", "ColourComponents", "PixelStep"); }
    }

    /// <summary>IFC4 only. Indices are 1-based into the texture vertex list, one triple per triangle.</summary>
    public partial class IfcIndexedTriangleTextureMap : BaseClassIfc
    {
        public IfcTessellatedFaceSet MappedTo { get; set; }
        public IfcTextureVertexList TexCoords { get; set; }
        public Tuple<int, int, int>[] mTexCoordList = new Tuple<int, int, int>[0];
        List<List<int>> TexCoordIndexStep { set { mTexCoordList = value.Select(t => Tuple.Create(t[0], t[1], t[2])).ToArray(); } get { return mTexCoordList.Select(t => new List<int> { t.Item1, t.Item2, t.Item3 }).ToList(); } }
        /// <summary>Maps: the textures of the face set's style (not kept on reading).</summary>
        List<IfcSurfaceTexture> MapsStep
        {
            get
            {
                if (MappedTo == null || MappedTo.StyledByItem == null)
                    return null;
                return MappedTo.StyledByItem.Styles.SelectMany(s => s is IfcPresentationStyleAssignment ? ((IfcPresentationStyleAssignment)s).Styles : new List<IfcPresentationStyle> { (IfcPresentationStyle)s })
                    .OfType<IfcSurfaceStyle>().SelectMany(s => s.Styles).OfType<IfcSurfaceStyleWithTextures>().SelectMany(s => s.Textures).ToList();
            }
        }
        protected internal override string[] StepAttributes(ReleaseVersion release) { return new[] { "MapsStep", "MappedTo", "TexCoords", "TexCoordIndexStep" }; }
        protected internal override void Initialize() { MappedTo?.mHasTextures.Add(this); }
    }

    /// <summary>IFC4 only.</summary>
    public partial class IfcTextureVertexList : BaseClassIfc
    {
        internal IfcTextureVertexList() { }
        public IfcTextureVertexList(DatabaseIfc db, IEnumerable<Tuple<double, double>> texCoords) { mTexCoordsList = texCoords.ToArray(); db.appendObject(this); }
        public Tuple<double, double>[] mTexCoordsList = new Tuple<double, double>[0];
        List<List<double>> TexCoordsStep { set { mTexCoordsList = value.Select(t => Tuple.Create(t[0], t[1])).ToArray(); } get { return mTexCoordsList.Select(t => new List<double> { t.Item1, t.Item2 }).ToList(); } }
        protected internal override string[] StepAttributes(ReleaseVersion release) { return new[] { "TexCoordsStep" }; }
    }
}
