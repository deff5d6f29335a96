/*
 * Runs as a hidden form whose only visible part is a tray icon with a context menu. The
 * constructor builds the designer controls and shows a menu item only for each helper program
 * registered under App Paths. It then opens an event channel on the "Impersonater" process-layer
 * set. Each event from the active set reaches mySet_SetEvent, which maps event and device names to
 * a text key, translates the key through the GUIViewLayer passed in, and shows the result as a
 * balloon tip. The "Show all events" item switches between the Impersonater and General sets,
 * closing one channel before opening the other.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using de.mirinia.quaberen.mobile.silverline2.presentation.gui.process_layer; // for backend access (low level)
using de.mirinia.quaberen.mobile.silverline2.presentation.gui.view_layer;    // for backend access (high level)
using de.mirinia.quaberen.mobile.silverline2.presentation.Diagnostics;

namespace de.mirinia.quaberen.mobile.silverline2.presentation.gui.impersonator
{
    /// <summary>
    /// Tray form that turns process-layer events into balloon tips and starts helper programs from
    /// its context menu.
    /// </summary>
    public class Form1 : Form
    {
        /// <summary>
        /// Device identifiers as the process layer reports them in nameOfDevice. mySet_SetEvent
        /// matches POINTING_DEVICE, TOUCHPAD_DEVICE and WEBCAM_DEVICE with ==, an ordinal,
        /// case-sensitive comparison, so the text must match exactly.
        /// </summary>
        private const string LAN_DEVICE = "LAN 1";
        private const string MODEM_DEVICE = "Modem 1";
        private const string FIREWIRE_DEVICE = "Fire Wire 1";
        private const string WEBCAM_DEVICE = "WebCam 1";
        private const string PCCARD_DEVICE = "PCMCIA Slot 1";
        private const string CDDVD_DEVICE = "DriveBay 1";
        private const string POINTING_DEVICE = "PointingStick 1";
        private const string TOUCHPAD_DEVICE = "Touchpad 1";
        private const string MONITOR_DEVICE = "Monitor 1";
        private const string MONITOR_DEVICE1 = "Monitor 1";
        private const string MONITOR_DEVICE2 = "Monitor 2";
        private const string WLAN_DEVICE = "WLAN 1";
        private const string BLUETOOTH_DEVICE = "Bluetooth 1";
        private const string UMTS_DEVICE = "UMTS 1";

        // Wireless-Selector
        const string COMMAND_VALUE_WIRELESS_SELECTOR = "WirelessSelector.exe";
        /// <summary>
        /// An empty Arguments string passes no command-line arguments. An empty WorkingDirectory
        /// lets the started program use this process's current directory. The same holds for each
        /// triplet below.
        /// </summary>
        const string PARAMETER_VALUE_WIRELESS_SELECTOR = "";
        const string WORKINGDIR_VALUE_WIRELESS_SELECTOR = "";

        // Powersaving
        const string COMMAND_VALUE_POWERSAVING_UTILITY = "PowerSavingUtility.exe";
        const string PARAMETER_VALUE_POWERSAVING_UTILITY = "";
        const string WORKINGDIR_VALUE_POWERSAVING_UTILITY = "";

        // Shock-Sensor-Settings
        const string COMMAND_VALUE_SHOCKSENSOR_UTILITY = "ShockSensorUtility.exe";
        const string PARAMETER_VALUE_SHOCKSENSOR_UTILITY = "";
        const string WORKINGDIR_VALUE_SHOCKSENSOR_UTILITY = "";

        // Fan-Control
        const string COMMAND_VALUE_FAN_CONTROL = "FanControl.exe";
        const string PARAMETER_VALUE_FAN_CONTROL = "";
        const string WORKINGDIR_VALUE_FAN_CONTROL = "";
        
        // Application-Button Settings
        const string COMMAND_VALUE_APPLICATIONBUTTON_UTILITY = "ApplicationButtonUtility.exe";
        const string PARAMETER_VALUE_APPLICATIONBUTTON_UTILITY = "";
        const string WORKINGDIR_VALUE_APPLICATIONBUTTON_UTILITY = "";

        /// <summary>
        /// Container that owns notifyIcon1 and contextMenuStrip1, since both are constructed with
        /// it; Dispose releases them through it.
        /// </summary>
        private System.ComponentModel.IContainer components;
        private NotifyIcon notifyIcon1;
        private ContextMenuStrip contextMenuStrip1;
        private ToolStripMenuItem toolStripMenuItemExit;
        private ToolStripMenuItem toolStripMenuItemShowAllEvents;
        private ToolStripMenuItem toolStripMenuItemPowerSavingUtility;
        private ToolStripMenuItem toolStripMenuItemGSensor;
        private ToolStripMenuItem toolStripMenuItemFan;
        
        private ToolStripMenuItem toolStripMenuItemApplicationButtons;
        private ToolStripMenuItem toolStripMenuItemWireless;


        /// <summary>
        /// Set from the "General" process layer; it is assigned only when "Show all events" is
        /// checked.
        /// </summary>
        private GeneralSet myGeneralSet;
        /// <summary>
        /// Set from the "Impersonater" process layer; it is assigned in the constructor and again
        /// each time "Show all events" is unchecked.
        /// </summary>
        private ImpersonaterSet myImpersonaterSet;
        /// <summary>
        /// The most recently created process layer; each toggle of "Show all events" replaces it,
        /// so it belongs to whichever set is active.
        /// </summary>
        private ProcessLayer pl;
        /// <summary>
        /// Translates text keys into the strings shown in balloon tips; mySet_SetEvent calls it for
        /// every event.
        /// </summary>
        private GUIViewLayer vl;

        /// <summary>
        /// When disposing is true, disposing the container removes the tray icon and its menu along
        /// with the form. A finalizer call (false) leaves managed components alone.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Vom Windows Form-Designer generierter Code

        /// <summary>
        /// Erforderliche Methode für die Designerunterstützung.
        /// Der Inhalt der Methode darf nicht mit dem Code-Editor geändert werden.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Form1));
            this.notifyIcon1 = new System.Windows.Forms.NotifyIcon(this.components);
            this.contextMenuStrip1 = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.toolStripMenuItemExit = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItemShowAllEvents = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItemWireless = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItemPowerSavingUtility = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItemGSensor = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItemFan = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItemApplicationButtons = new System.Windows.Forms.ToolStripMenuItem();
            this.contextMenuStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // notifyIcon1
            // 
            this.notifyIcon1.BalloonTipIcon = System.Windows.Forms.ToolTipIcon.Info;
            this.notifyIcon1.BalloonTipText = "Silverline2Impersonator";
            this.notifyIcon1.BalloonTipTitle = "Silverline2Impersonator";
            this.notifyIcon1.ContextMenuStrip = this.contextMenuStrip1;
            this.notifyIcon1.Icon = ((System.Drawing.Icon)(resources.GetObject("notifyIcon1.Icon")));
            this.notifyIcon1.Text = "Pelvitia Mobile Software Suite";
            this.notifyIcon1.Visible = true;
            this.notifyIcon1.MouseUp += new System.Windows.Forms.MouseEventHandler(this.notifyIcon1_MouseUp);
            // 
            // contextMenuStrip1
            // 
            this.contextMenuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripMenuItemExit,
            this.toolStripMenuItemShowAllEvents,
            this.toolStripMenuItemWireless,
            this.toolStripMenuItemPowerSavingUtility,
            this.toolStripMenuItemGSensor,
            this.toolStripMenuItemFan,
            this.toolStripMenuItemApplicationButtons});
            this.contextMenuStrip1.Name = "contextMenuStrip1";
            this.contextMenuStrip1.Size = new System.Drawing.Size(203, 158);
            this.contextMenuStrip1.MouseLeave += new System.EventHandler(this.contextMenuStrip1_MouseLeave);
            // 
            // toolStripMenuItemExit
            // 
            this.toolStripMenuItemExit.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.toolStripMenuItemExit.Name = "toolStripMenuItemExit";
            this.toolStripMenuItemExit.ShowShortcutKeys = false;
            this.toolStripMenuItemExit.Size = new System.Drawing.Size(202, 22);
            this.toolStripMenuItemExit.Text = "Exit";
            this.toolStripMenuItemExit.Click += new System.EventHandler(this.toolStripMenuItemExit_Click);
            // 
            // toolStripMenuItemShowAllEvents
            // 
            this.toolStripMenuItemShowAllEvents.CheckOnClick = true;
            this.toolStripMenuItemShowAllEvents.Name = "toolStripMenuItemShowAllEvents";
            this.toolStripMenuItemShowAllEvents.Size = new System.Drawing.Size(202, 22);
            this.toolStripMenuItemShowAllEvents.Text = "Show all events";
            this.toolStripMenuItemShowAllEvents.TextImageRelation = System.Windows.Forms.TextImageRelation.Overlay;
            this.toolStripMenuItemShowAllEvents.Click += new System.EventHandler(this.toolStripMenuItemShowAllEvents_Click);
            // 
            // toolStripMenuItemWireless
            // 
            this.toolStripMenuItemWireless.Image = ((System.Drawing.Image)(resources.GetObject("toolStripMenuItemWireless.Image")));
            this.toolStripMenuItemWireless.Name = "toolStripMenuItemWireless";
            this.toolStripMenuItemWireless.Size = new System.Drawing.Size(202, 22);
            this.toolStripMenuItemWireless.Text = "Wireless Selector";
            this.toolStripMenuItemWireless.Click += new System.EventHandler(this.toolStripMenuItemWireless_Click);
            // 
            // toolStripMenuItemPowerSavingUtility
            // 
            this.toolStripMenuItemPowerSavingUtility.Image = ((System.Drawing.Image)(resources.GetObject("toolStripMenuItemPowerSavingUtility.Image")));
            this.toolStripMenuItemPowerSavingUtility.Name = "toolStripMenuItemPowerSavingUtility";
            this.toolStripMenuItemPowerSavingUtility.Size = new System.Drawing.Size(202, 22);
            this.toolStripMenuItemPowerSavingUtility.Text = "Power Saving Utility";
            this.toolStripMenuItemPowerSavingUtility.Click += new System.EventHandler(this.toolStripMenuItemPowerSavingUtility_Click);
            // 
            // toolStripMenuItemGSensor
            // 
            this.toolStripMenuItemGSensor.Image = ((System.Drawing.Image)(resources.GetObject("toolStripMenuItemGSensor.Image")));
            this.toolStripMenuItemGSensor.Name = "toolStripMenuItemGSensor";
            this.toolStripMenuItemGSensor.Size = new System.Drawing.Size(202, 22);
            this.toolStripMenuItemGSensor.Text = "Shock Sensor Utility";
            this.toolStripMenuItemGSensor.Click += new System.EventHandler(this.toolStripMenuItemGSensor_Click);
            // 
            // toolStripMenuItemFan
            // 
            this.toolStripMenuItemFan.Image = ((System.Drawing.Image)(resources.GetObject("toolStripMenuItemFan.Image")));
            this.toolStripMenuItemFan.Name = "toolStripMenuItemFan";
            this.toolStripMenuItemFan.Size = new System.Drawing.Size(202, 22);
            this.toolStripMenuItemFan.Text = "Fan Control";
            this.toolStripMenuItemFan.Click += new System.EventHandler(this.toolStripMenuItemFan_Click);
            // 
            // toolStripMenuItemApplicationButtons
            // 
            this.toolStripMenuItemApplicationButtons.Image = ((System.Drawing.Image)(resources.GetObject("toolStripMenuItemApplicationButtons.Image")));
            this.toolStripMenuItemApplicationButtons.Name = "toolStripMenuItemApplicationButtons";
            this.toolStripMenuItemApplicationButtons.Size = new System.Drawing.Size(202, 22);
            this.toolStripMenuItemApplicationButtons.Text = "Application Button Utility";
            this.toolStripMenuItemApplicationButtons.Click += new System.EventHandler(this.toolStripMenuItemApplicationButtons_Click);
            // 
            // Form1
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
            this.ClientSize = new System.Drawing.Size(0, 0);
            this.ControlBox = false;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "Form1";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.WindowsDefaultBounds;
            this.Text = "COMImpersonator";
            this.WindowState = System.Windows.Forms.FormWindowState.Minimized;
            this.Load += new System.EventHandler(this.Form1_Load);
            this.contextMenuStrip1.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        /// <summary>
        /// Order matters: controls are created first, then menu visibility is set, then the process
        /// layer is bound. If no ImpersonaterSet is available, the constructor logs, calls Close
        /// and returns before any event handler is attached.
        /// </summary>
        public Form1(GUIViewLayer vl)
        {
            
            LogManager.Debug(this, "Entering main form of COM-Impersonater ...");

            // Must run before anything below, because the visibility assignments and notifyIcon1
            // are controls this call creates.
            InitializeComponent();
            LogManager.Debug(this, "InitializeComponent() finished.");

            // Both items are hidden, so the tray menu shows only the utility items whose
            // visibility is set below.
            toolStripMenuItemExit.Visible = false;
            toolStripMenuItemShowAllEvents.Visible = false;
            // Each flag starts false, so an item stays hidden unless its own lookup finds a
            // subkey.
            bool existingAppButton = false;
            bool existingFan = false;
            bool existingGSensor = false;
            bool existingPowerSaving = false;
            bool existingWirelessSelector = false;
            // Each utility counts as installed only if it has a subkey under App Paths. That is
            // also where shell execution looks up a bare file name like those passed to
            // Process.Start below, so a visible item is one the shell can resolve. If the App
            // Paths key itself is missing, appPathsKey is null and every inner catch leaves its flag false,
            // so all utility items stay hidden.
            using (Microsoft.Win32.RegistryKey appPathsKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"Software\Microsoft\Windows\CurrentVersion\App Paths"))
            {
                try
                {
                    try
                    {
                        // OpenSubKey returns null when the subkey is absent, which leaves the flag
                        // false. The using statement accepts a null key, and any exception is
                        // caught per utility, so one failed lookup does not affect the others.
                        using (Microsoft.Win32.RegistryKey subKey = appPathsKey.OpenSubKey(COMMAND_VALUE_APPLICATIONBUTTON_UTILITY))
                        if (subKey != null)
                        {
                            existingAppButton = true;
                        }
                    }
                    catch (Exception)
                    {
                        existingAppButton = false;
                    }

                    try
                    {
                        using (Microsoft.Win32.RegistryKey subKey = appPathsKey.OpenSubKey(COMMAND_VALUE_FAN_CONTROL))
                        if (subKey != null)
                        {
                            existingFan = true;
                        }
                    }
                    catch (Exception)
                    {
                        existingFan = false;
                    }

                    try
                    {
                        using (Microsoft.Win32.RegistryKey subKey = appPathsKey.OpenSubKey(COMMAND_VALUE_SHOCKSENSOR_UTILITY))
                        if (subKey != null)
                        {
                            existingGSensor = true;
                        }
                    }
                    catch (Exception)
                    {
                        existingGSensor = false;
                    }
                    try
                    {
                        using (Microsoft.Win32.RegistryKey subKey = appPathsKey.OpenSubKey(COMMAND_VALUE_WIRELESS_SELECTOR))
                        if (subKey != null)
                        {
                            existingWirelessSelector = true;
                        }
                    }
                    catch (Exception)
                    {
                        existingWirelessSelector = false;
                    }
                    
                    try
                    {
                        using (Microsoft.Win32.RegistryKey subKey = appPathsKey.OpenSubKey(COMMAND_VALUE_POWERSAVING_UTILITY))
                        if (subKey != null)
                        {
                            existingPowerSaving = true;
                        }
                    }
                    catch (Exception)
                    {
                        existingPowerSaving = false;
                    }
                }
                catch (Exception)
                {
                    
                }
            }

                // Visibility is applied once, after all lookups. Installing a utility later
                // therefore needs a restart of this form before its item appears.
                toolStripMenuItemApplicationButtons.Visible = existingAppButton;
                toolStripMenuItemFan.Visible = existingFan;
                toolStripMenuItemGSensor.Visible = existingGSensor;
                toolStripMenuItemWireless.Visible = existingWirelessSelector;
                toolStripMenuItemPowerSavingUtility.Visible = existingPowerSaving;

            this.vl = vl;
            notifyIcon1.Text = "Pelvitia Mobile Software Suite";

            LogManager.Debug(this, "Instance of process layer (for tool impersonater) will now be created ...");
            // The name selects the kind of set; the as cast below yields null when the layer
            // supplies some other set type.
            pl = new ProcessLayer("Impersonater");
            LogManager.Debug(this, "Instance of process layer created ...");
            myImpersonaterSet = pl.ConcreteSet as ImpersonaterSet;
            if (myImpersonaterSet == null)
            {
                LogManager.Error(this, "Error in Process-Layer, no ImpersonaterSet available!");
                this.Close();
                return;
            }
            
            // Subscribing before opening the channel means events raised as soon as it opens
            // already reach mySet_SetEvent.
            myImpersonaterSet.SetEvent += new ImpersonaterSet.SetEventHandler(mySet_SetEvent);
            // A false return is only logged; the form stays in the tray but receives no events.
            if (myImpersonaterSet.setEventChannelState(true) == true)
            {
                LogManager.Debug(this, "Event channel opened!");
            }
            else
            {
                LogManager.Error(this, "Event channel could not be opened!");
            }
        }

        #region COM-Emulation
        /// <summary>
        /// Handles events from both ImpersonaterSet and GeneralSet. For example, SwitchedOn from
        /// "Touchpad 1" gives the key TouchpadSwitchedOn. SwitchedOn from "LAN 1" matches no inner
        /// branch, so BalloonTipText keeps its previous text and that text is shown again under the
        /// new title.
        /// </summary>
        private void mySet_SetEvent(object sender, ProcessLayerEventArgs processLayerEvent)
        {
            // The title is the translated generic key, the same for every event.
            notifyIcon1.BalloonTipTitle = vl.getReferenceValue("DeviceEvent occured");
            string eventName = processLayerEvent.nameOfEvent;
            // These five event names are used directly as translation keys, whatever device sent
            // them.
            if (eventName == "FreeFallDetected" || eventName == "HarddiscParked" || eventName == "HarddiscRecovered" ||
                eventName == "DevicesModeswitchFailed" || eventName == "DevicesSwitchedToEnergySavingMode")
            {
                notifyIcon1.BalloonTipText = vl.getReferenceValue(processLayerEvent.nameOfEvent);
            }
            else if(eventName == "SwitchedOn")
            {
                if (processLayerEvent.nameOfDevice == POINTING_DEVICE)
                {
                    notifyIcon1.BalloonTipText = vl.getReferenceValue("PointingStickSwitchedOn");
                }
                else if (processLayerEvent.nameOfDevice == TOUCHPAD_DEVICE)
                {
                    notifyIcon1.BalloonTipText = vl.getReferenceValue("TouchpadSwitchedOn");
                }
                else if (processLayerEvent.nameOfDevice == WEBCAM_DEVICE)
                {
                    notifyIcon1.BalloonTipText = vl.getReferenceValue("WebcamSwitchedOn");
                }
            }
            else if(eventName == "SwitchedOff")
            {
                if (processLayerEvent.nameOfDevice == POINTING_DEVICE)
                {
                    notifyIcon1.BalloonTipText = vl.getReferenceValue("PointingStickSwitchedOff");
                }
                else if (processLayerEvent.nameOfDevice == TOUCHPAD_DEVICE)
                {
                    notifyIcon1.BalloonTipText = vl.getReferenceValue("TouchpadSwitchedOff");
                }
                else if (processLayerEvent.nameOfDevice == WEBCAM_DEVICE)
                {
                    notifyIcon1.BalloonTipText = vl.getReferenceValue("WebcamSwitchedOff");
                }
            }
            else
            {
                // Any event name not listed above falls back to one generic key.
                notifyIcon1.BalloonTipText = vl.getReferenceValue("DeviceEvent");
            }
            // The timeout is in milliseconds; Windows applies its own minimum and maximum display
            // time, so the tip may stay up longer.
            notifyIcon1.ShowBalloonTip(100);
            // The device name and valueOfEvent appear only in the log, not in the balloon.
            LogManager.Debug(this, string.Format("Event from device: <{0}>", processLayerEvent.nameOfDevice));
            LogManager.Debug(this, string.Format("Eventname: <{0}>, Eventvalue: <{1}>", processLayerEvent.nameOfEvent, processLayerEvent.valueOfEvent));
        }
        #endregion COM-Emulation

        /// <summary>
        /// Closing the form runs Dispose, which removes the tray icon through components.
        /// </summary>
        private void toolStripMenuItemExit_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// CheckOnClick flips Checked before Click is raised, so Checked already holds the new
        /// state. Each branch builds a fresh ProcessLayer, closes the other set's channel, and then
        /// opens its own, so only one set delivers events at a time.
        /// </summary>
        private void toolStripMenuItemShowAllEvents_Click(object sender, EventArgs e)
        {
            if (toolStripMenuItemShowAllEvents.Checked == true)
            {
                // Replaces pl; the previous layer is no longer referenced by this form.
                pl = new ProcessLayer("General");
                myGeneralSet = pl.ConcreteSet as GeneralSet;
                if (myGeneralSet == null)
                {
                    LogManager.Error(this, "Error in Process-Layer, no ConcreteSet available!");
                    this.Close();
                    return;
                }
                // ok, a unqiue event handling machnism would be a better solution at this stage, but until now it is a working code ...
                myImpersonaterSet.setEventChannelState(false);
                // On failure, an untranslated error balloon is shown and the method returns before
                // subscribing, so no events arrive until the next toggle.
                if (myGeneralSet.setEventChannelState(true) == false)
                {
                    notifyIcon1.BalloonTipTitle = "Error";
                    notifyIcon1.BalloonTipText = "Event registration for device class (ALL) NOT successfull";
                    notifyIcon1.ShowBalloonTip(100);
                    return;
                }
                // Unlike in the constructor, the handler is attached only after the channel opened
                // successfully.
                myGeneralSet.SetEvent += new GeneralSet.SetEventHandler(mySet_SetEvent);
            }
            else
            {
                pl = new ProcessLayer("Impersonater");
                myImpersonaterSet = pl.ConcreteSet as ImpersonaterSet;
                if (myImpersonaterSet == null)
                {
                    LogManager.Error(this, "Error in Process-Layer, no ConcreteSet available!");
                    this.Close();
                    return;
                }
                // ok, a unqiue event handling machnism would be a better solution at this stage, but until now it is a working code ...
                myGeneralSet.setEventChannelState(false);
                if (myImpersonaterSet.setEventChannelState(true) == false)
                {
                    notifyIcon1.BalloonTipTitle = "Error";
                    notifyIcon1.BalloonTipText = "Event registration for device class IMPERSONATER NOT successfull";
                    notifyIcon1.ShowBalloonTip(100);
                    return;
                }
                myImpersonaterSet.SetEvent += new ImpersonaterSet.SetEventHandler(mySet_SetEvent);
            }
        }

        /* AddIn-UI */
        private void toolStripMenuItemApplicationButtons_Click(object sender, EventArgs e)
        {
            // Starts the program by its bare file name, which the shell resolves through App
            // Paths. Dispose only releases this Process object; the started program keeps running.
            System.Diagnostics.Process myProcess = new System.Diagnostics.Process();
            myProcess.StartInfo.FileName = COMMAND_VALUE_APPLICATIONBUTTON_UTILITY;
            myProcess.StartInfo.Arguments = PARAMETER_VALUE_APPLICATIONBUTTON_UTILITY;
            myProcess.StartInfo.WorkingDirectory = WORKINGDIR_VALUE_APPLICATIONBUTTON_UTILITY;
            myProcess.Start();
            myProcess.Dispose();
        }

        private void toolStripMenuItemFan_Click(object sender, EventArgs e)
        {
            // Same launch pattern as the application button item, for the fan control program.
            System.Diagnostics.Process myProcess = new System.Diagnostics.Process();
            myProcess.StartInfo.FileName = COMMAND_VALUE_FAN_CONTROL;
            myProcess.StartInfo.Arguments = PARAMETER_VALUE_FAN_CONTROL;
            myProcess.StartInfo.WorkingDirectory = WORKINGDIR_VALUE_FAN_CONTROL;
            myProcess.Start();
            myProcess.Dispose();
        }

        private void toolStripMenuItemGSensor_Click(object sender, EventArgs e)
        {
            // Same launch pattern, for the shock sensor program.
            System.Diagnostics.Process myProcess = new System.Diagnostics.Process();
            myProcess.StartInfo.FileName = COMMAND_VALUE_SHOCKSENSOR_UTILITY;
            myProcess.StartInfo.Arguments = PARAMETER_VALUE_SHOCKSENSOR_UTILITY;
            myProcess.StartInfo.WorkingDirectory = WORKINGDIR_VALUE_SHOCKSENSOR_UTILITY;
            myProcess.Start();
            myProcess.Dispose();
        }

        private void toolStripMenuItemPowerSavingUtility_Click(object sender, EventArgs e)
        {
            // Same launch pattern, for the power saving program.
            System.Diagnostics.Process myProcess = new System.Diagnostics.Process();
            myProcess.StartInfo.FileName = COMMAND_VALUE_POWERSAVING_UTILITY;
            myProcess.StartInfo.Arguments = PARAMETER_VALUE_POWERSAVING_UTILITY;
            myProcess.StartInfo.WorkingDirectory = WORKINGDIR_VALUE_POWERSAVING_UTILITY;
            myProcess.Start();
            myProcess.Dispose();
        }

        private void toolStripMenuItemWireless_Click(object sender, EventArgs e)
        {
            // Same launch pattern, for the wireless selector program.
            System.Diagnostics.Process myProcess = new System.Diagnostics.Process();
            myProcess.StartInfo.FileName = COMMAND_VALUE_WIRELESS_SELECTOR;
            myProcess.StartInfo.Arguments = PARAMETER_VALUE_WIRELESS_SELECTOR;
            myProcess.StartInfo.WorkingDirectory = WORKINGDIR_VALUE_WIRELESS_SELECTOR;
            myProcess.Start();
            myProcess.Dispose();
        }

        private void contextMenuStrip1_MouseLeave(object sender, EventArgs e)
        {
            // Closes the menu as soon as the pointer leaves it, so it does not linger after the
            // user moves away.
            this.contextMenuStrip1.Close();
        }

        private void notifyIcon1_MouseUp(object sender, MouseEventArgs e)
        {
            // Only a right-button release opens the menu; left clicks on the icon do nothing here.
            if (e.Button == MouseButtons.Right)
            {
                this.contextMenuStrip1.Show();
            }
        }

        /// <summary>
        /// The form has zero client size, no border, starts minimized and is kept out of the
        /// taskbar. Hiding it on Load leaves the tray icon as its only visible part.
        /// </summary>
        private void Form1_Load(object sender, EventArgs e)
        {
            this.Hide();
            this.notifyIcon1.Visible = true;
        }
    }
}
