using System;
using System.IO;
using VectorDraw.Professional.vdObjects;

namespace vdIFC
{
	/// <summary>
	/// The start of the IFC plug-in: puts an IFC document in a host document and opens or saves it.
	/// </summary>
	public static class vdIFCComponent
	{
		/// <summary>
		/// True for the .ifc extension, in any case.
		/// </summary>
		public static bool IsIFCExtension(string filename)
		{
			return string.Equals(Path.GetExtension(filename), ".ifc", StringComparison.OrdinalIgnoreCase);
		}

		/// <summary>
		/// Creates an IFC document in the model of the given document, hands it the document's IFC
		/// import flags and reads the file into it. Returns null, and takes the IFC document out of
		/// the model again, when the file could not be read.
		/// </summary>
		public static vdIFCDocument Open(vdDocument document, string filename)
		{
			vdIFCDocument ifcdocument = new vdIFCDocument();
			ifcdocument.SetUnRegisterDocument(document);
			document.Model.Entities.AddItem(ifcdocument);
			ifcdocument.mIFCImportProperties = document.FileProperties.IFCImportProperties;
			if (ifcdocument.Open(filename))
				return ifcdocument;
			document.Model.Entities.RemoveItem(ifcdocument);
			return null;
		}

		/// <summary>
		/// Saves the IFC document as IFC (IFC4 or IFC2x3 by the export properties) or, for any other
		/// extension, as a native drawing.
		/// </summary>
		public static bool Save(vdIFCDocument ifcdocument, string filename, vdIFCExportProperties exportprops)
		{
			return ifcdocument.Save(filename, exportprops);
		}
	}
}
