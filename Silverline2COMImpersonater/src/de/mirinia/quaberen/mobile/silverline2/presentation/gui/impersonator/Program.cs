using System;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using de.mirinia.quaberen.mobile.silverline2.presentation.gui.view_layer;

namespace de.mirinia.quaberen.mobile.silverline2.presentation.gui.impersonator
{
    static class Program
    {
        /// <summary>
        /// The view layer loads only the texts of ConfigDefault_&lt;lang&gt;.xml beside the exe for
        /// Form1, which opens the "Impersonater" set itself.
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            string path = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + "\\";
            GUIViewLayer viewLayer = new GUIViewLayer(path + "ConfigDefault", true, true);
            Application.Run(new Form1(viewLayer));
        }
    }
}
