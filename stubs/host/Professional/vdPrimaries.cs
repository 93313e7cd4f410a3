// Stand-in of the CAD host: vdFigure (base of drawable objects) and the table entries (layer, block, text style, ...). Not the host itself; see README.
using System;
using VectorDraw.Geometry;
using VectorDraw.Professional.ComponentModel;
using VectorDraw.Professional.vdCollections;
using VectorDraw.Professional.vdObjects;
using VectorDraw.Render;
using VectorDraw.Serialize;

namespace VectorDraw.Professional.vdPrimaries
{
    /// <summary>
    /// Drawable figures and named table entries. Each class copies its own fields in
    /// MatchProperties after its base has copied, writes them in Serialize and reads them in
    /// DeSerialize, returning false for any field name that neither it nor its base takes. Layer
    /// and line type are written by name and, on reading, restored through deserializer fixups that
    /// add the named entry to the document. A block passes its document and registration on to its
    /// entity list.
    /// </summary>
    public interface IvdFigure
    {
    }

    /// <summary>
    /// A drawable object with pen color, layer, line type and visibility. Draw pushes the figure
    /// (and its pen) on the render's figure list and AfterDraw pops it; derived figures draw their
    /// primitives in between. The bounding box is cached in mBoundBox until Update.
    /// </summary>
    public abstract partial class vdFigure : vdPrimary, ISupport_grLayer
    {
        public enum VisibilityEnum
        {
            Visible = 0,
            Invisible = 1,
        }

        vdColor mPenColor = new vdColor();
        vdLayer mLayer;
        vdLineType mLineType;
        protected VisibilityEnum visibility = VisibilityEnum.Visible;
        protected Box mBoundBox = new Box();

        public vdColor PenColor
        {
            get { return mPenColor; }
            set
            {
                AddHistory("PenColor", value);
                mPenColor = value ?? new vdColor();
            }
        }
        public vdLayer Layer
        {
            get { return mLayer; }
            set
            {
                AddHistory("Layer", value);
                mLayer = value;
            }
        }
        IgrLayer ISupport_grLayer.Layer
        {
            get { return mLayer; }
        }
        public vdLineType LineType
        {
            get { return mLineType; }
            set
            {
                AddHistory("LineType", value);
                mLineType = value;
            }
        }
        public bool IsVisible()
        {
            return !Deleted && visibility == VisibilityEnum.Visible;
        }
        /// <summary>Takes pen color, layer and line type from the document's active settings.</summary>
        public void setDocumentDefaults()
        {
            vdDocument doc = Document;
            if (doc == null)
                return;
            mPenColor = (vdColor)doc.ActivePenColor.Clone();
            mLayer = doc.ActiveLayer;
            mLineType = doc.LineTypes.ByBlock;
        }

        public virtual Draw3DFlagEnum Draw3DFlag
        {
            get { return Draw3DFlagEnum.DrawBase; }
        }
        /// <summary>The coordinate system of the figure's own data.</summary>
        public virtual Matrix ECSMatrix
        {
            get { return new Matrix(); }
        }
        /// <summary>The box of what Draw gives, found with a BoundingBoxRender and kept until Update.</summary>
        public virtual Box BoundingBox
        {
            get
            {
                if (mBoundBox.IsEmpty && !mBoundBox.IsCalculated)
                {
                    BoundingBoxRender r = new BoundingBoxRender(1.0);
                    r.StartDraw(true);
                    Draw(r);
                    r.EndDraw();
                    mBoundBox.CopyFrom(r.BoundigBox);
                }
                return mBoundBox;
            }
        }
        /// <summary>Drops cached values (the bounding box).</summary>
        public virtual void Update()
        {
            mBoundBox.Empty();
        }
        public virtual void Transformby(Matrix mat)
        {
            Update();
        }
        /// <summary>The parts of the figure as new figures (by default one copy).</summary>
        public virtual vdEntities Explode()
        {
            vdEntities ret = new vdEntities();
            ret.AddItem(Clone(null));
            return ret;
        }
        /// <summary>Asks for a redraw of the figure's area (no view here: nothing happens).</summary>
        public virtual void Invalidate()
        {
        }
        public virtual vdRender.DrawStatus Draw(vdRender render)
        {
            return render.PushDrawFigureList(this);
        }
        protected void AfterDraw(vdRender render)
        {
            render.PopDrawFigureList();
        }
        /// <summary>True when the figure was drawn from a cached display list (never here).</summary>
        protected bool ListStart(vdRender render)
        {
            return false;
        }
        protected bool ListEnd(vdRender render)
        {
            return false;
        }
        /// <summary>Adds the table entries the figure uses.</summary>
        public virtual void GetTableDependecies(vdTableDependeciesArgs args)
        {
            args.Add(mLayer);
            args.Add(mLineType);
            if (mPenColor.MaterialImage != null)
                args.Add(mPenColor.MaterialImage);
        }
        /// <summary>True when the caller should add the figure itself to the selection.</summary>
        public virtual bool AddToSelection(vdSelection set, bool checkExisting, vdSelection.AddItemCheck checking)
        {
            return true;
        }
        public virtual bool getOsnapPoints(Matrix object2viewcs, OsnapMode mode, gPoint pickPoi, gPoint LastPoi, int SegCount, OsnapPoints osnaps)
        {
            return false;
        }

        public new vdFigure Clone(vdDocument document)
        {
            return (vdFigure)base.Clone(document);
        }
        public override void MatchProperties(vdPrimary _from, vdDocument thisdocument)
        {
            if (_from == this)
                return;
            base.MatchProperties(_from, thisdocument);
            vdFigure f = _from as vdFigure;
            if (f == null)
                return;
            mPenColor = (vdColor)f.mPenColor.Clone();
            mLayer = thisdocument != null && f.mLayer != null ? thisdocument.Layers.FindName(f.mLayer.Name) ?? f.mLayer : f.mLayer;
            mLineType = thisdocument != null && f.mLineType != null ? thisdocument.LineTypes.FindName(f.mLineType.Name) ?? f.mLineType : f.mLineType;
            visibility = f.visibility;
            mBoundBox.Empty();
        }
        public override void Serialize(Serializer serializer)
        {
            base.Serialize(serializer);
            serializer.Serialize(mPenColor, "PenColor");
            if (mLayer != null)
                serializer.Serialize(mLayer.Name, "Layer");
            if (mLineType != null)
                serializer.Serialize(mLineType.Name, "LineType");
            if (visibility != VisibilityEnum.Visible)
                serializer.Serialize(visibility, "visibility");
        }
        public override bool DeSerialize(DeSerializer deserializer, string fieldname, object value)
        {
            if (base.DeSerialize(deserializer, fieldname, value))
                return true;
            vdDocument doc = deserializer.Document;
            switch (fieldname)
            {
                case "PenColor":
                    mPenColor = (vdColor)value;
                    break;
                case "Layer":
                    if (doc != null)
                        deserializer.AddFixup(() => mLayer = doc.Layers.Add((string)value));
                    break;
                case "LineType":
                    if (doc != null)
                        deserializer.AddFixup(() => mLineType = doc.LineTypes.Add((string)value));
                    break;
                case "visibility":
                    visibility = (VisibilityEnum)value;
                    break;
                default:
                    return false;
            }
            return true;
        }
    }

    /// <summary>Base of the named entries of the document tables.</summary>
    public abstract partial class vdTableEntry : vdPrimary, INamedObject
    {
        public string Name { get; set; } = "";

        public override void MatchProperties(vdPrimary _from, vdDocument thisdocument)
        {
            base.MatchProperties(_from, thisdocument);
            vdTableEntry e = _from as vdTableEntry;
            if (e != null && e != this)
                Name = e.Name;
        }
        public override void Serialize(Serializer serializer)
        {
            base.Serialize(serializer);
            serializer.Serialize(Name, "Name");
        }
        public override bool DeSerialize(DeSerializer deserializer, string fieldname, object value)
        {
            if (base.DeSerialize(deserializer, fieldname, value))
                return true;
            if (fieldname != "Name")
                return false;
            Name = (string)value;
            return true;
        }
        public override string ToString()
        {
            return Name;
        }
    }

    public partial class vdLayer : vdTableEntry, IgrLayer
    {
        vdColor mPenColor = new vdColor(System.Drawing.Color.White);

        public vdColor PenColor
        {
            get { return mPenColor; }
            set { mPenColor = value ?? new vdColor(); }
        }
        public override void MatchProperties(vdPrimary _from, vdDocument thisdocument)
        {
            base.MatchProperties(_from, thisdocument);
            vdLayer l = _from as vdLayer;
            if (l != null && l != this)
                mPenColor = (vdColor)l.mPenColor.Clone();
        }
        public override void Serialize(Serializer serializer)
        {
            base.Serialize(serializer);
            serializer.Serialize(mPenColor, "PenColor");
        }
        public override bool DeSerialize(DeSerializer deserializer, string fieldname, object value)
        {
            if (base.DeSerialize(deserializer, fieldname, value))
                return true;
            if (fieldname != "PenColor")
                return false;
            mPenColor = (vdColor)value;
            return true;
        }
    }

    /// <summary>A named group of figures that inserts draw.</summary>
    public partial class vdBlock : vdTableEntry
    {
        vdEntities mEntities;

        public vdBlock()
        {
            SetEntities(new vdEntities());
        }
        public vdEntities Entities
        {
            get { return mEntities; }
        }
        void SetEntities(vdEntities ents)
        {
            mEntities = ents;
            mEntities.InternalSetOwner(this);
            if (Document != null)
                mEntities.SetUnRegisterDocument(Document);
        }
        protected override void OnDocumentSelected(vdDocument document)
        {
            base.OnDocumentSelected(document);
            mEntities.SetUnRegisterDocument(document);
            if (IsDocumentRegister)
                mEntities.Register();
        }
        public override void MatchProperties(vdPrimary _from, vdDocument thisdocument)
        {
            base.MatchProperties(_from, thisdocument);
            vdBlock b = _from as vdBlock;
            if (b == null || b == this)
                return;
            mEntities.RemoveAll();
            foreach (vdFigure f in b.mEntities)
                mEntities.AddItem(f.Clone(thisdocument));
        }
        public override void Serialize(Serializer serializer)
        {
            base.Serialize(serializer);
            serializer.Serialize(mEntities, "Entities");
        }
        public override bool DeSerialize(DeSerializer deserializer, string fieldname, object value)
        {
            if (base.DeSerialize(deserializer, fieldname, value))
                return true;
            if (fieldname != "Entities")
                return false;
            SetEntities((vdEntities)value);
            return true;
        }
    }

    public partial class vdTextstyle : vdTableEntry
    {
    }
    public partial class vdDimstyle : vdTableEntry
    {
    }
    public partial class vdLineType : vdTableEntry
    {
    }
    public partial class vdHatchPattern : vdTableEntry
    {
    }

    /// <summary>An image definition: a file name or the image bytes.</summary>
    public partial class vdImageDef : vdTableEntry
    {
        ImageBind mBind;

        public string FileName { get; set; } = "";
        public void InternalSetBytes(ByteArray bytes)
        {
            Bytes = bytes == null ? null : bytes.ToArray();
        }
        internal byte[] Bytes { get; private set; }
        /// <summary>The image as a render material.</summary>
        public ImageBind ImageBind
        {
            get { return mBind ?? (mBind = new ImageBind(this)); }
        }
        public override void MatchProperties(vdPrimary _from, vdDocument thisdocument)
        {
            base.MatchProperties(_from, thisdocument);
            vdImageDef d = _from as vdImageDef;
            if (d == null || d == this)
                return;
            FileName = d.FileName;
            Bytes = d.Bytes;
        }
        public override void Serialize(Serializer serializer)
        {
            base.Serialize(serializer);
            serializer.Serialize(FileName, "FileName");
            if (Bytes != null)
                serializer.Serialize(Convert.ToBase64String(Bytes), "Bytes");
        }
        public override bool DeSerialize(DeSerializer deserializer, string fieldname, object value)
        {
            if (base.DeSerialize(deserializer, fieldname, value))
                return true;
            if (fieldname == "FileName")
                FileName = (string)value;
            else if (fieldname == "Bytes")
                Bytes = Convert.FromBase64String((string)value);
            else
                return false;
            return true;
        }
    }
}
