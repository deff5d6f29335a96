/*
 * Starts the tool as a single instance. The tool name is read from the German default config file
 * in the executable's folder and used as the name of a mutex. If another copy already holds that
 * mutex, this copy brings the other copy's window forward and exits. Otherwise it builds the view
 * layer, the process layer and the controller, and runs the form's message loop.
 */
namespace de.mirinia.quaberen.mobile.silverline2.presentation.tools.gsensor {
    using System;
    using System.IO;
    using System.Reflection;
    using System.Windows.Forms;
    using System.Threading;
    using System.Runtime.InteropServices;
    using de.mirinia.quaberen.mobile.silverline2.presentation.gui.process_layer;
    using de.mirinia.quaberen.mobile.silverline2.presentation.gui.view_layer;

    static class Program {
        /// <summary>
        /// Kept in a static field so the mutex stays referenced for as long as the message loop
        /// runs.
        /// </summary>
        private static Mutex mutex;

        [DllImport("user32", SetLastError = true)]
        private static extern int SetForegroundWindow(IntPtr hwnd);

        [DllImport("user32.dll")]
        public static extern int FindWindow(string strclassName, string strWindowName);
        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        public static extern bool ShowWindow(IntPtr hWnd, short State);

        /// <summary>
        /// The entry point for the application.
        /// </summary>
        [STAThread]
        static void Main(string[] argv) {
            bool mutexCreated;

            #region " search for existing tool config file "
            // a part of config function
            String configFolder = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + @"\";
            string strDefaultConfigFileName = "ConfigDefault";
            string strSearchFile = strDefaultConfigFileName + "_" + @"de.xml";
            // The name is read from ConfigDefault_de.xml; the view layer later gets the same path
            // without the language and extension suffix.
            var toolName = Config.getToolnameFromFile(configFolder + strSearchFile);
            #endregion

            // mutexCreated is set true when this call created the mutex, so false means another
            // copy already holds it.
            mutex = new Mutex(true, toolName, out mutexCreated);

            if (mutexCreated == false) {
                // The running copy's window is found by a title equal to the tool name; if no such
                // window exists, this copy simply exits.
                int windowHandle = FindWindow(null, toolName);
                IntPtr window = new System.IntPtr(windowHandle);
                if (window != IntPtr.Zero) {
                    ShowWindow(window, 1);
                    SetForegroundWindow(window);
                }
                return;
            } else {
                Application.EnableVisualStyles();
                Application.SetCompatibleTextRenderingDefault(false);

                ////initialization of all Objetcs
                GUIViewLayer viewLayer = new GUIViewLayer(configFolder + strDefaultConfigFileName, true);
                ProcessLayer processLayer = new ProcessLayer(toolName);

                ControllerGSensor controllerEntry = new ControllerGSensor(viewLayer, processLayer);
                // The controller is assigned before Application.Run, so it is in place before the
                // form starts handling events.
                viewLayer.Controller = controllerEntry;

                Application.Run(viewLayer);
            }
        }
    }
}
