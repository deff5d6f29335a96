/*
 * Lets only one copy of the tool run, using a named mutex whose name is the tool name read from
 * the German config file next to the executable. A second start brings the existing window to the
 * front and exits. The first start builds the view and process layers, links them through a
 * controller and runs the view's message loop.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using de.mirinia.quaberen.mobile.silverline2.presentation.gui.view_layer;
using System.Runtime.InteropServices;
using System.Threading;
using de.mirinia.quaberen.mobile.silverline2.presentation.gui.process_layer;
using System.Reflection;
using System.IO;



namespace de.mirinia.quaberen.mobile.silverline2.presentation.tools.psu
{
    static class Program
    {

        [DllImport( "user32",
               SetLastError = true )]
        private static extern int SetForegroundWindow
                                          ( IntPtr hwnd );
        [DllImport( "user32.dll" )]
        public static extern int FindWindow( string strclassName,
                                            string strWindowName );
        [DllImport( "user32.dll", CharSet = CharSet.Auto )]
        public static extern bool ShowWindow( IntPtr hWnd,
                                              short State );
        /// <summary>
        /// Kept in a static field so the mutex stays reachable for as long as the process runs.
        /// </summary>
        private static Mutex mutex;

        /// <summary>
        /// Der Haupteinstiegspunkt für die Anwendung.
        /// </summary>
        [STAThread]
        static void Main( string[] argv )
        {
            bool FirstRun;
            string configName = "ConfigDefault";
            // Ends with a backslash so file names can be appended directly, for example
            // "dir\ConfigDefault_de.xml".
            string configPath = Path.GetDirectoryName( Assembly.GetExecutingAssembly().Location ) + @"\";
            string toolName = Config.getToolnameFromFile( configPath + configName + "_de.xml" );

            // FirstRun comes back false when another process already created a mutex with this
            // name.
            mutex = new Mutex( true, toolName, out FirstRun );
            if ( ! FirstRun )
            {

                //no need to start PSU for a second time ,foreground existing process and exit this process
                int handle = FindWindow( null , toolName );
                // FindWindow returns 0 when no window has this title, which gives IntPtr.Zero and
                // skips the activation.
                IntPtr ptr = new IntPtr( handle );
                if ( ptr != IntPtr.Zero )
                {
                    // State 1 restores a minimized window before it is brought to the front.
                    ShowWindow( ptr , 1 );
                    SetForegroundWindow( ptr );
                }

                //Close this process
                return;
            }

            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault( false );

            //load config files from local path
            GUIViewLayer myView = new GUIViewLayer( configPath + configName , true );
            ProcessLayer myProzess = new ProcessLayer( toolName );

            
            ControllerPSU controller = new ControllerPSU( myView , myProzess );

            // Set after construction because the controller needs the view first, so the two refer
            // to each other.
            myView.Controller = controller;

            //run until WM_QUIT message is received
            Application.Run( myView );

        }
    }
}
