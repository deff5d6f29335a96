/*
 * Connects a G-sensor settings window to its process layer. Init subscribes to the sensor set's
 * events, opens its event channel, hooks the form's closing and resize events, loads the four
 * state texts, and builds the tray menu. After that, tray menu clicks close the window, restore it
 * or open the info dialog. The two settings methods send a factory reset or a trackbar level to
 * the sensor set and report the outcome as a text and an image, and each process-layer event is
 * shown as a tray balloon. Init has to run before GSensor_SetGSensorSettingValue, because that
 * method reads the state texts Init fills.
 */
namespace de.mirinia.quaberen.mobile.silverline2.presentation.gui.view_layer {
    using System;
    using System.Reflection;
    using System.IO;
    using System.Windows.Forms;
    using System.Drawing;
    using de.mirinia.quaberen.mobile.silverline2.presentation.Diagnostics;
    using de.mirinia.quaberen.mobile.silverline2.presentation.gui.process_layer;
    using de.mirinia.quaberen.mobile.silverline2.presentation.gui.view_layer;


    /// <summary>
    /// Class implement all functionality of the controller part of the tool.
    /// It derivates from the controller base class and inherits all methods from this.
    /// All methods for Events and other are in this file implemented.
    /// </summary>
    public class ControllerGSensor : ControllerBase {
        //Private fields~
        //<summary>
        //helping fields to read current g-sensor state texts out of the interface-file
        //</summary>
        //\cond DOXY_SUPPRESS

        private string off;
        /// <summary>
        /// Together with off, these hold the texts for trackbar positions 0 to 3; they stay null
        /// until Init reads them from the reference values.
        /// </summary>
        private string low;
        private string middle;
        private string high;

        //\endcond DOXY_SUPPRESS


        
        //Public methods

        /// <summary>
        /// constructor
        /// </summary>
        /// <param name="viewLayer">viewlayer object</param>
        /// <param name="processLayer">processlayer object</param>
        public ControllerGSensor(GUIViewLayer viewLayer, ProcessLayer processLayer)
            : base(viewLayer, processLayer) {
            // Hands the base class a reference to this concrete controller object.
            this.DerivedInstance = this;
        }

        /// <summary>
        /// Interface method, commonly aggregated by the main program. Here is it originally implemented.
        /// </summary>
        public override void Init() {
            //<summary>
            //setting the receiver method for process events
            //</summary>
            //\cond DOXY_SUPPRESS

            ((GSensorSet)(this.ProcessLayer.ConcreteSet)).SetEvent +=
                new GSensorSet.SetEventHandler(this.ProcessLayerEventHandler);
            // The handler is attached before the channel is opened, so events raised as soon as
            // the channel opens already reach ProcessLayerEventHandler.
            bool eventChannelOpened = ((GSensorSet)(this.ProcessLayer.ConcreteSet)).setEventChannelState(true);
            if (!eventChannelOpened) {
                // A failed open is only logged; Init carries on and still sets up the rest of the
                // window and the tray menu.
                LogManager.Error(this, "Event channel could not be opened!");
            }

            //\endcond DOXY_SUPPRESS

            this.ViewLayer.FormClosing += new FormClosingEventHandler(ViewLayerClosing);
            this.ViewLayer.Resize += new System.EventHandler(ViewLayer_Resize);

            // Read once here and reused on every GSensor_SetGSensorSettingValue call; if Init has
            // not run, they are null and the success text there ends without a state name.
            this.off = base.getReferenceValue("CurrentStateOff");
            this.low = base.getReferenceValue("CurrentStateLow");
            this.middle = base.getReferenceValue("CurrentStateMiddle");
            this.high = base.getReferenceValue("CurrentStateHigh");


            //Info-About
            Label lblInfoAbout = base.getItemById<Label>(1014);
            if (lblInfoAbout != null) {
                lblInfoAbout.Text = Assembly.GetExecutingAssembly().GetName().Version.ToString();
            }

            //Tray Icon & menu
            NotifyIcon oNotifyIcon = base.getItemById<NotifyIcon>(11);
            // The menu is built even when no tray icon is found, but it is attached only if the
            // icon exists.
            ContextMenuStrip oContextMenu = new ContextMenuStrip();
            ToolStripMenuItem oMenuItemClose = new ToolStripMenuItem();
            oMenuItemClose.Text = base.getReferenceValue("TrayMenuItem_ItemClose");
            oMenuItemClose.Click += new System.EventHandler(CloseMenuClicked);

            ToolStripMenuItem oMenuItemStartConfig = new ToolStripMenuItem();
            oMenuItemStartConfig.Text = base.getReferenceValue("TrayMenuItem_ItemConfig");
            oMenuItemStartConfig.Click += new System.EventHandler(StartConfigMenuClicked);

            ToolStripMenuItem oMenuItemInfo = new ToolStripMenuItem();
            oMenuItemInfo.Text = base.getReferenceValue("TrayMenuItem_ItemInfo");
            oMenuItemInfo.Click += new System.EventHandler(InfoMenuClicked);

            ToolStripSeparator oMenuItemSeperatorAfterInfo = new ToolStripSeparator();

            // The order of adding gives the menu Info, then Config, a separator, and Close at the
            // bottom.
            oContextMenu.Items.Add(oMenuItemInfo);
            oContextMenu.Items.Add(oMenuItemStartConfig);
            oContextMenu.Items.Add(oMenuItemSeperatorAfterInfo);
            oContextMenu.Items.Add(oMenuItemClose);

            if (oNotifyIcon != null) {
                oNotifyIcon.ContextMenuStrip = oContextMenu;
            }
        }

        /// <summary>
        /// closes the main window
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CloseMenuClicked(object sender, System.EventArgs e) {
            // Closing the form raises FormClosing, so ViewLayerClosing also hides the tray icon
            // when the window is closed through this menu item.
            this.ViewLayer.Close();
        }

        /// <summary>
        /// restores the main window and shows it in the taskbar
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void StartConfigMenuClicked(object sender, System.EventArgs e) {
            // The window state is set to Normal first, so a minimized window is restored before it
            // is put back in the taskbar and focused.
            this.ViewLayer.WindowState = FormWindowState.Normal;
            this.ViewLayer.ShowInTaskbar = true;

            this.ViewLayer.Focus();
        }

        private void InfoMenuClicked(object sender, System.EventArgs e) {
            SystemInfoMenu_Clicked();
        }


        private void ViewLayerClosing(object sender, FormClosingEventArgs e) {
            // Hiding the tray icon while the form closes keeps the icon from staying in the
            // notification area after exit.
            NotifyIcon oNotifyIcon = base.getItemById<NotifyIcon>(11);
            if (oNotifyIcon != null) {
                oNotifyIcon.Visible = false;
            }
        }

        private void ViewLayer_Resize(object sender, EventArgs e) {
        }

        public void GS_SetDefaultSettingsForGSensor() {
            // if radiobutton checked---> reset to default factory settings
            if (base.getItemById<RadioButton>(606).Checked) {
                if (((IGSensorSet)(this.ProcessLayer.ConcreteSet)).SetDefaultSettingsForGSensor() == true) {
                    base.getItemById<Label>(652).Text = base.getReferenceValue("DefaultSettingsSuccessText");
                    // The image file name from the reference values is resolved against the
                    // executable's folder, not the current working directory.
                    string exeFolder = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                    base.getItemById<PictureBox>(656).Image = Image.FromFile(Path.Combine(exeFolder, 
                        base.getReferenceValue("DefaultSettingsSuccessImage")));
                } else {
                    base.getItemById<Label>(652).Text = base.getReferenceValue("DefaultSettingsFailedText");
                    string exeFolder = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                    base.getItemById<PictureBox>(656).Image = Image.FromFile(Path.Combine(exeFolder, 
                        base.getReferenceValue("DefaultSettingsFailedImage")));
                }
            } else {
                base.getItemById<Label>(652).Text = base.getReferenceValue("DefaultSettingsNoNText");
                string exeFolder = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                base.getItemById<PictureBox>(656).Image = 
                    Image.FromFile(Path.Combine(exeFolder,
                    base.getReferenceValue("DefaultSettingsNoNImage")));
            }
        }

        public int GSensor_GetGSensorSettingsFromExpert() {
            // Passes true, the same flag that GSensor_SetGSensorSettingValue passes when it
            // writes, and returns the setting value exactly as the sensor set reports it.
            return ((IGSensorSet)(this.ProcessLayer.ConcreteSet)).GetGSensorSettingValue(true);
        }


        public void GSensor_SetGSensorSettingValue() {
            // The trackbar position is both the value sent to the sensor set and the index that
            // picks the state text.
            int ExpertSettingsValue = base.getItemById<TrackBar>(826).Value;
            string expertStateTxt = "";

            // Example: position 2 selects middle. A position outside 0 to 3 leaves the text empty,
            // but the value is still sent.
            switch (ExpertSettingsValue) {
                case 0: expertStateTxt = off;
                    break;
                case 1: expertStateTxt = low;
                    break;
                case 2: expertStateTxt = middle;
                    break;
                case 3: expertStateTxt = high;
                    break;
            }

            // On success the chosen state text is appended to the success text; the failure text
            // carries no state name.
            if (((IGSensorSet)(this.ProcessLayer.ConcreteSet)).SetGSensorSettingValue(ExpertSettingsValue, true) == true) {
                base.getItemById<Label>(842).Text = base.getReferenceValue("ExpertStateSuccessText") + expertStateTxt;
                string exeFolder = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                base.getItemById<PictureBox>(846).Image = Image.FromFile(Path.Combine(exeFolder, 
                    base.getReferenceValue("ExpertStateSuccessImage")));
            } else {
                base.getItemById<Label>(842).Text = base.getReferenceValue("ExpertStateFailedText");
                string exeFolder = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                base.getItemById<PictureBox>(846).Image = Image.FromFile(Path.Combine(exeFolder, 
                    base.getReferenceValue("ExpertStateFailedImage")));
            }
        }

        public override void SystemInfoMenu_Clicked() {
            Form oFormInfoBox = base.getItemById<Form>(5);
            if (oFormInfoBox != null) {

                // The main window is restored before the dialog opens, because the dialog is
                // centered on it as parent.
                ViewLayer.WindowState = FormWindowState.Normal;

                oFormInfoBox.StartPosition = FormStartPosition.CenterParent;

                // An info form that is already created is only restored and focused. Otherwise it
                // opens modally, owned by the main window, and this call blocks until the dialog
                // closes.
                if ((oFormInfoBox.WindowState == FormWindowState.Minimized) || (oFormInfoBox.Created == true)) {
                    oFormInfoBox.WindowState = FormWindowState.Normal;
                    oFormInfoBox.Focus();
                } else {
                    oFormInfoBox.ShowDialog(ViewLayer);
                }
            }
        }

        /// <summary>
        /// receiver for process layer events in the view layer
        /// realization of a interface method
        /// extensions built by customer
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="processLayerEventArg"></param>
        public override void ProcessLayerEventHandler(object sender, ProcessLayerEventArgs processLayerEventArg) {
            string nameOfDevice = processLayerEventArg.nameOfDevice;
            string nameOfEvent = processLayerEventArg.nameOfEvent;
            string valueOfEvent = processLayerEventArg.valueOfEvent;

            Item item = this.ViewLayer.getItemById(11);

            // The balloon is shown only if the item exists and its component is exactly a
            // NotifyIcon; otherwise the event is dropped without a message.
            if (((item != null) && (item.component.GetType() == typeof(NotifyIcon)))) {
                NotifyIcon trayIcon = base.getItemById<NotifyIcon>(11);
                // Example: device A, event B and value C give the text "A - B - C".
                trayIcon.BalloonTipText = nameOfDevice + " - " + nameOfEvent + " - " + valueOfEvent;
                ((NotifyIcon)(base.getItemById(11).component)).BalloonTipTitle = "ShockSensor Event detected";
                ((NotifyIcon)(item.component)).ShowBalloonTip(10);
            }
        }
    }
}
