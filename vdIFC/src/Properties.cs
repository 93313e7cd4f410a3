/*
 * Converts between named groups of extended properties and IFC property sets and quantities, and
 * shows such groups in a property grid. vdIFCPropertiesGroup owns vdIFCProperties objects through
 * a case-insensitive vdNamedTable, and each vdIFCProperties holds its entries in a vdXProperties
 * collection. FillFromIFC reads an IFC object into groups: the object's scalar reflected
 * properties, its Tag and ObjectType, then every related property set and element quantity set.
 * FillIFCXproperties writes the groups back by setting the reflected properties and creating one
 * property set per non-empty group. Ownership and document registration are passed down from the
 * table to each group and from each group to its entries. CollectionTypeConverter and
 * CollectionPropertyDescriptor list each item of a collection as one named grid row.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using VectorDraw.Professional.vdObjects;
using VectorDraw.Serialize;
using VectorDraw.Geometry;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Collections;
using VectorDraw.Professional.vdCollections;
using GeometryGym.Ifc;
using System.ComponentModel;
using VectorDraw.Generics;

namespace vdIFC
{
    /// <summary>
    /// Named group of extended properties that is written out as one IFC property set named after
    /// the group. Its Name is the key in the owning table, so every rename is first cleared with
    /// that table.
    /// </summary>
    [ClassInterface(ClassInterfaceType.None)]
    [ComVisible(true)]
    [ComDefaultInterface(typeof(IvdIFCProperties))]
    [TypeConverter(typeof(CollectionTypeConverter))]
    [Guid("535296D1-C5D3-40AF-A709-7CAD6DE77075")]
    public class vdIFCProperties : vdIFCBaseObject, IvdDeleted, INamedObject, IEnumerable, IvdIFCProperties
    {
        /// <summary>
        /// Entries of this group. DeSerialize replaces the whole collection, and the collection is
        /// owned by this object only while this object has an owner.
        /// </summary>
        private vdXProperties mitems = new vdXProperties();
        private string mName = "Undefined";
        private string mLongName = "";
        private string mDescription = "";        

        public vdXProperties Properties { get { return mitems; } }

        [ScriptSerialize()]
        public string Name
        {
            get { return mName; }
            set
            {
                String newName = value;
                // A blank or whitespace-only name is replaced by the type name followed by an
                // encoded new Guid, so a group never gets an empty key.
                if (newName.Trim() == "")
                {
                    newName = String.Format("{0} {1}", GetType().Name, VectorDraw.Serialize.Activator.EncodeGuid(Guid.NewGuid()));
                }
                // The table is asked while mName still holds the old name, because it finds the
                // old key through Name. If the table refuses, for example because another group
                // already has the name in any letter case, the name stays unchanged and no history
                // is recorded. Without an owning table the new name is taken as is.
                IvdNamedTable<vdIFCProperties> namedtable = Owner as IvdNamedTable<vdIFCProperties>;
                if (namedtable != null && !namedtable.Rename(this, newName))
                    return;
                AddHistory("Name", newName);
                mName = newName;
            }
        }

        [ScriptSerialize("")]
        public string LongName
        {
            get { return mLongName; }
            set
            {
                AddHistory("LongName", value);
                mLongName = value;
            }
        }

        [ScriptSerialize("")]
        public string Description
        {
            get { return mDescription; }
            set
            {
                AddHistory("Description", value);
                mDescription = value;
            }
        }

        /// <summary>
        /// Recorded in history like the other fields but not written by Serialize here. The owning
        /// table reads this flag to leave deleted groups out of saved data.
        /// </summary>
        private bool mdeleted = false;
        [System.ComponentModel.Browsable(false)]
        public bool Deleted
        {
            get { return mdeleted; }
            set
            {
                AddHistory("Deleted", value);
                mdeleted = value;
            }
        }

        public vdIFCProperties()
        {

        }

        public override void Serialize(Serializer serializer)
        {
            base.Serialize(serializer);

            serializer.Serialize(Name, "Name");
            serializer.Serialize(LongName, "LongName");
            serializer.Serialize(Description, "Description");
            serializer.Serialize(mitems, "mitems");                
        }

        public override bool DeSerialize(DeSerializer deserializer, string fieldname, object value)
        {
            if (base.DeSerialize(deserializer, fieldname, value))
                return true;

            if (fieldname == "mitems")
            {
                mitems = (vdXProperties)value;
            }
            else if (fieldname == "Name")
            {
                // The name is stored straight into the field. This skips the owning table's rename
                // check and the history entry the setter would make. LongName and Description
                // below do go through their setters.
                mName = (string)value;
            }
            else if (fieldname == "LongName")
            {
                LongName = (string)value;
            }
            else if (fieldname == "Description")
            {
                Description = (string)value;
            }
            else return false;
            return true;
        }

        public override object Clone()
        {
            // The copy has no owner yet, so setting its Name does not go through any table rename.
            // Each entry is added to the copy as that entry's own Clone().
            vdIFCProperties ifc = new vdIFCProperties();
            ifc.Name = Name;
            ifc.LongName = LongName;
            ifc.Description = Description;            
            foreach (vdXProperty prop in mitems)            
                ifc.mitems.Add(prop.Clone());
            return ifc;
        }

        internal override bool SetIFCDocument(vdIFCDocument ifcdocument)
        {
            if (!base.SetIFCDocument(ifcdocument))            
                return false;            
            return true;
        }

        public override string ToString()
        {
            return Description;
        }

        protected override void OnOwnerChanged()
        {
            base.OnOwnerChanged();
        }
        public override void InternalSetOwner(vdBaseObject owner)
        {
            base.InternalSetOwner(owner);
            // Entries are owned by this group only while the group has an owner. Detaching the
            // group passes null down, so its entries are detached as well.
            vdBaseObject proto = owner == null ? null : this;
            if (Properties != null)
                Properties.InternalSetOwner(proto);
        }

        protected override void OnDocumentSelected(vdDocument document)
        {
            base.OnDocumentSelected(document);
            // The entries follow the same document, and they are registered with it only when this
            // group is registered.
            Properties.SetUnRegisterDocument(document);
            if (IsDocumentRegister)
                Properties.Register();
        }

        /// <summary>
        /// Enumerates the entries. The grid converter and the group table's loops use this when
        /// they iterate a group directly.
        /// </summary>
        public System.Collections.IEnumerator GetEnumerator()
        {
            return mitems.GetEnumerator();
        }
    }
    /// <summary>
    /// Owning table of property groups, reached by index or by case-insensitive name. Every group
    /// it accepts points to it as owner, and all conversion to and from IFC runs through it.
    /// </summary>
    [ClassInterface(ClassInterfaceType.None)]
    [ComVisible(true)]
    [ComDefaultInterface(typeof(IvdIFCPropertiesGroup))]
    [TypeConverter(typeof(CollectionTypeConverter))]
    [Guid("BAA825D3-0838-4900-9D8D-BA0A1D86D525")]
    public sealed class vdIFCPropertiesGroup : vdIFCBaseObject, IvdNamedTable<vdIFCProperties>, IEnumerable, IvdIFCPropertiesGroup
    {
        /// <summary>
        /// Holds a list in insertion order for indexing and a name index for FindName and Rename.
        /// </summary>
        vdNamedTable<vdIFCProperties> mitems = new vdNamedTable<vdIFCProperties>();

        public vdIFCPropertiesGroup() { }

        public vdIFCProperties this[int index]
        {
            get { return mitems[index]; }
        }

        public int Count
        {
            get { return mitems.Count; }
        }

        public bool Add(vdIFCProperties obj)
        {
            // The table refuses null, unnamed, already-owned and duplicate-name groups. Only a
            // group that is accepted gets this table as its owner.
            bool res = mitems.Add(obj);
            if (res)
                obj.InternalSetOwner(this);
            return res;
        }
        public vdIFCProperties Add(String name)
        {
            // Returns the existing group when the name is already present in any letter case, so
            // Add("Pset_WallCommon") followed by Add("PSET_WALLCOMMON") yields the same object. It
            // returns null only when a new group could not be added.
            vdIFCProperties res = mitems.Add(name);
            if (res != null)
                res.InternalSetOwner(this);
            return res;
        }
        public vdIFCProperties FindName(String name)
        {
            return mitems.FindName(name);
        }
        /// <summary>
        /// Implemented explicitly, so renames reach the table only through the IvdNamedTable cast
        /// that a group's Name setter applies to its Owner.
        /// </summary>
        bool IvdNamedTable<vdIFCProperties>.Rename(vdIFCProperties obj, String newName)
        {
            return mitems.Rename(obj, newName);
        }
        public override void Serialize(Serializer serializer)
        {
            base.Serialize(serializer);
            // The table writes a count followed by one record per group that is not deleted.
            mitems.Serialize(serializer);
        }

        public override bool DeSerialize(DeSerializer deserializer, string fieldname, object value)
        {
            if (base.DeSerialize(deserializer, fieldname, value))
                return true;

            // Fields the base does not claim are offered to the table, which adds each
            // deserialized group to its list and index.
            if (mitems.DeSerialize(deserializer, fieldname, value))
                return true;
            return false;
        }

        public override object Clone()
        {
            vdIFCPropertiesGroup group = new vdIFCPropertiesGroup();

            // The clones go into a fresh table without InternalSetOwner. They stay ownerless until
            // the new group's own InternalSetOwner runs with a non-null owner.
            group.mitems = new vdNamedTable<vdIFCProperties>();
            foreach (vdIFCProperties p in mitems)            
                group.mitems.Add(p.Clone() as vdIFCProperties);            

            return group;
        }

        internal override bool SetIFCDocument(vdIFCDocument ifcdocument)
        {
            if (!base.SetIFCDocument(ifcdocument))
                return false;

            // Each group receives the same IFC document after the base accepts it.
            foreach (vdIFCProperties link in this)
                link.SetIFCDocument(ifcdocument);

            return true;
        }
        public override string ToString()
        {
            return String.Format("{0} items", Count);
        }
        public override void Dispose()
        {
            base.Dispose();
            // Clearing the owner also detaches every group and empties the table.
            InternalSetOwner(null);
        }
        protected override void OnOwnerChanged()
        {
            base.OnOwnerChanged();
        }
        public override void InternalSetOwner(vdBaseObject owner)
        {
            base.InternalSetOwner(owner);
            // Groups are owned by this table only while the table has an owner. With a null owner,
            // each group is detached and then the list and index are cleared.
            vdBaseObject proto = owner == null ? null : this;
            for (int i = 0; i < Count; i++)
                this[i].InternalSetOwner(proto);
            if (owner == null)
                mitems.Clear();
        }

        protected override void OnDocumentSelected(vdDocument document)
        {
            base.OnDocumentSelected(document);
            // Each group follows the selected document and is registered only when this table is
            // registered.
            for (int i = 0; i < Count; i++)
            {
                this[i].SetUnRegisterDocument(document);
                if (IsDocumentRegister)
                    this[i].Register();
            }
        }

        public System.Collections.IEnumerator GetEnumerator()
        {
            return mitems.GetEnumerator();
        }
        /// <summary>
        /// Clear detaches each group before it empties both the list and the index.
        /// </summary>
        public void RemoveAll()
        {
            mitems.Clear();
        }
        /// <summary>
        /// Reserved group names. IFC_TYPE_PROPS holds the product's scalar reflected properties,
        /// and IFC_ELEMENT_PROPS holds an element's Tag and ObjectType.
        /// </summary>
        private const string IFC_ELEMENT_PROPS = "IFC_ELEMENT_PROPS", IFC_TYPE_PROPS = "IFC_TYPE_PROPS";
        static internal object convertIfcValue(IfcValue value)
        {
            // A null IfcValue gives null, and FillFromIFC drops null results.
            if (value == null)
                return null;
            object v = value.Value;
            // Underlying values that are value types or strings are returned unchanged. Any other
            // kind of value is reduced to its ToString text.
            if (v.GetType().IsValueType || v is string)
                return v;
            return v.ToString();
        }
        /// <summary>
        /// Null becomes an integer zero. Any type not listed, and a uint beyond the integer range,
        /// maps to a label.
        /// </summary>
        static internal IfcValue getIfcValue(object value)
        {
            if (value == null)
                return new IfcInteger(0);
            Type type = value.GetType();
            // Reference types other than string become labels through ToString. Examples: 2.5f
            // becomes IfcReal 2.5; (short)7 becomes IfcInteger 7 after a round trip through its
            // text; a long or ulong becomes a label, not an integer.
            if (!type.IsValueType || value is string)
                return new IfcLabel(value.ToString());
            else if (type == typeof(double) || type == typeof(float))
                return new IfcReal(Convert.ToDouble(value));
            else if (type == typeof(int) || (type == typeof(uint) && (uint)value <= int.MaxValue) || type == typeof(byte) || type == typeof(short) || type == typeof(ushort))
                return new IfcInteger(Int32.Parse(value.ToString()));
            else if (type == typeof(long) || type == typeof(ulong))
                return new IfcLabel(value.ToString());
            else if (type == typeof(bool))
                return new IfcBoolean((bool)value);
            else if (type == typeof(DateTime))
                return new IfcDateTime((DateTime)value);
            else if (type.IsEnum)
            {
                // An enum value is stored as the integer returned by that value's GetHashCode.
                return new IfcInteger(value.GetHashCode());
            }
            return new IfcLabel(value.ToString());
        }
        internal void FillIFCXproperties(IfcObjectDefinition elem)
        {            
            // Reflected type properties and Tag/ObjectType are applied first. That call handles a
            // null or non-product argument itself, so the null check below guards only the
            // property sets.
            FillIFCTypeXproperties(elem as IfcProduct);
            if (elem == null)
                return;            
            // Every group with at least one entry becomes one IfcPropertySet named after the
            // group, and this includes the two reserved groups.
            foreach (vdIFCProperties group in this)
            {
                if (group.Properties.Count == 0)
                    continue;
                List<IfcProperty> properties = new List<IfcProperty>();
                foreach (vdXProperty prop in group.Properties)
                {
                    // Quantity entries with a length, area, volume or mass unit are written as the
                    // matching measure type. The cast needs PropValue to hold a boxed double and
                    // throws otherwise. Other unit types and plain entries go through getIfcValue.
                    if (prop is vdXPropertyIFCQuantity)
                    {
                        vdXPropertyIFCQuantity vdqty = (prop as vdXPropertyIFCQuantity);
                        if (vdqty.UnitType == UnitTypeEnum.LENGTHUNIT)
                            properties.Add(new IfcPropertySingleValue(elem.Database, prop.Name, new IfcLengthMeasure((double)prop.PropValue)));
                        else if (vdqty.UnitType == UnitTypeEnum.AREAUNIT)
                            properties.Add(new IfcPropertySingleValue(elem.Database, prop.Name, new IfcAreaMeasure((double)prop.PropValue)));
                        else if (vdqty.UnitType == UnitTypeEnum.VOLUMEUNIT)
                            properties.Add(new IfcPropertySingleValue(elem.Database, prop.Name, new IfcVolumeMeasure((double)prop.PropValue)));
                        else if (vdqty.UnitType == UnitTypeEnum.MASSUNIT)
                            properties.Add(new IfcPropertySingleValue(elem.Database, prop.Name, new IfcMassMeasure((double)prop.PropValue)));
                        else
                            properties.Add(new IfcPropertySingleValue(elem.Database, prop.Name, getIfcValue(prop.PropValue)));


                    }
                    else
                        properties.Add(new IfcPropertySingleValue(elem.Database, prop.Name, getIfcValue(prop.PropValue)));
                }
                if (properties.Count > 0)
                {
                    IfcPropertySet pSet = new IfcPropertySet(group.Name, properties);
                    // The relation object relates pSet to elem. Its reference is not kept here.
                    new IfcRelDefinesByProperties(elem, pSet);
                }
            }
        }
        private static DateTime getTime(double seconds)
        {
            // The argument is used as a count of 100-nanosecond ticks, because FillFromIFC
            // multiplies by a factor that includes 1E+7. The result is that span counted from
            // DateTime.MinValue.
            return new DateTime((long)seconds);
        }

        private void FillIFCTypeXproperties(IfcProduct product)
        {
            if (product == null)
                return;
            vdIFCProperties typeProps = this.FindName(IFC_TYPE_PROPS);
            Type tp = product.GetType();
            // Without type properties the element's Tag and ObjectType below are still applied.
            if (typeProps != null)
            foreach (vdXProperty prop in typeProps.Properties)
            {
                try
                {
                    // Each stored name is looked up as a public instance property declared on the
                    // product's own runtime type, not an inherited one. Names that are not found
                    // are skipped. A value of the wrong type or a setter that throws is swallowed,
                    // and the loop continues with the next entry.
                    PropertyInfo pi = tp.GetProperty(prop.Name, BindingFlags.SetProperty | BindingFlags.GetProperty | BindingFlags.Instance | BindingFlags.DeclaredOnly | BindingFlags.Public);
                    if (pi == null)
                        continue;
                    pi.SetValue(product, prop.PropValue, null);
                }
                catch { }
            }
            if (product is IfcElement)
            {
                // Only non-empty string values for Tag and ObjectType are copied. A missing or
                // empty element group leaves the element unchanged.
                vdIFCProperties elems = this.FindName(IFC_ELEMENT_PROPS);
                if (elems == null)
                    return;
                if (elems.Properties.Count == 0)
                    return;
                String tag = elems.Properties["Tag"] as string;
                if (tag != null && tag != "")
                    (product as IfcElement).Tag = tag;
                String objType = elems.Properties["ObjectType"] as string;
                if (objType != null && objType != "")
                    (product as IfcElement).ObjectType = objType;
            }
        }
        private void FillFromIFCTypeProperties(IfcProduct product)
        {
            if (product == null)
                return;
            vdXProperties typeProps = null;
            // Reverse of FillIFCTypeXproperties. It collects readable and writable public instance
            // properties declared on the runtime type whose type is primitive, such as double, int
            // or bool. Strings, enums and object-typed properties are skipped.
            PropertyInfo[] pis = product.GetType().GetProperties(BindingFlags.SetProperty | BindingFlags.GetProperty | BindingFlags.Instance | BindingFlags.DeclaredOnly | BindingFlags.Public);
            foreach (PropertyInfo pi in pis)
            {
                if (!pi.CanWrite || !pi.CanRead)
                    continue;
                Type tp = pi.PropertyType;
                if (!tp.IsPrimitive || tp.IsEnum)
                    continue;
                // The reserved group is created on the first match only, and Add returns any
                // existing group with that name.
                if (typeProps == null)
                    typeProps = Add(IFC_TYPE_PROPS).Properties;
                typeProps.Add(pi.Name, pi.GetValue(product, null));
            }
            IfcElement elem = product as IfcElement;
            if (elem != null)
            {
                vdXProperties elemProps = null;
                // Tag and ObjectType are stored only when not empty, and IFC_ELEMENT_PROPS is
                // created lazily in the same way.
                if (elem.Tag != "")
                {
                    elemProps = Add(IFC_ELEMENT_PROPS).Properties;
                    elemProps.Add("Tag", elem.Tag);
                }
                if (elem.ObjectType != "")
                {
                    if (elemProps == null)
                        elemProps = Add(IFC_ELEMENT_PROPS).Properties;
                    elemProps.Add("ObjectType", elem.ObjectType);
                }
            }
        }
        internal void FillFromIFC(IfcObjectDefinition product, vdIFCDocument ifcdoc)
        {
            FillFromIFCTypeProperties(product as IfcProduct);
            if (product == null)
                return;
            // Factor from the project's time unit to DateTime ticks. With a time-unit scale of 1,
            // a value of 90 becomes 900,000,000 ticks, which getTime turns into 90 seconds past
            // DateTime.MinValue.
            double stepUnit = ifcdoc.Project.Units.UnitTypeScale(UnitTypeEnum.TIMEUNIT) * 1E+7;
            ReadOnlyCollection<IfcRelDefinesByProperties> relDefs = null;
            // Property sets are reached through IsDefinedBy on an IfcContext or an IfcObject. Any
            // other definition ends here, after its type properties were read.
            if (product is IfcContext)                            
                relDefs = (product as IfcContext).IsDefinedBy;            
            else if (product is IfcObject)
                relDefs = (product as IfcObject).IsDefinedBy;            
            if (relDefs == null)
                return;
            for(int j = 0; j < relDefs.Count; j++)
            {
                IfcPropertySetDefinition propertydef = relDefs[j].RelatingPropertyDefinition;
                if (propertydef == null)
                    continue;
                if (propertydef is IfcElementQuantity)
                {
                    IfcElementQuantity qty = propertydef as IfcElementQuantity;
                    if (qty.Quantities == null || qty.Quantities.Count == 0)
                        continue;
                    // Add returns an existing group with the same name in any letter case, so sets
                    // that share a name are merged. Within a group, the first value read for a
                    // property name wins, and later ones are skipped.
                    vdIFCProperties group = this.Add(qty.Name);
                    foreach (IfcPhysicalQuantity quantity in qty.Quantities)
                    {
                        if (quantity == null)
                            continue;
                        if (group.Properties.FindName(quantity.Name) != null)
                            continue;
                        // Length, area, volume and weight become quantity entries tagged with
                        // their unit type. A count becomes a plain value, a time becomes a
                        // DateTime, and other quantity kinds are ignored.
                        if (quantity is IfcQuantityLength)
                            group.Properties.AddItem(new vdXPropertyIFCQuantity(quantity.Name, (quantity as IfcQuantityLength).LengthValue, UnitTypeEnum.LENGTHUNIT));
                        else if (quantity is IfcQuantityArea)
                            group.Properties.AddItem(new vdXPropertyIFCQuantity(quantity.Name, (quantity as IfcQuantityArea).AreaValue, UnitTypeEnum.AREAUNIT));
                        else if (quantity is IfcQuantityVolume)
                            group.Properties.AddItem(new vdXPropertyIFCQuantity(quantity.Name, (quantity as IfcQuantityVolume).VolumeValue, UnitTypeEnum.VOLUMEUNIT));
                        else if (quantity is IfcQuantityWeight)
                            group.Properties.AddItem(new vdXPropertyIFCQuantity(quantity.Name, (quantity as IfcQuantityWeight).WeightValue, UnitTypeEnum.MASSUNIT));
                        else if (quantity is IfcQuantityCount)
                            group.Properties.AddItem(new vdXProperty() { Name = quantity.Name, PropValue = (quantity as IfcQuantityCount).CountValue });
                        else if (quantity is IfcQuantityTime)
                            group.Properties.AddItem(new vdXProperty() { Name = quantity.Name, PropValue = getTime((quantity as IfcQuantityTime).TimeValue * stepUnit) });
                    }
                }
                else if (propertydef is IfcPropertySet)
                {
                    IfcPropertySet pset = propertydef as IfcPropertySet;
                    if (pset.HasProperties == null || pset.HasProperties.Count == 0)
                        continue;
                    // The group is created before any property is converted. A set whose
                    // properties all fail to map therefore leaves an empty group, which
                    // FillIFCXproperties skips on export.
                    vdIFCProperties group = this.Add(pset.Name);
                    foreach(KeyValuePair<String, IfcProperty> kv in pset.HasProperties)
                    {
                        IfcProperty property = kv.Value;
                        String propName = property.Name;
                        if (group.Properties.FindName(propName) != null)
                            continue;
                        IfcPropertySingleValue singleValue = property as IfcPropertySingleValue;
                        IfcPropertyListValue listValue = property as IfcPropertyListValue ;
                        if (singleValue != null)
                        {
                            // Measure values are unboxed as double and kept as quantity entries,
                            // so export can write the same measure type again.
                            if (singleValue.NominalValue is IfcLengthMeasure)
                            group.Properties.AddItem(new vdXPropertyIFCQuantity(propName, (double)singleValue.NominalValue.Value, UnitTypeEnum.LENGTHUNIT));
                            else if (singleValue.NominalValue is IfcAreaMeasure)
                                group.Properties.AddItem(new vdXPropertyIFCQuantity(propName, (double)singleValue.NominalValue.Value, UnitTypeEnum.AREAUNIT));
                            else if (singleValue.NominalValue is IfcVolumeMeasure)
                                group.Properties.AddItem(new vdXPropertyIFCQuantity(propName, (double)singleValue.NominalValue.Value, UnitTypeEnum.VOLUMEUNIT));
                            else if (singleValue.NominalValue is IfcMassMeasure)
                                group.Properties.AddItem(new vdXPropertyIFCQuantity(propName, (double)singleValue.NominalValue.Value, UnitTypeEnum.MASSUNIT));
                            else if (singleValue.NominalValue is IfcTimeMeasure)
                                group.Properties.AddItem(new vdXProperty() { Name = propName, PropValue = getTime((double)singleValue.NominalValue.Value * stepUnit) });
                            else
                            {
                                // Other values go through convertIfcValue. Strings are then passed
                                // through the library's STEP string decoder, and null results are
                                // not added.
                                object val = convertIfcValue(singleValue.NominalValue);
                                if(val is string)
                                    val = GeometryGym.STEP.ItfStringDecoder.DecodeItfString(val.ToString(), false);
                                if (val != null)
                                    group.Properties.AddItem(new vdXProperty() { Name = propName, PropValue = val });
                            }
                        }
                        else if (listValue != null)
                        {
                            int cnt = listValue.NominalValue.Count;
                        }
                    }
                }
            }            
        }
    }

        
    /// <summary>
    /// Makes any enumerable value expandable in a property grid with one row per item. Each row is
    /// named by the item's INamedObject or IvdXProperty Name, or by its ToString otherwise. Values
    /// that are not enumerable keep the default behaviour.
    /// </summary>
    class CollectionTypeConverter : ExpandableObjectConverter
    {
        public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, System.Attribute[] attributes)
        {
            IEnumerable enumerable = value as IEnumerable;

            if (enumerable == null)
                return base.GetProperties(context, value, attributes);

            PropertyDescriptorCollection pdc = new PropertyDescriptorCollection(null);

            foreach (object obj in enumerable)
            {
                string name = obj.ToString();
                if (obj is INamedObject)
                    name = (obj as INamedObject).Name;
                else if (obj is IvdXProperty) 
                    name = (obj as IvdXProperty).Name;
                CollectionPropertyDescriptor pd = new CollectionPropertyDescriptor(obj, name);
                pdc.Add(pd);
            }

            return pdc;
        }
    }

    /// <summary>
    /// Grid row bound to one captured collection item. The component argument is ignored in favour
    /// of that item.
    /// </summary>
    class CollectionPropertyDescriptor : PropertyDescriptor
    {
        private object item;

        internal CollectionPropertyDescriptor(object ob, string DispalyName)
            : base(DispalyName, null)
        {
            this.item = ob;
        }

        public override bool CanResetValue(object component) { return false; }

        public override Type ComponentType
        {
            get { return null; }
        }

        public override string DisplayName
        {
            get { return Name; }
        }

        public override object GetValue(object component)
        {
            // A quantity entry appears as a Quantity wrapper whose Owner points back to the entry.
            // Other properties show their raw value, and anything else shows the item itself.
            if (item is vdXPropertyIFCQuantity)
                return new Quantity((double)(item as vdXPropertyIFCQuantity).PropValue) { Owner = item as vdXPropertyIFCQuantity };
            if (item is IvdXProperty)
                return ((IvdXProperty)this.item).PropValue;
            return this.item;
        }
        public override bool IsReadOnly
        {
            get { return true; }
        }

        public override Type PropertyType
        {
            // For properties, the row type is the runtime type of the current value, so it follows
            // whatever PropValue holds.
            get { if (item is IvdXProperty)
                    return ((IvdXProperty)this.item).PropValue.GetType();
                return item.GetType(); 
            }
        }

        public override void ResetValue(object component)
        {
        }

        public override bool ShouldSerializeValue(object component)
        {
            return true;
        }

        public override void SetValue(object component, object value)
        {
            // Only quantity entries take edits, as the value's text parsed to a double.
            // double.Parse throws on text that is not a number. Other items ignore the call.
            if (item is vdXPropertyIFCQuantity)
            {
                (item as vdXPropertyIFCQuantity).PropValue = double.Parse( value.ToString());
            }
        }
    }
}
