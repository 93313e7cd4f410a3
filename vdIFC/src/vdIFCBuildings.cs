/*
 * Named collection of vdIFCBuilding objects, stored in an inner vdNamedTable, that also remembers
 * one active building. Buildings added through Add get this collection as owner. Ownership, the
 * IFC document and framework document registration are then pushed down to each child by
 * InternalSetOwner, SetIFCDocument and OnDocumentSelected. Serialization, lookup and enumeration
 * all delegate to the inner table.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.InteropServices;
using VectorDraw.Professional.ComponentModel;
using VectorDraw.Professional.vdObjects;
using VectorDraw.Serialize;

namespace vdIFC
{
	/// <summary>
	/// Represents the container object for vdIFCBuilding . Includes method for add removing and accesing.
	/// </summary>
	[System.ComponentModel.TypeConverter(typeof(VectorDraw.Professional.ComponentModel.CollectionTypeConverter))]	
	[ComDefaultInterface(typeof(IvdIFCBuildings))]
	[ClassInterface(ClassInterfaceType.None)]
	[Guid("E5D4DB89-44E9-4A40-8FFD-3F534AD583E3")]
	[ComVisible(true)]
	public sealed class vdIFCBuildings : vdIFCBaseObject, IClonable , IIFCDocument, IvdNamedTable<vdIFCBuilding>, IEnumerable, IvdIFCBuildings
	{
		#region privates

		vdIFCBuilding mActive;

		#endregion

		#region Overrides/Internals
		public override void Serialize(Serializer serializer)
		{
			base.Serialize(serializer);
			mitems.Serialize(serializer);
		}

		public override bool DeSerialize(DeSerializer deserializer, string fieldname, object value)
		{
			if (base.DeSerialize(deserializer, fieldname, value))
				return true;

			if (mitems.DeSerialize(deserializer, fieldname, value))
				return true;


			return false;
		}

		/// <summary>
		/// The copy holds a clone of each building in a new table. The clones are added to the
		/// table directly, so no owner is set on them here, and the active building is not copied.
		/// </summary>
		public override object Clone()
		{
			vdIFCBuildings p = new vdIFCBuildings() ;
			p.mitems = new vdNamedTable<vdIFCBuilding>();
			foreach (vdIFCBuilding item in mitems)
			{
				p.mitems.Add(item.Clone() as vdIFCBuilding);
				
			}
			return p;
		}

		/// <summary>
		/// Children are updated only when the base accepted the document. If this collection is
		/// bound to a different IFC document, it returns false and the children keep their current
		/// document.
		/// </summary>
		internal override bool SetIFCDocument(vdIFCDocument ifcdocument)
		{
			if (!base.SetIFCDocument(ifcdocument))
				return false;

			foreach (vdIFCBuilding item in this)
			{
				item.SetIFCDocument(ifcdocument);
			}

			return true;
		}
		#endregion

		#region Public/Overrides
		public override string ToString()
		{
			// For example, a collection with three buildings shows as "3 items".
			return string.Format("{0} items", this.Count);
		}

		/// <summary>
		/// Represents the active IFCBuilding
		/// </summary>
		public vdIFCBuilding Active
		{
			// A missing active building, or one whose owner is no longer this collection, is
			// replaced by the last item. If the collection is empty, a new unnamed building is
			// added first. The returned building also has its Deleted flag cleared.
			get
			{
				if (mActive == null || mActive.Owner != this)
				{
					if (Count == 0)
						Add(new vdIFCBuilding());
					mActive = this[Count - 1];
				}
				mActive.Deleted = false;
				return mActive;
			}
			set
			{
				// Values that are null, owned elsewhere or marked deleted are ignored silently,
				// and the previous active building is kept.
				if (value != null && value.Owner == this && !value.Deleted)
					mActive = value;
			}
		}

		/// <summary>
		/// disposes the object
		/// </summary>
		public override void Dispose()
		{
			base.Dispose();
			this.InternalSetOwner(null);
		}
		#endregion

		#region Ensure concrete implementation

		/// <summary>
		/// Indexed access for the buildings
		/// </summary>
		public vdIFCBuilding this[int index]
		{
			get
			{
				return mitems[index];
			}
		}

		

		public int Count
		{
			get
			{
				return mitems.Count;
			}
		}

		public bool Add(vdIFCBuilding obj)
		{

			// The owner is set only when the table accepts the object. Unlike Add(string), this
			// overload does not make the new building active.
			bool ret = mitems.Add(obj);
			if (ret)
			{
				obj.InternalSetOwner(this);
            }
		
			return ret;
		}

		public vdIFCBuilding Add(string name)
		{
			// Returns null without side effects when the table yields no object. Otherwise the new
			// building becomes the active one.
			vdIFCBuilding obj = mitems.Add(name);
			if (obj != null)
			{
				obj.InternalSetOwner(this);
				Active = obj;				
			}
			return obj;
		}

		public vdIFCBuilding FindName(string name)
		{
			return mitems.FindName(name);	
		}

		bool IvdNamedTable<vdIFCBuilding>.Rename(vdIFCBuilding obj, string newName)
		{
			return mitems.Rename(obj, newName);
		}
		protected override void OnOwnerChanged()
		{
            base.OnOwnerChanged();
		}

		vdNamedTable<vdIFCBuilding> mitems = new vdNamedTable<vdIFCBuilding>();
		#endregion

		#region Internal Methods
		public override void InternalSetOwner(vdBaseObject owner)
		{
			base.InternalSetOwner(owner);
			// Children are owned by this collection while it has an owner, and get a null owner
			// when it is detached. On detach, the active building is forgotten and the table
			// emptied, but only after each child has had its owner cleared.
			vdBaseObject ownr = (owner == null) ? null : this;
			for (int i = 0; i < Count; i++)
			{
				this[i].InternalSetOwner(ownr);
			}
			if (owner == null)
			{
				mActive = null;
				mitems.Clear();
			}
		}
		protected override void OnDocumentSelected(VectorDraw.Professional.vdObjects.vdDocument document)
		{
			base.OnDocumentSelected(document);
			// Each child moves to the selected document and is registered only if this collection
			// itself is registered.
			for (int k = 0; k < this.Count; k++)
			{
				this[k].SetUnRegisterDocument(document);
				if (this.IsDocumentRegister)
					this[k].Register();
			}
		}
		#endregion

		#region IEnumerable Members

		public IEnumerator GetEnumerator()
		{
			return mitems.GetEnumerator();
		}

		#endregion

		#region IvdIFCBuildings Members

		public void RemoveAll()
		{
			// Empties the inner table directly; unlike InternalSetOwner(null), it does not reset
			// the removed buildings' owners.
			mitems.Clear();
		}

		#endregion
	}
}
