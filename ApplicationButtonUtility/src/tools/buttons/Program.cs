/*
 * Starts the button tool as a single instance per tool name. The tool name comes from the German
 * config file next to the executable. It serves both as the name of a system mutex and as the
 * window title to look for. A second copy brings the running copy's window forward and exits. The
 * first copy builds the view, the process layer and the button controller, links the controller
 * into the view, and runs the view as the main form.
 */
using System;
using System.Threading;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Reflection;
using System.IO;
using de.mirinia.quaberen.mobile.silverline2.presentation.gui.process_layer;
using de.mirinia.quaberen.mobile.silverline2.presentation.gui.view_layer;

namespace de.mirinia.quaberen.mobile.silverline2.presentation.tools.buttons
{
    /// <summary>
    /// Entry point of the Application Button Utility: one running copy per tool name.
    /// </summary>
    static class Program
    {
        /// <summary>
        /// The static field keeps the mutex referenced for the whole life of the process.
        /// </summary>
        private static Mutex mutex;
        [DllImport("user32", SetLastError = true)]
        private static extern Int32 SetForegroundWindow(IntPtr hwnd);

        [DllImport("user32.dll")]
        public static extern int FindWindow(string strclassName, string strWindowName);

        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        public static extern bool ShowWindow(IntPtr hWnd, short State);

        [STAThread]
        static void Main(string[] argv)
        {
            bool createdNewMutex;
            string file = "ConfigDefault";
            string path = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + "\\";
            string toolName = Config.getToolnameFromFile(path + file + "_de.xml");

            mutex = new Mutex(true, toolName, out createdNewMutex);
            if (!createdNewMutex)
            {
                // Finds a top-level window whose title equals the tool name, so the main form's
                // caption must match it.
                IntPtr hWnd = new IntPtr(FindWindow(null, toolName));
                if (hWnd != IntPtr.Zero)
                {
                    ShowWindow(hWnd, 1);
                    SetForegroundWindow(hWnd);
                }
                return;
            }

            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            // The view takes the config path without the "_de.xml" suffix.
            GUIViewLayer v_viewLayer = new GUIViewLayer(path + file, true);
            ProcessLayer v_processLayer = new ProcessLayer(toolName);
            ControllerButtons v_controller = new ControllerButtons(v_viewLayer, v_processLayer);
            v_viewLayer.Controller = v_controller;

            Application.Run(v_viewLayer);
        }
    }
}
