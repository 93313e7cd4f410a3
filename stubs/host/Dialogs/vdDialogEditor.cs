// Stand-in of the CAD host: the property-grid editor that opens the host's object dialog. Not the host itself; see README.
using System.Drawing.Design;

namespace VectorDraw.Professional.Dialogs
{
    public partial class vdDialogEditor : UITypeEditor
    {
    }
}
