// Stand-in of the CAD host: collections (vdEntities, vdXProperties, StringArray, selection, table dependencies) and their interfaces. Not the host itself; see README.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing.Design;
using VectorDraw.Generics;
using VectorDraw.Geometry;
using VectorDraw.Professional.vdObjects;
using VectorDraw.Professional.vdPrimaries;
using VectorDraw.Render;
using VectorDraw.Serialize;

namespace VectorDraw.Professional.vdCollections
{
    public interface IvdObjectCollection
    {
        bool RemoveItem(object item);
        bool FindItem(object item);
        object Item(int Index);
        int GetObjectRealPosition(object item);
        void InsertAt(int Index, object item);
        void RemoveAt(int Index);
        void MakeIndexDictionary();
        void ClearIndexDictionary();
    }
    public interface IvdObjectCollectionAddItem
    {
        void AddItem(object value);
    }
    public interface IvdClearEraseItems
    {
        /// <summary>Drops the items flagged Deleted.</summary>
        void ClearEraseItems();
    }
    /// <summary>An object whose exploded parts go into another collection than its owner.</summary>
    public interface IExplodedCollection
    {
        IvdObjectCollection ExplodedCollection { get; }
    }
    /// <summary>A figure that keeps links to other figures and re-points them at their copies.</summary>
    public interface ISupportResolveReferenceObjects
    {
        void ResolveReferences(vdFigure sourcefigure, ResolveReferenceObjects referenceObjects);
        void OnAddToSameSelection(vdSelection selset);
    }

    /// <summary>The copies made in one copy operation (plain: the stand-in runs no copy operation).</summary>
    public partial class ResolveReferenceObjects
    {
        /// <summary>The copy made of source: source itself, as nothing is copied here.</summary>
        public object AddReference(object source)
        {
            return source;
        }
    }

    /// <summary>
    /// An ordered list of objects, saved as "_Count" and one "_Item" per object. A collection that
    /// has an owner owns the items added to it that have none, and passes its document on.
    /// </summary>
    public abstract partial class vdItemCollection<T> : vdObject, IEnumerable<T> where T : class
    {
        protected readonly vdArray<T> mItems = new vdArray<T>();

        public int Count
        {
            get { return mItems.Count; }
        }
        public T this[int index]
        {
            get { return mItems[index]; }
        }
        public virtual bool AddItem(T item)
        {
            if (item == null)
                return false;
            mItems.Add(item);
            Adopt(item);
            return true;
        }
        public bool RemoveItem(T item)
        {
            if (!mItems.Remove(item))
                return false;
            vdBaseObject b = item as vdBaseObject;
            if (b != null && b.Owner == this)
                b.InternalSetOwner(null);
            return true;
        }
        /// <summary>Empties the list; items owned by this collection lose their owner.</summary>
        public void RemoveAll()
        {
            foreach (T item in mItems)
            {
                vdBaseObject b = item as vdBaseObject;
                if (b != null && b.Owner == this)
                    b.InternalSetOwner(null);
            }
            mItems.Clear();
        }
        void Adopt(T item)
        {
            vdBaseObject b = item as vdBaseObject;
            if (b == null)
                return;
            if (b.Owner == null && Owner != null)
                b.InternalSetOwner(this);
            if (Document != null && (b.Owner == this || b.Document == null))
            {
                b.SetUnRegisterDocument(Document);
                if (IsDocumentRegister)
                    b.Register();
            }
        }
        protected override void OnOwnerChanged()
        {
            base.OnOwnerChanged();
            if (Owner != null)
                foreach (T item in mItems)
                    Adopt(item);
        }
        protected override void OnDocumentSelected(vdDocument document)
        {
            base.OnDocumentSelected(document);
            foreach (T item in mItems)
            {
                vdBaseObject b = item as vdBaseObject;
                if (b != null && (b.Owner == this || b.Owner == null))
                {
                    b.SetUnRegisterDocument(document);
                    if (IsDocumentRegister)
                        b.Register();
                }
            }
        }
        public IEnumerator<T> GetEnumerator()
        {
            return mItems.GetEnumerator();
        }
        IEnumerator IEnumerable.GetEnumerator()
        {
            return mItems.GetEnumerator();
        }
        public override void Serialize(Serializer serializer)
        {
            base.Serialize(serializer);
            serializer.Serialize(mItems.Count, "_Count");
            foreach (T item in mItems)
                serializer.Serialize(item, "_Item");
        }
        public override bool DeSerialize(DeSerializer deserializer, string fieldname, object value)
        {
            if (base.DeSerialize(deserializer, fieldname, value))
                return true;
            if (fieldname == "_Count")
                return true;
            if (fieldname != "_Item")
                return false;
            AddItem(value as T);
            return true;
        }
    }

    /// <summary>A list of figures.</summary>
    public partial class vdEntities : vdItemCollection<vdFigure>
    {
        readonly Box mBounds = new Box();

        public vdEntities()
        {
        }
        public vdEntities(IEnumerable<vdFigure> figures)
        {
            foreach (vdFigure f in figures)
                AddItem(f);
        }
        public void Add(vdFigure figure)
        {
            AddItem(figure);
        }
        public override bool AddItem(vdFigure item)
        {
            UpdateBounds();
            return base.AddItem(item);
        }
        public vdArray<vdFigure> ArrayItems
        {
            get { return mItems; }
        }
        /// <summary>New copies of the items (in this collection's document).</summary>
        public vdEntities Clone()
        {
            vdEntities ret = new vdEntities();
            foreach (vdFigure f in mItems)
                ret.AddItem(f.Clone(Document));
            return ret;
        }
        public void Transformby(Matrix mat)
        {
            foreach (vdFigure f in mItems)
                f.Transformby(mat);
            UpdateBounds();
        }
        public void Update()
        {
            foreach (vdFigure f in mItems)
                f.Update();
            UpdateBounds();
        }
        /// <summary>Forgets the cached bounds, so the next BoundingBox read sums the items again.</summary>
        public void UpdateBounds()
        {
            mBounds.Empty();
        }
        /// <summary>The box around the items that are not deleted.</summary>
        public Box BoundingBox
        {
            get
            {
                if (!mBounds.IsCalculated)
                {
                    mBounds.Empty();
                    foreach (vdFigure f in mItems)
                        if (f != null && !f.Deleted)
                            mBounds.AddBox(f.BoundingBox);
                    mBounds.AddBox(null);
                }
                return mBounds;
            }
        }
        public void GetTableDependecies(vdTableDependeciesArgs args)
        {
            foreach (vdFigure f in mItems)
            {
                if (args.IsObjectFound)
                    return;
                if (f != null)
                    f.GetTableDependecies(args);
            }
        }
        /// <summary>Draws the visible figures through render (the scene and the view arguments are not used).</summary>
        public static void DrawScene(vdDocument document, object scene, object view, vdEntities entities, vdRender render, bool clear)
        {
            foreach (vdFigure f in entities)
                if (f != null && f.IsVisible())
                    f.Draw(render);
        }
        /// <summary>The figures in drawing order for blending (plain: the given order).</summary>
        public static IEnumerable getSortedZorder(vdRender render, vdArray<vdFigure> items)
        {
            return items;
        }
    }

    /// <summary>A set of picked figures.</summary>
    public partial class vdSelection : vdEntities
    {
        public enum AddItemCheck
        {
            Nochecking = 0,
        }
        /// <summary>Adds figure; with checkExisting a figure already in the set is not added twice.</summary>
        public bool AddItem(vdFigure figure, bool checkExisting, AddItemCheck checking)
        {
            if (figure == null || (checkExisting && ArrayItems.Contains(figure)))
                return false;
            return AddItem(figure);
        }
    }

    public interface IvdXProperty
    {
        string Name { get; }
        object PropValue { get; }
    }

    /// <summary>A named value attached to an object.</summary>
    public partial class vdXProperty : vdObject, IvdXProperty
    {
        public string Name { get; set; } = "";
        public object PropValue { get; set; }

        /// <summary>The linear units of the document, used to show the value.</summary>
        public vdLinearUnits lunits
        {
            get { return Document != null ? Document.lunits : new vdLinearUnits(); }
        }
        /// <summary>A new property of the same type holding the same saved values.</summary>
        public vdXProperty Clone()
        {
            return (vdXProperty)DeSerializer.Copy(this, Document);
        }
        public override void Serialize(Serializer serializer)
        {
            base.Serialize(serializer);
            serializer.Serialize(Name, "Name");
            serializer.Serialize(PropValue, "PropValue");
        }
        public override bool DeSerialize(DeSerializer deserializer, string fieldname, object value)
        {
            if (base.DeSerialize(deserializer, fieldname, value))
                return true;
            if (fieldname == "Name")
                Name = (string)value;
            else if (fieldname == "PropValue")
                PropValue = value;
            else
                return false;
            return true;
        }
        public override string ToString()
        {
            return Name + "=" + PropValue;
        }
    }

    /// <summary>Named values of an object; names are matched without regard to case.</summary>
    public partial class vdXProperties : vdItemCollection<vdXProperty>
    {
        public vdXProperty FindName(string name)
        {
            foreach (vdXProperty p in mItems)
                if (string.Equals(p.Name, name, StringComparison.OrdinalIgnoreCase))
                    return p;
            return null;
        }
        /// <summary>The value of the property name (null when there is none); setting adds the property or changes its value.</summary>
        public object this[string name]
        {
            get
            {
                vdXProperty p = FindName(name);
                return p == null ? null : p.PropValue;
            }
            set { Add(name, value); }
        }
        /// <summary>Sets the value of the property name, adding it when missing.</summary>
        public vdXProperty Add(string name, object value)
        {
            vdXProperty p = FindName(name);
            if (p == null)
            {
                p = new vdXProperty() { Name = name };
                AddItem(p);
            }
            p.PropValue = value;
            return p;
        }
        public bool Add(vdXProperty property)
        {
            return AddItem(property);
        }
        public override bool AddItem(vdXProperty item)
        {
            if (!base.AddItem(item))
                return false;
            if (item.Owner == null)
                item.InternalSetOwner(this);
            return true;
        }
        protected override void OnOwnerChanged()
        {
            base.OnOwnerChanged();
            foreach (vdXProperty p in mItems)
                if (p.Owner == null)
                    p.InternalSetOwner(this);
        }
    }

    /// <summary>A list of strings.</summary>
    public partial class StringArray : vdArray<string>
    {
        public StringArray()
        {
        }
        public StringArray(IEnumerable<string> items) : base(items)
        {
        }
        public object Clone()
        {
            return new StringArray(this);
        }
    }

    /// <summary>
    /// Collects the table entries (layers, blocks, text styles, ...) that figures use. With a
    /// search object, IsObjectFound tells that one of them is that object.
    /// </summary>
    public partial class vdTableDependeciesArgs
    {
        [Flags]
        public enum TableTypes
        {
            All = 0xff,
        }

        readonly object mSearch;

        public vdTableDependeciesArgs(object searchObject, TableTypes types)
        {
            mSearch = searchObject;
        }
        public bool IsObjectFound { get; private set; }
        public vdArray<vdLayer> Layers { get; } = new vdArray<vdLayer>();
        public vdArray<vdBlock> Blocks { get; } = new vdArray<vdBlock>();
        public vdArray<vdTextstyle> TextStyles { get; } = new vdArray<vdTextstyle>();
        public vdArray<vdDimstyle> DimStyles { get; } = new vdArray<vdDimstyle>();
        public vdArray<vdLineType> LineTypes { get; } = new vdArray<vdLineType>();
        public vdArray<vdHatchPattern> HatchPatterns { get; } = new vdArray<vdHatchPattern>();
        public vdArray<vdImageDef> ImageDefs { get; } = new vdArray<vdImageDef>();

        /// <summary>Records item; false when it is null or was already recorded.</summary>
        public bool Add(vdPrimary item)
        {
            if (item == null)
                return false;
            if (item == mSearch)
                IsObjectFound = true;
            return Add(Layers, item) || Add(Blocks, item) || Add(TextStyles, item) || Add(DimStyles, item)
                || Add(LineTypes, item) || Add(HatchPatterns, item) || Add(ImageDefs, item);
        }
        static bool Add<T>(vdArray<T> list, vdPrimary item) where T : vdPrimary
        {
            T t = item as T;
            if (t == null || list.Contains(t))
                return false;
            list.Add(t);
            return true;
        }
        public void Dispose()
        {
            Layers.Clear();
            Blocks.Clear();
            TextStyles.Clear();
            DimStyles.Clear();
            LineTypes.Clear();
            HatchPatterns.Clear();
            ImageDefs.Clear();
        }
    }

    /// <summary>A table of named entries of a document, found by name without regard to case.</summary>
    public partial class vdTable<T> : vdItemCollection<T> where T : vdPrimary, ComponentModel.INamedObject, new()
    {
        public T FindName(string name)
        {
            foreach (T t in mItems)
                if (string.Equals(t.Name, name, StringComparison.OrdinalIgnoreCase))
                    return t;
            return null;
        }
        /// <summary>The entry named name, created when missing.</summary>
        public T Add(string name)
        {
            T t = FindName(name);
            if (t != null)
                return t;
            t = new T();
            t.Name = name;
            AddItem(t);
            return t;
        }
        /// <summary>Adds item unless an entry of that name is already there.</summary>
        public override bool AddItem(T item)
        {
            if (item == null || FindName(item.Name) != null)
                return false;
            return base.AddItem(item);
        }
    }
    public partial class vdLayers : vdTable<vdLayer>
    {
        /// <summary>The layer "0".</summary>
        public vdLayer Standard
        {
            get { return Add("0"); }
        }
    }
    public partial class vdBlocks : vdTable<vdBlock>
    {
    }
    public partial class vdTextstyles : vdTable<vdTextstyle>
    {
        public vdTextstyle Standard
        {
            get { return Add("Standard"); }
        }
    }
    public partial class vdDimstyles : vdTable<vdDimstyle>
    {
    }
    public partial class vdLineTypes : vdTable<vdLineType>
    {
        public vdLineType ByBlock
        {
            get { return Add("ByBlock"); }
        }
    }
    public partial class vdHatchPatterns : vdTable<vdHatchPattern>
    {
    }
    public partial class vdImages : vdTable<vdImageDef>
    {
    }

    /// <summary>A class the document knows by name.</summary>
    public partial class vdProxyClass
    {
        public vdProxyClass(Type type)
        {
            Type = type;
        }
        public Type Type { get; private set; }
        public string CommonName
        {
            get { return Type.FullName; }
        }
        public vdProxyClass Clone()
        {
            return new vdProxyClass(Type);
        }
    }

    /// <summary>The classes of a document, one per name.</summary>
    public partial class vdProxyClasses : IEnumerable<vdProxyClass>
    {
        readonly List<vdProxyClass> mItems = new List<vdProxyClass>();

        public vdProxyClass FindName(string name)
        {
            return mItems.Find(c => c.CommonName == name);
        }
        public vdProxyClass Add(Type type)
        {
            return type == null ? null : Add(new vdProxyClass(type));
        }
        public vdProxyClass Add(vdProxyClass item)
        {
            vdProxyClass found = FindName(item.CommonName);
            if (found != null)
                return found;
            mItems.Add(item);
            return item;
        }
        public IEnumerator<vdProxyClass> GetEnumerator()
        {
            return mItems.GetEnumerator();
        }
        IEnumerator IEnumerable.GetEnumerator()
        {
            return mItems.GetEnumerator();
        }
    }

    /// <summary>Property-grid editor of collections (plain: the default editor).</summary>
    public partial class vdCollectionDialogEditorNOSorted : UITypeEditor
    {
    }
}
