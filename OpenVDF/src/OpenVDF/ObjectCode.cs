/*
 * Assigns fixed integer codes to kinds of drawing objects: 1 to 22, plus a separate 100 for
 * unknown objects.
 */
namespace OpenVDF
{
    public enum ObjectCode
    {
        COD_ARC = 1,
        COD_ATTRIB = 2,
        /// <summary>
        /// Shares value 2 with COD_ATTRIB, so both names parse to the same code and formatting the
        /// value 2 yields only one of the two names.
        /// </summary>
        COD_ATTRIBDEF = 2,
        COD_BLOCK = 3,
        COD_CIRCLE = 4,
        COD_INSERT = 5,
        COD_LAYER = 6,
        COD_LINE = 7,
        COD_POLYLINE = 8,
        COD_TEXT = 9,
        COD_TEXTSTYLE = 10,
        COD_ELLIPSE = 11,
        COD_RECT = 12,
        COD_IMAGE = 13,
        COD_DIMSTYLE = 14,
        COD_DIMENSION = 15,
        COD_XPROPERTY = 16,
        COD_POINT = 17,
        COD_3DFACE = 18,
        COD_POLYFACE = 19,
        COD_POLYHATCH = 20,
        COD_VIEWPORT = 21,
        COD_LAYOUT = 22,
        COD_UNKNOWN = 100,
    };
}
