using System;
using System.Windows.Forms;
using de.mirinia.quaberen.mobile.silverline2.presentation.gui.view_layer;

namespace de.mirinia.quaberen.mobile.silverline2.presentation.gui.impersonator
{
    static class Program
    {
        /// <summary>
        /// Started in its own folder: the view layer loads only the texts of ConfigDefault_<lang>.xml
        /// for Form1, which opens the "Impersonater" set itself.
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            GUIViewLayer viewLayer = new GUIViewLayer("ConfigDefault", true, true);
            Application.Run(new Form1(viewLayer));
        }
    }
}
