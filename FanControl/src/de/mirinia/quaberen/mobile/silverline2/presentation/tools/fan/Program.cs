/*
 * Entry point that lets only one copy of the tool run. It reads the tool name from the German
 * default config, then uses it to name a mutex and to find the running window. A second start only
 * brings the existing window forward; the first builds the view layer, process layer and
 * controller, then runs the form.
 */
using System;
using System.Threading;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Reflection;
using System.IO;
using de.mirinia.quaberen.mobile.silverline2.presentation.gui.process_layer;
using de.mirinia.quaberen.mobile.silverline2.presentation.gui.view_layer;

namespace de.mirinia.quaberen.mobile.silverline2.presentation.tools.fan
{
    static class Program
    {
        /// <summary>
        /// Kept in a static field so the mutex stays referenced while the form runs.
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

          // createdNewMutex is false when another process already holds a mutex with this tool
          // name.
          mutex = new Mutex(true, toolName, out createdNewMutex);

          if (!createdNewMutex)
          {
            // The window is found by its title, so this relies on the running window's title
            // equalling the tool name; zero means none was found.
            int windowHandle = FindWindow(null, toolName);
            IntPtr window = new
            System.IntPtr(windowHandle);
            if (window != IntPtr.Zero)
            {
              // State 1 shows the window in its normal size, restoring it if minimized.
              ShowWindow(window, 1);
              SetForegroundWindow(window);
            }
          }
          else
          {
          Application.EnableVisualStyles();
          Application.SetCompatibleTextRenderingDefault(false);

          // The view layer gets the config path without the language suffix.
          GUIViewLayer v_viewLayer = new GUIViewLayer(path + file, true);
          ProcessLayer v_processLayer = new ProcessLayer(toolName);
          ControllerFan v_controller = new ControllerFan(v_viewLayer, v_processLayer);
          // The controller is assigned only after all three objects exist, since each constructor
          // needs the others.
          v_viewLayer.Controller = v_controller;

          Application.Run(v_viewLayer);
          }
        }
    }
}
