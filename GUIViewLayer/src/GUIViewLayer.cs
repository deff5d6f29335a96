/*
 * Hosts a Windows Forms window built from an XML config. A constructor picks the config path,
 * optionally the file for the current UI language. On load the form validates that file and builds
 * a Config from it. It then registers the window items, wires configured actions to control events
 * through reflection, and can add an info entry to the system menu. Wired events run through
 * performAction, which gives the event arguments to the Action and runs its value step or its
 * method step. Events from outside arrive through handleEvent and are pushed to the listeners'
 * controls, while a controller set before load is initialised after the build and gets info menu
 * clicks from WndProc.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;

using de.mirinia.quaberen.mobile.silverline2.presentation.gui.process_layer;
using de.mirinia.quaberen.mobile.silverline2.presentation.Diagnostics;

namespace de.mirinia.quaberen.mobile.silverline2.presentation.gui.view_layer
{
    public class GUIViewLayer : Form
    {
        /// <summary>
        /// Win32 system-command message id; WndProc filters on it to catch clicks on the inserted
        /// info menu entry.
        /// </summary>
        public const int WM_SYSCOMMAND = 0x112;
        /// <summary>
        /// Menu flags: with MF_BYPOSITION the position argument is a zero-based index, MF_SEPARATOR
        /// inserts a divider, and MF_STRING (zero) is the plain text item.
        /// </summary>
        public const int MF_SEPARATOR = 0x800;
        public const int MF_BYPOSITION = 0x400;
        public const int MF_STRING = 0x0;
        /// <summary>
        /// Command id given to the inserted info entry; WndProc compares the WM_SYSCOMMAND wParam
        /// with it.
        /// </summary>
        public const int IDM_INFO = 1000;

        /// <summary>
        /// Parsed configuration; it stays null until initialize runs, so the accessors and
        /// handleEvent need the form loaded or the resources-only constructor to have succeeded.
        /// </summary>
        private Config cfg;
        private String configfile;
        private ControllerBase m_controller;
        public System.ComponentModel.IContainer components;

        [DllImport("user32.dll")]
        private static extern IntPtr GetSystemMenu(IntPtr hWnd, bool bRevert);
        [DllImport("user32.dll")]
        private static extern bool InsertMenu(IntPtr hMenu, Int32 wPosition, Int32 wFlags, Int32 wIDNewItem, string lpNewItem);
        [DllImport("user32", EntryPoint="RemoveMenu")]
        public static extern int RemoveMenu(IntPtr hMenu, int nPosition, int wFlags);

        public ControllerBase Controller
        {
            get { return this.m_controller; }
            set { this.m_controller = value; }
        }

        /// <summary>
        /// -1 means no main window id was given, so initialize calls readConfig without one.
        /// </summary>
        int toBeUsedMainWindowId = -1;

        /// <summary>
        /// Uses the path unchanged, with no language lookup.
        /// </summary>
        public GUIViewLayer(String configfile)
        {
            LogManager.configurateByFile("Diagnostics.log.config");
            LogManager.Info(this, LogMessages.Info.silverline2toolStarted(configfile));
            this.configfile = configfile;
        }

        public GUIViewLayer(String configfileBase, Boolean findRunningLanguage, int mainWindowId)
            : this(configfileBase, findRunningLanguage)
        {
            toBeUsedMainWindowId = mainWindowId;
        }

        public GUIViewLayer(String configfileBase, Boolean findRunningLanguage)
        {
            LogManager.configurateByFile("Diagnostics.log.config");
            if (findRunningLanguage)
            {
                // determine the language and use the relevant config file 
                String lang = de.mirinia.quaberen.mobile.silverline2.common.CultureInfo.CustomCultureInfo.CurrentCulture.TwoLetterISOLanguageName;
                // With base "tool" and language "de", "tool_de.xml" is used if it exists.
                // Otherwise "tool_en.xml" is chosen without checking it exists, so a missing
                // English file only shows up later as a validation failure.
                FileInfo fileToCheck = new FileInfo(configfileBase + "_" + lang + ".xml");
                if (fileToCheck.Exists)
                {
                    this.configfile = configfileBase + "_" + lang + ".xml";
                    LogManager.Debug(this, "Use the language relevant config file: " + this.configfile);
                }
                else
                {
                    this.configfile = configfileBase + "_en.xml";
                    LogManager.Debug(this, "Falling back to english config file: " + this.configfile);
                }

                LogManager.Info(this, LogMessages.Info.silverline2toolStarted(this.configfile));
            }
            else
            {
                this.configfile = configfileBase;
                LogManager.Info(this, LogMessages.Info.silverline2toolStarted(this.configfile));
            }
        }

        public GUIViewLayer(String configfileBase, Boolean findRunningLanguage, Boolean initResourcesOnly)
        {
            LogManager.configurateByFile("Diagnostics.log.config");
            if (findRunningLanguage)
            {
                String language = de.mirinia.quaberen.mobile.silverline2.common.CultureInfo.CustomCultureInfo.CurrentCulture.TwoLetterISOLanguageName;

                FileInfo fileToCheck = new FileInfo(configfileBase + "_" + language + ".xml");
                if (fileToCheck.Exists)
                {
                    this.configfile = configfileBase + "_" + language + ".xml";
                    LogManager.Debug(this, "Use the language relevant config file: " + this.configfile);
                }
                else
                {
                    this.configfile = configfileBase + "_en.xml";
                    LogManager.Debug(this, "Falling back to english config file: " + this.configfile);
                }

                LogManager.Info(this, LogMessages.Info.silverline2toolStarted(this.configfile));
            }
            else
            {
                this.configfile = configfileBase;
                LogManager.Info(this, LogMessages.Info.silverline2toolStarted(this.configfile));
            }
            if (initResourcesOnly)
            {
                // Runs during construction: it validates and reads the config but registers no
                // items, wires no actions and leaves the system menu alone. If the form is later
                // shown, OnLoad runs the full initialize and reads the file again.
                this.initialize(true);
            }
        }

        public ItemContainer getComponents()
        {
            // Returns the main window container; cfg must already be set.
            return this.cfg.mainWindow;
        }

        public IList<ItemContainer> getSubwindowComponents()
        {
            return this.cfg.subWindows;
        }

        protected override void OnLoad(EventArgs e)
        {
            // The configuration is built before base.OnLoad raises Load, so Load subscribers see
            // registered items and wired actions.
            this.initialize();
            base.OnLoad(e);
        }

        private void initialize()
        {
            // Layout stays suspended and the form hidden while items are built; both are restored
            // only on the success path.
            this.SuspendLayout();
            this.Visible = false;

            if (Validator.validate(configfile))
            {
                this.cfg = new Config();
                // The main window container's component is the form itself, assigned before
                // readConfig runs.
                this.cfg.mainWindow.component = this;
                components = new System.ComponentModel.Container();
                // A main window id from the three-argument constructor selects the readConfig
                // overload that takes it.
                if (toBeUsedMainWindowId != -1)
                {
                    this.cfg.readConfig(configfile, toBeUsedMainWindowId);
                }
                else
                {
                    this.cfg.readConfig(configfile);
                }
                // Order: main window items, then each sub window's items, then actions;
                // setupActions reaches components through action.ownerItem.
                this.cfg.mainWindow.registerItems();
                foreach (ItemContainer subWindow in this.cfg.subWindows)
                {
                    subWindow.registerItems();
                }
                this.setupActions();
                
                
                // getReferenceValue returns "" for a missing key, so an absent or empty entry
                // leaves the system menu untouched.
                String infoText = this.getReferenceValue("SystemMenuItem_Info_Text");

                if (!infoText.Equals(""))
                {
                    IntPtr hSysMenu = GetSystemMenu(this.Handle, false);
                    // Positions shift after each removal: removing index 2 moves the entry from
                    // index 4 to index 3, so this pair removes the entries first at 2 and 4. A
                    // separator then goes in at index 3 and the info text at index 4 with command
                    // id IDM_INFO.
                    RemoveMenu(hSysMenu, 2, MF_BYPOSITION);
                    RemoveMenu(hSysMenu, 3, MF_BYPOSITION);
                    InsertMenu(hSysMenu, 3, MF_SEPARATOR | MF_BYPOSITION, 0, string.Empty);
                    InsertMenu(hSysMenu, 4, MF_BYPOSITION, IDM_INFO, infoText);
                }
                // Init runs only after config, actions and menu are in place; a controller
                // assigned after load never gets Init from here.
                if (this.Controller != null)
                {
                    Controller.Init();
                }
                
                this.Visible = true;
                this.WindowState = FormWindowState.Normal;
                this.ResumeLayout ();
            }
            else
            {
                // On validation failure the user sees a message box and the form closes; nothing
                // from the config is built.
                System.Windows.Forms.MessageBox.Show("Configfile couldn't be validated.", "File loading error");
                this.Close();
            }
        }

        private void initialize(Boolean InitResourcesOnly)
        {
            // false delegates to the full build; true only validates and reads.
            if (!InitResourcesOnly)
            {
                this.initialize();
            }
            else
            {
                if (Validator.validate(configfile))
                {
                    this.cfg = new Config();
                    this.cfg.readConfig(configfile);
                }
                else
                {
                    System.Windows.Forms.MessageBox.Show("Configfile couldn't be validated.", "File loading error");
                    this.Close();
                }
            }
        }

        private void setupActions()
        {
            // Only actions flagged registerAtStartup are wired; a false result from changeAction
            // (failed validation, unknown event or unknown handler type) is ignored here.
            foreach (Action action in this.cfg.actions)
            {
                if (action.registerAtStartup)
                {
                    this.changeAction(action, true);
                }
            }
        }

        public Boolean enableEventListening()
        {
            return this.changeEventListening(true);
        }

        public Boolean disableEventListening()
        {
            return this.changeEventListening(false);
        }

        /// <summary>
        /// Item ids of the Application Button Utility's configuration (ControllerButtons reads them
        /// as ViewLayer.Names).
        /// </summary>
        public enum Names
        {
            AboutWindow = 5,
            TrayIcon = 11,
            FolderBrowseDialog = 12,
            Version = 52,
            DescriptionLabel = 110,
            _Assist_02_RadioButton_YES = 606,
            _Assist_02_Label = 652,
            _Assist_02_Label_Image = 656,
            _Assist_NoSelection_ForPanel = 740,
            _Assist_ForLabel = 741,
            _Assist_ForPanel = 750,
            _Assist_ForImage = 751,
            _Assist_01_ForPanel = 760,
            _Assist_01_Image = 761,
            _Assist_04_RadioButton_WKA = 762,
            _Assist_04_RadioButton_PFH = 763,
            _Assist_04_RadioButton_PFL = 764,
            _Assist_04_WKA_ForPanel = 770,
            _Assist_04_WKA_ForImage = 771,
            _Assist_04_PFH_ForPanel = 780,
            _Assist_04_PFH_ForImage = 781,
            _Assist_04_PFH_TextBox_Path = 782,
            _Assist_04_PFH_TextBox_WD = 783,
            _Assist_04_PFH_TextBox_Parameter = 784,
            Tooltip_Picture = 785,
            _Assist_ForTooltip_picture_WorkingDir = 786,
            _Assist_ForTooltip_picture_Parameter = 787,
            _Assist_04_PFL_ForPanel = 790,
            _Assist_04_PFL_ForImage = 791,
            _Assist_04_PFL_TextBox_Path = 792,
            _Assist_04_PFL_TextBox_WD = 793,
            _Assist_04_PFL_TextBox_Parameter = 794,
            _Assist_04_MODELESS_ForPanel = 800,
            _Assist_04_MODELESS_ForImage = 801,
            _Assist_04_MODELESS_ForPanel_SecurityButton_Profile_A_RadioButton = 802,
            _Assist_04_MODELESS_ForPanel_MobilityButton = 810,
            _Assist_04_MODELESS_ForImage_MobilityButton = 811,
            _Assist_04_MODELESS_ForPanel_MobilityButton_Profile_A_RadioButton = 812,
            _Assist_04_RADIOBUTTON_ForPanel = 820,
            _Assist_04_RADIOBUTTON_ForImage = 821,
            _Assist_04_MODELESS_ForPanel_InfoButton_Profile_A_RadioButton = 822,
            _Assist_04_CHECKBOX_ForPanel = 830,
            _Assist_04_CHECKBOX_ForImage = 831,
            _Assist_04_MODELESS_ForPanel_EcoButton_Profile_A_RadioButton = 832,
            _Assist_04_MODELESS_ForPanel_WirelessButton = 840,
            _Assist_04_MODELESS_ForImage_WirelessButton = 841,
            _Assist_04_MODELESS_ForPanel_WirelessButton_Profile_C_RadioButton = 842,
            _Assist_03_ForPanel = 850,
            ExpertSecurityButtonView = 901,
            ExpertInfoButtonView = 903,
            ExpertEcoButtonView = 904,
            ExpertWirelessButtonView = 905,
            _SYSTEM_RADIOBUTTON = 921,
            _PROGRAM_RADIOBUTTON = 922,
            _MODELESS_RADIOBUTTON = 923
        }

        public String[] getButtonNames(Boolean showNames)
        {
            if (showNames)
            {
                // Both arrays have five entries in the same order, so one index names the same
                // button in display form or generic form.
                return new String[] { "Eco Button", "Mobility Center Button", "Wireless Switch", "Security Button", "Info Button" };

            }
            return new String[] { "Button1", "Button2", "Button3", "Button4", "Button5" };

        }

        public String getReferenceValue(String key)
        {
            // A missing key yields "" rather than an exception; callers treat "" as not
            // configured.
            if (this.cfg.referenceValues.ContainsKey(key))
            {
                return this.cfg.referenceValues[key];
            }
            return "";
        }

        public Item getItemById(int id)
        {
            // Returns null for an unknown id.
            if (this.cfg.items.ContainsKey(id))
            {
                return this.cfg.items[id];
            }
            return null;
        }

        public void closeWithExitCode(Int32 exitCode)
        {           
            // Environment.ExitCode becomes the process exit code when the process ends normally,
            // so it is set before Close begins shutdown.
            Environment.ExitCode = exitCode;
            this.Close();
        }

        private Boolean changeEventListening(Boolean enabled) 
        {
            return true;
        }

        public void handleEvent(String nameOfDevice, String nameOfEvent, Object valueOfEvent)
        { 
            // The "changeds" test does not depend on the listener, so that event name updates no
            // listener at all. Any other event is formatted as device, event and value joined by
            // commas: device "Btn1", event "Pressed", value 1 gives "Btn1,Pressed,1".
            foreach (Listener listener in this.cfg.listeners)
            {
                if (!nameOfEvent.Equals("changeds") )
                {
                        // Invoke runs setProperty on the thread that owns the listener's control
                        // and blocks until it returns; the owner component must be a Control.
                        String valueOfEventAsString = nameOfDevice + "," + nameOfEvent + "," + valueOfEvent;
                    
                        // Error handling due to changed threading -> Gui threading and events follows new so far unknown thread concept
                        ((Control)listener.ownerItem.component).Invoke (new Item.setPropertyDelegate (listener.ownerItem.setProperty), new Object[]{listener.property, valueOfEventAsString, listener.handling});
                }
            }            
        }

        private Boolean changeAction(Action action, Boolean enabled)
        {
            // An action that fails its own validation is neither run nor wired.
            if (!action.validate())
            {
                return false;
            }

            // "Initial" is not a control event: the action runs once at once with a null sender
            // and empty EventArgs, and registered is left unchanged.
            if (action.invokingEvent.Equals("Initial"))
            {
                this.performAction (null, new GUIViewLayerEventArgs(action, new EventArgs()));
                return true;
            }

            // The event name comes from configuration; GetEvent returns null for an unknown name,
            // and such an action is not wired.
            EventInfo eventInfo = action.ownerItem.component.GetType().GetEvent(action.invokingEvent);
            if (eventInfo == null)
            {
                return false;
            }

            Object handler;
            // The delegate is chosen by the simple name of the event's handler type. Each lambda
            // captures this action, so the handler carries it into performAction.
            switch (eventInfo.EventHandlerType.Name)
            {
                case "MouseEventHandler":
                    handler = new MouseEventHandler((Object sender, MouseEventArgs args) =>
                    {
                        this.performAction (sender, new GUIViewLayerEventArgs(action, args));
                    });
                    break;
                case "EventHandler":
                    handler = new EventHandler((Object sender, EventArgs args) =>
                    {
                        this.performAction (sender, new GUIViewLayerEventArgs(action, args));
                    });
                    break;
                case "CancelEventHandler":
                    handler = new CancelEventHandler((Object sender, CancelEventArgs args) =>
                    {
                        this.performAction (sender, new GUIViewLayerEventArgs(action, args));
                    });
                    break;
                case "WebBrowserNavigatedExternalEventHandler":
                    handler = new HtmlComponent.WebBrowserNavigatedExternalEventHandler((Object sender, WebBrowserNavigatedEventArgs args) =>
                    {
                        this.performAction (sender, new GUIViewLayerEventArgs(action, args));
                    });
                    break;
                case "WebBrowserNavigatedInternalEventHandler":
                    handler = new HtmlComponent.WebBrowserNavigatedInternalEventHandler((Object sender, WebBrowserNavigatedEventArgs args) =>
                    {
                        this.performAction (sender, new GUIViewLayerEventArgs(action, args));
                    });
                    break;
                case "KeyPressEventHandler":
                    handler = new KeyPressEventHandler((Object sender, System.Windows.Forms.KeyPressEventArgs args) =>
                    {
                        this.performAction (sender, new GUIViewLayerEventArgs(action, args));
                    });
                    break;
                default:
                    // Any other handler type is logged and the action stays unwired.
                    LogManager.Error(this, "Handlertype " + eventInfo.EventHandlerType.ToString() + " wasn't found.");
                    return false;
            }

            if (enabled)
            {
                // Reflection subscribes through the event's add accessor, with the owner component
                // as target.
                eventInfo.GetAddMethod().Invoke(action.ownerItem.component, new Object[] { handler });
            }
            else
            {
                eventInfo.GetRemoveMethod().Invoke(action.ownerItem.component, new Object[] { handler });
            }
            // registered records the requested state once the accessor has run.
            action.registered = enabled;
            return true;
        }

        internal void performAction(Object sender, GUIViewLayerEventArgs args)
        {
            // The event arguments are stored on the action before checkCondition, so both the
            // condition and the step that follows can read them.
            Action myAction = args.action;
            myAction.performingArgs = args.args;
            if (myAction.checkCondition())
            {
                // An empty method name selects the value action, otherwise the method action runs;
                // if the condition fails nothing runs.
                if (myAction.method == String.Empty)
                {
                    args.action.performValueAction();
                }
                else
                {
                    args.action.performMethodAction();
                }
            }
        }

        protected override void Dispose(bool disposing)
        {
            // Every Dispose call hides the form and logs the same "User closing." reason, whatever
            // the cause, before base disposal.
            this.Visible = false;
            LogManager.Info(this, LogMessages.Info.silverline2toolsClosed("User closing."));
            base.Dispose(disposing);
        }

        protected override void WndProc(ref System.Windows.Forms.Message m)
        {
            // Only the info entry's command is consumed: it reaches the controller if one is set
            // and never goes to base. Every other message, including other system commands, goes
            // to base.WndProc.
            if (m.Msg == WM_SYSCOMMAND)
            {
                int menuItemId = m.WParam.ToInt32();                
                if (menuItemId == IDM_INFO)
                {
                    if (this.m_controller != null)
                    {
                        this.m_controller.SystemInfoMenu_Clicked();
                    }
                }
                else
                {
                    base.WndProc(ref m);
                }
            }
            else
            {
                base.WndProc(ref m);
            }
        }
    }
}
