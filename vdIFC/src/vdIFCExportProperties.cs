using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Xml.Schema;
using VectorDraw.Serialize;

namespace vdIFC
{
    /// <summary>
    /// <para>Represents a set of properties to embed in a saved IFC file</para>
    /// </summary>
    [TypeConverter(typeof(vdBaseObjectExpandableObjectConverter))]
    [ComVisible(true), ClassInterface(ClassInterfaceType.None), ComDefaultInterface(typeof(IvdIFCExportProperties))]
    [Guid("4B43441E-59EF-482C-8F45-C406451216A8")]
    public sealed class vdIFCExportProperties : IvdIFCExportProperties, ICloneable
    {
        private IFCVersionEnum mversion = IFCVersionEnum.IFC4;

        /// <summary>
        /// <para>Constructor.</para>
        /// </summary>
        public vdIFCExportProperties()
        {
            
        }

        /// <summary>
        /// <para>Gets or sets the IFC Version for export. [IFC4 | IFC2X3], default is IFC4. </para>
        /// </summary>
        public IFCVersionEnum IFCVersion { 
            get { return mversion; } 
            set { mversion = value; } 
        }
         
        /// <summary>
        /// <para>Gets the IFC PolyFace Type for entities. [IfcFacetedBrep | TriangulatedFaceSet], [TriangulatedFaceSet] when IFC4 selected otherwise [IfcFacetedBrep]</para>
        /// </summary>
        internal IFCPolyFaceTypeEnum IFCPolyFaceType {
            // Versions ordered before IFC4 export polyfaces as faceted breps; IFC4 and any later
            // value use triangulated face sets.
            get { if (mversion < IFCVersionEnum.IFC4) return IFCPolyFaceTypeEnum.IfcFacetedBrep; else return IFCPolyFaceTypeEnum.TriangulatedFaceSet; }
        }

        /// <summary>
        /// <para>Gets the flag &lt;b&gt;EmbedImages&lt;/b&gt; for embedded image files. </para>
        /// </summary>
        internal bool EmbedImages {
            // Images are embedded only for IFC4 and later; earlier versions never embed them.
            get {  if (mversion < IFCVersionEnum.IFC4) return false; else return true; } 
        }


        public object Clone()
        {
            // Only the version is stored; the polyface type and image flag are derived from it, so
            // copying the version copies them too.
            vdIFCExportProperties newclass = new vdIFCExportProperties();
            newclass.IFCVersion = this.IFCVersion;
            return newclass;
        }
    }
}
