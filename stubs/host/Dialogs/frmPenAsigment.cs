// Stand-in of the CAD host: the pen-assignment dialog, plain, with the controls its localized subclasses touch. Not the host itself; see README.
namespace VectorDraw.Professional.Dialogs
{
    using System.Drawing;
    using System.Windows.Forms;
    using static DialogLayout;

    /// <summary>Pen color and width of one color index. Plain layout, English captions, nothing behind the buttons.</summary>
    public partial class frmPenAsigment : Form
    {
        protected Label label1;
        protected Label label2;
        protected Label label3;
        protected Label label4;
        protected PictureBox picColor;
        protected TextBox textWidth;
        protected Button butOk;
        protected Button butCancel;

        public frmPenAsigment()
        {
            SuspendLayout();
            Font = new Font("Arial", 8.25F);
            label3 = Add<Label>(this, "Color index / width in mm", 12, 12, 200, 13);
            label1 = Add<Label>(this, "Color:", 12, 36, 60, 17);
            picColor = Add<PictureBox>(this, "", 80, 34, 40, 20);
            picColor.BorderStyle = BorderStyle.FixedSingle;
            label2 = Add<Label>(this, "Width", 12, 62, 60, 17);
            textWidth = Add<TextBox>(this, "", 80, 59, 50, 20);
            label4 = Add<Label>(this, " mm", 240, 62, 40, 17);
            butOk = Add<Button>(this, "OK", 124, 140, 75, 23);
            butCancel = Add<Button>(this, "Cancel", 207, 140, 75, 23);
            ClientSize = new Size(296, 178);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            Text = "Pen assignment";
            ResumeLayout(false);
        }
    }
}
