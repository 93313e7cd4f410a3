// Stand-in of the CAD host: vdDocument (tables, model, settings, error event, saving and reopening as plain XML) and vdLayout. Not the host itself; see README.
using System;
using System.IO;
using System.IO.Compression;
using System.Xml.Linq;
using VectorDraw.Geometry;
using VectorDraw.Professional.UndoRedo;
using VectorDraw.Professional.Utilities;
using VectorDraw.Professional.vdCollections;
using VectorDraw.Professional.vdPrimaries;
using VectorDraw.Render;
using VectorDraw.Serialize;

namespace VectorDraw.Professional.vdObjects
{
    /// <summary>A layout: a named space holding figures.</summary>
    public partial class vdLayout : vdPrimary
    {
        vdEntities mEntities;

        public vdLayout()
        {
            SetEntities(new vdEntities());
        }
        public string Name { get; set; } = "Model";
        public vdEntities Entities
        {
            get { return mEntities; }
        }
        void SetEntities(vdEntities ents)
        {
            mEntities = ents;
            mEntities.InternalSetOwner(this);
        }
        protected override void OnDocumentSelected(vdDocument document)
        {
            base.OnDocumentSelected(document);
            mEntities.SetUnRegisterDocument(document);
            if (IsDocumentRegister)
                mEntities.Register();
        }
        public override void Serialize(Serializer serializer)
        {
            base.Serialize(serializer);
            serializer.Serialize(Name, "Name");
            serializer.Serialize(mEntities, "Entities");
        }
        public override bool DeSerialize(DeSerializer deserializer, string fieldname, object value)
        {
            if (base.DeSerialize(deserializer, fieldname, value))
                return true;
            if (fieldname == "Name")
                Name = (string)value;
            else if (fieldname == "Entities")
                SetEntities((vdEntities)value);
            else
                return false;
            return true;
        }
    }

    public delegate void GenericErrorEventHandler(object sender, string membername, string errormessage);

    /// <summary>
    /// A drawing: its tables (layers, line types, text styles, dimension styles, hatch patterns,
    /// images, blocks), the Model layout, settings and the Activator that creates saved objects
    /// by type name. SaveAs, Open and ToStream use the plain XML form of the serializer.
    /// </summary>
    public partial class vdDocument : vdObject
    {
        ulong mLastHandle;

        public vdDocument()
        {
            Init();
        }
        void Init()
        {
            Layers = Own(new vdLayers());
            LineTypes = Own(new vdLineTypes());
            TextStyles = Own(new vdTextstyles());
            DimStyles = Own(new vdDimstyles());
            HatchPatterns = Own(new vdHatchPatterns());
            Images = Own(new vdImages());
            Blocks = Own(new vdBlocks());
            Model = Own(new vdLayout());
            FileProperties = new vdFileProperties();
            Register();
        }
        T Own<T>(T part) where T : vdBaseObject
        {
            part.InternalSetOwner(this);
            return part;
        }

        public override vdDocument Document
        {
            get { return this; }
        }
        public VectorDraw.Serialize.Activator Activator { get; } = new VectorDraw.Serialize.Activator();
        public vdProxyClasses ProxyClasses { get; } = new vdProxyClasses();
        public vdLayers Layers { get; private set; }
        public vdLineTypes LineTypes { get; private set; }
        public vdTextstyles TextStyles { get; private set; }
        public vdDimstyles DimStyles { get; private set; }
        public vdHatchPatterns HatchPatterns { get; private set; }
        public vdImages Images { get; private set; }
        public vdBlocks Blocks { get; private set; }
        public vdLayout Model { get; private set; }
        public vdFileProperties FileProperties { get; private set; }
        public ProgressMeter MeterProgress { get; } = new ProgressMeter();
        public vdUndoHistory UndoHistory { get; } = new vdUndoHistory();
        public vdLinearUnits lunits { get; } = new vdLinearUnits();
        /// <summary>
        /// ActiveLayer is fixed to the Standard layer and has no setter in this stub, unlike
        /// VectorDraw, where the active layer can be set.
        /// </summary>
        public vdLayer ActiveLayer
        {
            get { return Layers.Standard; }
        }
        public vdColor ActivePenColor { get; set; } = new vdColor(vdColor.ColorType.VdByLayer);
        /// <summary>The render of the document's view (it draws no pixels).</summary>
        public vdRender ActiveRender { get; } = new vdRender();
        public vdRender ActiveActionRender
        {
            get { return ActiveRender; }
        }
        /// <summary>Marks an area for redraw (no view here).</summary>
        public void Invalidate(Box box, double pixelSize)
        {
        }

        internal ulong NextHandle()
        {
            return ++mLastHandle;
        }

        /// <summary>Raised by RaiseGenericError.</summary>
        public event GenericErrorEventHandler GenericError;
        /// <summary>Reports an error that does not stop the operation, to the GenericError subscribers.</summary>
        public void RaiseGenericError(string membername, string errormessage)
        {
            GenericErrorEventHandler h = GenericError;
            if (h != null)
                h(this, membername, errormessage);
        }

        protected override void OnDocumentSelected(vdDocument document)
        {
            base.OnDocumentSelected(document);
            foreach (vdObject part in new vdObject[] { Layers, LineTypes, TextStyles, DimStyles, HatchPatterns, Images, Blocks, Model })
            {
                part.SetUnRegisterDocument(this);
                if (IsDocumentRegister)
                    part.Register();
            }
        }
        public override void Serialize(Serializer serializer)
        {
            base.Serialize(serializer);
            serializer.Serialize(FileProperties, "FileProperties");
            serializer.Serialize(Layers, "Layers");
            serializer.Serialize(LineTypes, "LineTypes");
            serializer.Serialize(TextStyles, "TextStyles");
            serializer.Serialize(DimStyles, "DimStyles");
            serializer.Serialize(HatchPatterns, "HatchPatterns");
            serializer.Serialize(Images, "Images");
            serializer.Serialize(Blocks, "Blocks");
            serializer.Serialize(Model, "Model");
        }
        public override bool DeSerialize(DeSerializer deserializer, string fieldname, object value)
        {
            if (base.DeSerialize(deserializer, fieldname, value))
                return true;
            switch (fieldname)
            {
                case "FileProperties": FileProperties = (vdFileProperties)value; break;
                case "Layers": Layers = Own((vdLayers)value); break;
                case "LineTypes": LineTypes = Own((vdLineTypes)value); break;
                case "TextStyles": TextStyles = Own((vdTextstyles)value); break;
                case "DimStyles": DimStyles = Own((vdDimstyles)value); break;
                case "HatchPatterns": HatchPatterns = Own((vdHatchPatterns)value); break;
                case "Images": Images = Own((vdImages)value); break;
                case "Blocks": Blocks = Own((vdBlocks)value); break;
                case "Model": Model = Own((vdLayout)value); break;
                default: return false;
            }
            return true;
        }

        XDocument ToXml()
        {
            XElement root = new XElement("vdxml", new XAttribute("version", 1));
            Serialize(new Serializer(root));
            return new XDocument(root);
        }
        /// <summary>Writes the drawing (compressed with gzip when compress) to a new stream at position 0; null on failure.</summary>
        public MemoryStream ToStream(bool compress)
        {
            try
            {
                MemoryStream ms = new MemoryStream();
                if (compress)
                {
                    using (GZipStream gz = new GZipStream(ms, CompressionMode.Compress, true))
                        ToXml().Save(gz);
                }
                else
                    ToXml().Save(ms);
                ms.Position = 0;
                return ms;
            }
            catch (Exception)
            {
                return null;
            }
        }
        /// <summary>Saves the drawing to filename as XML; false on failure.</summary>
        public bool SaveAs(string filename)
        {
            try
            {
                // The XML form is written whatever the extension of filename; VectorDraw chooses
                // the format to save from the extension.
                ToXml().Save(filename);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
        /// <summary>Replaces the drawing by the one saved in filename (plain or gzip XML); false on failure.</summary>
        public bool Open(string filename)
        {
            try
            {
                // Only the XML form (plain or gzip) is read here, whatever the extension;
                // VectorDraw chooses the reader from the file's extension.
                using (FileStream fs = File.OpenRead(filename))
                    LoadFromStream(fs);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
        /// <summary>Replaces the drawing by the one in stream (as ToStream writes it).</summary>
        public void LoadFromStream(Stream stream)
        {
            MemoryStream ms = new MemoryStream();
            stream.CopyTo(ms);
            ms.Position = 0;
            Stream src = ms;
            if (ms.Length > 2 && ms.GetBuffer()[0] == 0x1f && ms.GetBuffer()[1] == 0x8b)
                src = new GZipStream(ms, CompressionMode.Decompress);
            XDocument xml = XDocument.Load(src);
            Init();
            DeSerializer d = new DeSerializer(this);
            d.ReadFields(this, xml.Root);
            d.RunFixups();
            SetUnRegisterDocument(this);
        }
    }
}
