// Stand-in of the CAD host: the print-manager dialog, plain, with the controls its localized subclasses touch. Not the host itself; see README.
namespace VectorDraw.Professional.Dialogs
{
    using System.Drawing;
    using System.Windows.Forms;
    using static DialogLayout;

    /// <summary>Print area, scale, margins, orientation, paper and preview. Plain layout, English captions, nothing behind the buttons.</summary>
    public partial class frmPrintManager : Form
    {
        protected GroupBox groupPrintArea, groupBox1, groupScale, groupBox2, groupBox3, groupBox4, groupBox5;
        protected RadioButton radioExtends, radioWindow, radioPortrait, radioLand, radiomm, radioinches, radioPreview, radioPreview1;
        protected CheckBox checkBnW, checkGrayScale, checkAsBitmap, chkIgnoreGradientBG, checkFit, checkCustom;
        protected TextBox textPunits, textDunits, textMarTop, textMarLeft;
        protected Label label1, label2, label3, label4, label5, label6, labelCopies;
        protected Button butPick, butPen, butUpsideDown, button1, butUpdate, butPrint, butSelPrinter, butExit;
        protected NumericUpDown textCopies;
        protected PictureBox picPreview;

        public frmPrintManager()
        {
            SuspendLayout();
            Font = new Font("Arial", 8.25F);
            groupPrintArea = Add<GroupBox>(this, "Print area", 8, 8, 236, 58);
            radioExtends = Add<RadioButton>(groupPrintArea, "Extents", 6, 14, 90, 17);
            radioWindow = Add<RadioButton>(groupPrintArea, "Window", 6, 33, 90, 17);
            butPick = Add<Button>(groupPrintArea, "Pick", 134, 16, 75, 23);

            groupBox1 = Add<GroupBox>(this, "Display options", 8, 70, 236, 84);
            checkBnW = Add<CheckBox>(groupBox1, "Black and white", 2, 17, 110, 17);
            checkGrayScale = Add<CheckBox>(groupBox1, "Gray scale", 2, 37, 90, 17);
            checkAsBitmap = Add<CheckBox>(groupBox1, "As bitmap", 141, 37, 89, 17);
            butPen = Add<Button>(groupBox1, "Pens", 141, 13, 89, 23);
            chkIgnoreGradientBG = Add<CheckBox>(groupBox1, "Ignore gradient background", 6, 61, 194, 17);

            groupScale = Add<GroupBox>(this, "Scale", 8, 158, 236, 90);
            label1 = Add<Label>(groupScale, "Printed units:", 6, 16, 94, 13);
            textPunits = Add<TextBox>(groupScale, "", 106, 13, 80, 20);
            label2 = Add<Label>(groupScale, "Drawing units:", 6, 42, 94, 13);
            textDunits = Add<TextBox>(groupScale, "", 106, 39, 80, 20);
            checkFit = Add<CheckBox>(groupScale, "Scale to fit", 6, 65, 100, 17);

            groupBox3 = Add<GroupBox>(this, "Print margins", 8, 252, 236, 135);
            radiomm = Add<RadioButton>(groupBox3, "mm", 17, 18, 45, 17);
            radioinches = Add<RadioButton>(groupBox3, "inches", 75, 18, 60, 17);
            label3 = Add<Label>(groupBox3, "Top:", 17, 43, 50, 17);
            textMarTop = Add<TextBox>(groupBox3, "", 75, 42, 50, 20);
            label5 = Add<Label>(groupBox3, "Bottom:", 130, 43, 48, 17);
            label4 = Add<Label>(groupBox3, "Left:", 5, 80, 60, 17);
            textMarLeft = Add<TextBox>(groupBox3, "", 75, 79, 50, 20);
            label6 = Add<Label>(groupBox3, "Right:", 131, 79, 50, 17);
            button1 = Add<Button>(groupBox3, "Center on paper", 113, 105, 113, 23);

            groupBox4 = Add<GroupBox>(this, "Preview options", 8, 391, 180, 33);
            radioPreview = Add<RadioButton>(groupBox4, "Partial", 6, 13, 70, 17);
            radioPreview1 = Add<RadioButton>(groupBox4, "Full", 87, 13, 60, 17);

            groupBox2 = Add<GroupBox>(this, "Orientation", 250, 8, 170, 70);
            radioPortrait = Add<RadioButton>(groupBox2, "Portrait", 8, 18, 70, 17);
            radioLand = Add<RadioButton>(groupBox2, "Landscape", 8, 40, 80, 17);
            butUpsideDown = Add<Button>(groupBox2, "Upside down", 90, 28, 75, 23);

            groupBox5 = Add<GroupBox>(this, "Paper", 426, 8, 171, 70);
            checkCustom = Add<CheckBox>(groupBox5, "Custom", 8, 18, 70, 17);

            labelCopies = Add<Label>(this, "Copies:", 379, 199, 45, 13);
            textCopies = Add<NumericUpDown>(this, "", 430, 196, 50, 20);
            picPreview = Add<PictureBox>(this, "", 250, 225, 347, 345);
            picPreview.BorderStyle = BorderStyle.FixedSingle;

            butUpdate = Add<Button>(this, "Update preview", 180, 578, 141, 25);
            butPrint = Add<Button>(this, "Print", 329, 578, 68, 25);
            butSelPrinter = Add<Button>(this, "Select printer", 403, 578, 120, 25);
            butExit = Add<Button>(this, "Exit", 529, 578, 68, 25);
            ClientSize = new Size(605, 610);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            Text = "Print manager";
            ResumeLayout(false);
        }
    }
}
