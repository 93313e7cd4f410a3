/*
 * Abstract base for IFC objects that records which vdIFCDocument they belong to and keeps that
 * document's global-id table in step with it. When the framework owner changes, OnOwnerChanged
 * takes the IFC document from an owner implementing IIFCDocument and passes it to SetIFCDocument.
 * Clearing the owner or disposing passes null instead, which takes the object out of the old
 * document's table.
 */
using System;
using System.Runtime.InteropServices;
using VectorDraw.Professional.vdObjects;
using VectorDraw.Serialize;

namespace vdIFC
{
	/// <summary>
	/// Represents the base class for all IFC objects.
	/// </summary>
	[ComDefaultInterface(typeof(IvdIFCBaseObject))]
	[ClassInterface(ClassInterfaceType.None)]
	[Guid("B1500159-B577-4735-A3D6-B0DBFC4944EB")]
	[ComVisible(true)]
	public abstract class vdIFCBaseObject : vdObject , IIFCDocument , IClonable , IvdIFCBaseObject
	{
		vdIFCDocument mIfcDocument;
		
		#region Public/Overrides
		// added for com clone to work
		public abstract Object Clone();		
		/// <summary>
		/// Gets the IFCDocument owner of this object.
		/// </summary>
		[System.ComponentModel.Browsable(false)]
		public vdIFCDocument IFCDocument
		{
			get
			{
				return mIfcDocument;
			}
		}

		/// <summary>
		/// Refuses to move an object straight from one IFC document to another and returns false
		/// with nothing changed, so callers must detach with null first. Passing null unregisters
		/// from the current table, and a non-null document registers this object in its table.
		/// </summary>
		internal virtual bool SetIFCDocument(vdIFCDocument ifcdocument)
		{
			if (mIfcDocument != null && ifcdocument != null && mIfcDocument != ifcdocument)
				return false;

			if (ifcdocument == null && mIfcDocument != null)
			{
				mIfcDocument.RemoveGlobalIdTable(this as IIFCGlobalId);
			}

			mIfcDocument = ifcdocument;

			if (mIfcDocument != null)
			{
				mIfcDocument.AddToGlobalIdTable(this as IIFCGlobalId);
			}
			
			return true;
		}

		
		/// <summary>
		/// disposes the object
		/// </summary>
		public override void Dispose()
		{
			base.Dispose();
			// Detaching after base disposal removes the object from its IFC document's global-id
			// table.
			SetIFCDocument(null);
		}

		#endregion

		#region Intenals/Overrides

		protected override void OnOwnerChanged()
		{
			base.OnOwnerChanged();
			if (Owner != null)
			{
				if (Owner is IIFCDocument)
					SetIFCDocument((Owner as IIFCDocument).IFCDocument);
				if (Document != null)
				{
					base.SetUnRegisterDocument(Document);
				}
			}
			else
				SetIFCDocument(null);
		}
		#endregion

		#region Ensure Concrete

		protected vdIFCBaseObject()
		{
		}
		#endregion
	
	}

}
