using System;
using System.ComponentModel;
using System.Linq;
using System.Drawing;
using System.Runtime.InteropServices;
using VectorDraw.Professional.vdObjects;
using VectorDraw.Render;
using VectorDraw.Serialize;
using System.Xml.Schema;

namespace vdIFC
{
    /// <summary>
    /// <para>Represents a set of parameters for rendering IFC products and entities.</para>
    /// </summary>
    [TypeConverter(typeof(vdBaseObjectExpandableObjectConverter)), ComVisible(true), ClassInterface(ClassInterfaceType.None), ComDefaultInterface(typeof(IvdIFCRenderProperties))]
    [Guid("AED06952-704F-425F-8D74-915E0D9346B5")]
    public sealed class vdIFCRenderProperties : IvdProxySerializer, IVDSerialise, IvdIFCRenderProperties
    {
        private vdRenderGlobalProperties.EdgeEffectFlag mEdgeEffect = vdRenderGlobalProperties.EdgeEffectFlag.SurfaceOutline;
        private Color mIFCWindowColor = Color.FromArgb(30, 0, 128, 128);
        private Color mIFCSpaceColor = Color.FromArgb(10, 0, 0, 0);
        /// <summary>
        /// Static, so every instance shares one arc sample count and a change through any instance
        /// affects all rendering.
        /// </summary>
        internal static int mArcSamples = 8;
        private SelectionFlag mSelectionMode = SelectionFlag.Product;

        /// <summary>
        /// <para>Flags for selection outlines inside 3d renderer. Three options are available [Product | Single | Document]</para>
        /// </summary>
        [ComVisible(true)]
        public enum SelectionFlag
        {
            /// <summary>
            /// <para>Selection outlines are drawn for each entity inside products.</para>
            /// </summary>
            Single = 0,
            /// <summary>
            /// <para>Selection outlines are drawn for the bounding box of the products</para>
            /// </summary>
            Product = 1,
            /// <summary>
            /// <para>The whole IFC document is selected as one figure</para>
            /// </summary>
            Document = 2,
        }
        /// <summary>
        /// <para>Constructor.</para>
        /// </summary>
        public vdIFCRenderProperties()
        {

        }

        /// <summary>
        /// <para>Gets or sets the Edge Effect flag for IFCObjects.</para>
        /// </summary>
        public vdRenderGlobalProperties.EdgeEffectFlag EdgeEffect { get { return mEdgeEffect; } set { mEdgeEffect = value; } }

        /// <summary>
        /// <para>Gets or sets the color of windows during rendering [Color.Empty is not acceptable].</para>
        /// </summary>
        public Color IFCWindowColor
        {
            set { mIFCWindowColor = value; }
            get
            {
                // A color whose four channels are all zero is reported as Color.Empty, the same as
                // a truly empty color.
                if ((vdRender.IsColorEmpty(mIFCWindowColor)) ||
                     (mIFCWindowColor.R == 0 && mIFCWindowColor.G == 0 && mIFCWindowColor.B == 0 && mIFCWindowColor.A == 0))
                    return Color.Empty;

                return mIFCWindowColor;
            }

        }
        /// <summary>
        /// <para>Gets or sets the color of IFCSpace during rendering [Color.Empty is not acceptable].</para>
        /// </summary>
        public Color IFCSpaceColor
        {
            set { mIFCSpaceColor = value; }
            get
            {
                if ((vdRender.IsColorEmpty(mIFCSpaceColor)) ||
                     (mIFCSpaceColor.R == 0 && mIFCSpaceColor.G == 0 && mIFCSpaceColor.B == 0 && mIFCSpaceColor.A == 0))
                    return Color.Empty;

                return mIFCSpaceColor;
            }

        }

        /// <summary>
        /// <para>Gets or sets the number of arc samples. Default is 8.</para>
        /// </summary>
        public int ArcSamples { 
            // Values are clamped to 4 to 24; for example 2 becomes 4 and 30 becomes 24.
            get { return mArcSamples; } set { mArcSamples = Math.Min(24,Math.Max(4,value)); } 
        }

        /// <summary>
        /// <para>Gets or sets the active selection for IFCObjects. Two options are available [Single | Product] default value is [Product].</para>
        /// </summary>
        public SelectionFlag SelectionMode { get { return mSelectionMode; } set { mSelectionMode = value; } }


        /// <summary>
        /// ArcSamples is not written, so after a load it keeps whatever static value is current
        /// rather than a saved one.
        /// </summary>
        public void Serialize(VectorDraw.Serialize.Serializer serializer)
        {
            serializer.Serialize(EdgeEffect, "EdgeEffect");
            // The getters are serialized, so an all-zero color is saved as Color.Empty rather than
            // as the raw value.
            serializer.Serialize(IFCWindowColor, "IFCWindowColor");
            serializer.Serialize(IFCSpaceColor, "IFCSpaceColor");
            serializer.Serialize(SelectionMode, "SelectionMode");
        }

        public bool DeSerialize(VectorDraw.Serialize.DeSerializer deserializer, string fieldname, object value)
        {
            if (fieldname == "EdgeEffect") EdgeEffect = (vdRenderGlobalProperties.EdgeEffectFlag)value;
            else if (fieldname == "IFCWindowColor") IFCWindowColor = (Color)value;
            else if (fieldname == "IFCSpaceColor") IFCSpaceColor = (Color)value;
            else if (fieldname == "SelectionMode") SelectionMode = (SelectionFlag)value;
            else
                return false;

            return true;
        }

    }
}
