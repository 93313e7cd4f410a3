using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

namespace vdTests
{
    /// <summary>The Spanish dialogs of vdFormsRes open with their captions and layout (needs a display: xvfb-run).</summary>
    public class FormsResTests
    {
        /// <summary>A protected control of the host dialog the Spanish form derives from.</summary>
        static T Get<T>(Form form, string name) =>
            (T)form.GetType().BaseType.GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);

        /// <summary>Shows the form so its Load handler runs, after setting a caption that Load must replace.</summary>
        static void ShowAndClose(Form form)
        {
            form.Text = "not loaded";
            form.Show();
            Application.DoEvents();
            form.Close();
        }

        [Fact]
        public void PenAssignmentDialogIsSpanish()
        {
            using (var form = new vdFormsRes.frmPenAsigment())
            {
                ShowAndClose(form);
                Assert.Equal("Asignación de plumillas", form.Text);
                Assert.Equal(new Size(296, 178), form.ClientSize);
                var label3 = Get<Label>(form, "label3");
                Assert.Equal("Índice de color / grosor en mm", label3.Text);
                Assert.Equal(new Size(151, 13), label3.Size);
                Assert.Equal("Grosor", Get<Label>(form, "label2").Text);
                Assert.Equal("Correcto", Get<Button>(form, "butOk").Text);
                Assert.Equal("Cancelar", Get<Button>(form, "butCancel").Text);
                Assert.Equal(new Point(186, 59), Get<TextBox>(form, "textWidth").Location);
            }
        }

        [Fact]
        public void PrintManagerDialogIsSpanish()
        {
            using (var form = new vdFormsRes.frmPrintManager())
            {
                ShowAndClose(form);
                Assert.Equal("Administración de Impresión", form.Text);
                Assert.Equal(new Size(605, 610), form.ClientSize);
                Assert.Equal("Límites de la Impresión", Get<GroupBox>(form, "groupBox3").Text);
                Assert.Equal("pulgadas", Get<RadioButton>(form, "radioinches").Text);
                Assert.Equal(new Size(37, 17), Get<RadioButton>(form, "radiomm").Size);
                Assert.Equal("Copias :", Get<Label>(form, "labelCopies").Text);
                // update, print and printer selection share the bottom row, left to right, without overlap
                Rectangle update = Get<Button>(form, "butUpdate").Bounds;
                Rectangle print = Get<Button>(form, "butPrint").Bounds;
                Rectangle printer = Get<Button>(form, "butSelPrinter").Bounds;
                Assert.Equal("Actualizar previsualización", Get<Button>(form, "butUpdate").Text);
                Assert.InRange(print.Top - update.Top, -1, 1);
                Assert.InRange(printer.Top - update.Top, -1, 1);
                Assert.True(update.Right <= print.Left && print.Right <= printer.Left && printer.Right <= form.ClientSize.Width);
            }
        }
    }
}
