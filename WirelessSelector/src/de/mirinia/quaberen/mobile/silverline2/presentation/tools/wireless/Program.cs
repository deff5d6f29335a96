/*
 * Runs the wireless tool as a single instance. The tool name is read from the config file with the
 * _de.xml suffix and serves both as the name of a mutex and as the window title to look for. A
 * second start finds the mutex already held, brings the running window to the front and exits. The
 * first start builds the view layer, process layer and controller, links the controller to the
 * view, and runs the form.
 */
using System;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using de.mirinia.quaberen.mobile.silverline2.presentation.gui.view_layer;
using de.mirinia.quaberen.mobile.silverline2.presentation.gui.process_layer;
using de.mirinia.quaberen.mobile.silverline2.presentation.Diagnostics;

namespace de.mirinia.quaberen.mobile.silverline2.presentation.tools.wireless
{
   static class Program
   {
      /// <summary>
      /// Held in a static field so the mutex stays reachable, and owned, for the whole run.
      /// </summary>
      static Mutex m_rMutex;

      [DllImport("user32.dll", SetLastError = true)]
      private static extern int SetForegroundWindow(IntPtr hwnd);
      [DllImport("user32.dll")]
      public static extern int FindWindow(string strclassName, string strWindowName);
      [DllImport("User32", CharSet = CharSet.Auto)]
      public static extern bool ShowWindow(IntPtr hWnd, short State);

      [STAThread]
      static void Main(string[] argv)
      {
         bool bNew;
         string strConfigName = @"ConfigDefault";
         GUIViewLayer rViewLayer;
         string strToolName;

         string strExeFilePath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + @"\";

         //Look if tool name is available in configuration file
         strToolName = Config.getToolnameFromFile(strExeFilePath + strConfigName + @"_de.xml");

         //Look if the app is already running, then show it in foreground
         m_rMutex = new Mutex(true, strToolName, out bNew);
         if (!bNew)
         {
            // A null class name makes FindWindow match by window title alone.
            int iWindowHandle = Program.FindWindow(null,strToolName);
            IntPtr pHandle = new IntPtr(iWindowHandle);
            if (pHandle != IntPtr.Zero)
            {
               // 1 shows the window normally, restoring it if it is minimized.
               Program.ShowWindow(pHandle, 1);
               SetForegroundWindow(pHandle);
            }
            return;
         }
         
         Application.EnableVisualStyles();
         Application.SetCompatibleTextRenderingDefault(false);

         //Init view layer and process layer and controller layer
         rViewLayer = new GUIViewLayer(strExeFilePath + strConfigName, true);
         ProcessLayer rProcessLayer = new ProcessLayer(strToolName);
         ControllerWireless rController = new ControllerWireless(rViewLayer, rProcessLayer);
         // The controller is assigned only after both layers exist, because its constructor needs
         // them.
         rViewLayer.Controller = rController;

         //Start application
         Application.Run(rViewLayer);
      }
   }
}
