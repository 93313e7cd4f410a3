// Stand-in of the CAD host: the small helper that places the controls of the dialog stand-ins. Not the host itself; see README.
namespace VectorDraw.Professional.Dialogs
{
    using System.Drawing;
    using System.Windows.Forms;

    internal static partial class DialogLayout
    {
        /// <summary>Creates a control with the given caption and bounds and adds it to the parent.</summary>
        internal static T Add<T>(Control parent, string text, int x, int y, int width, int height) where T : Control, new()
        {
            T c = new T();
            c.Text = text;
            c.Bounds = new Rectangle(x, y, width, height);
            parent.Controls.Add(c);
            return c;
        }
    }
}
