/*
 * Shows one of two modal dialogs from vdFormsRes, chosen by the first command-line argument: "pen"
 * opens frmPenAsigment and "print" opens frmPrintManager. A missing or any other argument prints
 * the usage line to standard error and returns exit code 1.
 */
using System;
using System.Windows.Forms;

namespace FormsResExample
{
    /// <summary>Shows the Spanish pen-assignment (`pen`) or print-manager (`print`) dialog.</summary>
    static class Program
    {
        [STAThread]
        static int Main(string[] args)
        {
            string which = args.Length > 0 ? args[0] : "";
            if (which != "pen" && which != "print")
            {
                Console.Error.WriteLine("usage: FormsResExample pen|print");
                return 1;
            }
            Application.EnableVisualStyles();
            // A form shown with ShowDialog is not disposed when it closes, so the using block
            // disposes it after the dialog returns.
            using (Form form = which == "pen" ? new vdFormsRes.frmPenAsigment() : (Form)new vdFormsRes.frmPrintManager())
            {
                form.ShowDialog();
            }
            return 0;
        }
    }
}
