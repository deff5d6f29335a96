/*
 * Connects the fan tool's window to its process layer. Init subscribes to the fan set's events,
 * opens their event channel, loads the five level labels and the tray menu texts from reference
 * values, shows the assembly version and attaches a tray context menu. The assistant and expert
 * paths each turn controls into a level from 0 to 4 and pass it to SetFanSettingValue. They then
 * show a success text ending in that level's label, or a failure text, with an image loaded from
 * the program's directory. Init should run before either path, or the labels keep their built-in
 * texts.
 */
using System;
using System.Drawing;
using System.IO;
using System.Reflection;
using de.mirinia.quaberen.mobile.silverline2.presentation.Diagnostics;
using de.mirinia.quaberen.mobile.silverline2.presentation.gui.process_layer;

namespace de.mirinia.quaberen.mobile.silverline2.presentation.gui.view_layer
{
		/// <summary>
		/// Controller class for the fan tool
		/// </summary>
		public class ControllerFan : ControllerBase
		{
            /// <summary>
            /// The five level labels, chosen by level 0 to 4 in the setting methods' switches;
            /// these initial texts stay only until Init replaces them with reference values.
            /// </summary>
            private string leise = "Leise";
            private string leisebalance = "Leise Ausgeglichen";
            private string balance = "Ausgeglichen";
            private string performancebalance = "Leistung Ausgeglichen";
            private string performance = "Leistung";

            public ControllerFan(GUIViewLayer p_viewLayer, ProcessLayer p_processLayer)
            : base(p_viewLayer, p_processLayer)
            {
                // Hands the base class a reference to this concrete controller.
                this.DerivedInstance = this;
            }

            /// <summary>
            /// Wires the process layer and the window together; called after construction, since
            /// the constructor only stores the two layers.
            /// </summary>
            public override void Init()
            {

                ((FanSet)this.ProcessLayer.ConcreteSet).SetEvent += new FanSet.SetEventHandler(this.ProcessLayerEventHandler);
                //Open event channel
                bool v_eventChannelOpened = ((FanSet)this.ProcessLayer.ConcreteSet).setEventChannelState(true);
                // A failed channel open is only logged; Init carries on, so the tray menu and
                // labels are still built, but no process layer events may arrive.
                if (!v_eventChannelOpened)
                {
                    LogManager.Error(this, "Event channel could not be opened!");
                }


                // On closing, the tray icon is hidden so none is left behind after exit.
                ViewLayer.FormClosing += new System.Windows.Forms.FormClosingEventHandler(ViewLayerClosing);
                ViewLayer.Resize += new System.EventHandler(ViewLayer_Resize);
                     
                // Replaces the built-in level texts; every result message built later appends one
                // of these.
                this.leise = this.getReferenceValue("silent");
                this.leisebalance = this.getReferenceValue("silentbalance");
                this.balance = this.getReferenceValue("balance");
                this.performancebalance = this.getReferenceValue("performancebalance");
                this.performance = this.getReferenceValue("performance");

                // Set the version number. It should always be set to the current version number.
                System.Windows.Forms.Label versionNumberLabel = getItemById<System.Windows.Forms.Label>(ViewItemIDs.IDAssistenEnd_VersionNumber_Label);
                if (versionNumberLabel != null)
                {
                    versionNumberLabel.Text = Assembly.GetExecutingAssembly().GetName().Version.ToString();
                }

                // Manueller Aufbau des Kontextmenüs
                System.Windows.Forms.NotifyIcon v_notifyIcon = getItemById<System.Windows.Forms.NotifyIcon>(ViewItemIDs.IDNotifyIcon);
                // The menu is built in code; items appear in the order Info, Config, separator,
                // Close.
                System.Windows.Forms.ContextMenuStrip v_contextMenuStrip = new System.Windows.Forms.ContextMenuStrip();
                System.Windows.Forms.ToolStripMenuItem v_toolStripMenuItemClose = new System.Windows.Forms.ToolStripMenuItem();
                v_toolStripMenuItemClose.Text = this.getReferenceValue("TrayMenuItem_ItemClose");
                v_toolStripMenuItemClose.Click += new System.EventHandler(this.CloseMenuClicked);
                System.Windows.Forms.ToolStripMenuItem v_toolStripMenuItemConfig = new System.Windows.Forms.ToolStripMenuItem();
                v_toolStripMenuItemConfig.Text = this.getReferenceValue("TrayMenuItem_ItemConfig");
                v_toolStripMenuItemConfig.Click += new System.EventHandler(this.StartConfigMenuClicked);
                System.Windows.Forms.ToolStripMenuItem v_toolStripMenuItemInfo = new System.Windows.Forms.ToolStripMenuItem();
                v_toolStripMenuItemInfo.Text = this.getReferenceValue("TrayMenuItem_ItemInfo");
                v_toolStripMenuItemInfo.Click += new System.EventHandler(this.InfoMenuClicked);
                System.Windows.Forms.ToolStripSeparator v_toolStripSeparator = new System.Windows.Forms.ToolStripSeparator();
                v_contextMenuStrip.Items.Add(v_toolStripMenuItemInfo);
                v_contextMenuStrip.Items.Add(v_toolStripMenuItemConfig);
                v_contextMenuStrip.Items.Add(v_toolStripSeparator);
                v_contextMenuStrip.Items.Add(v_toolStripMenuItemClose);
                // Without a notify icon the menu is still built, but nothing shows it.
                if (v_notifyIcon != null)
                {
                    v_notifyIcon.ContextMenuStrip = v_contextMenuStrip;
                }

            }
            private void CloseMenuClicked(object sender, EventArgs e)
            {
                // Closing the form raises FormClosing, which hides the tray icon in
                // ViewLayerClosing.
                ViewLayer.Close();
            }
            private void StartConfigMenuClicked(object sender, EventArgs e)
            {
                // Brings the window back from the tray: normal state, a taskbar entry and focus.
                ViewLayer.WindowState = System.Windows.Forms.FormWindowState.Normal;
                ViewLayer.ShowInTaskbar = true;
                ViewLayer.Focus();
            }
            private void InfoMenuClicked(object sender, EventArgs e)
            {
                SystemInfoMenu_Clicked();
            }
            /// <summary>
            /// Hides the tray icon while the form closes so that no icon is left in the tray after
            /// exit.
            /// </summary>
            private void ViewLayerClosing(object sender, System.Windows.Forms.FormClosingEventArgs e)
            {
                // close symbol
                System.Windows.Forms.NotifyIcon v_notifyIcon = getItemById<System.Windows.Forms.NotifyIcon>(ViewItemIDs.IDNotifyIcon);
                // The icon is looked up again rather than kept from Init, so a missing icon is
                // skipped here as well.
                if (v_notifyIcon != null)
                {
                    v_notifyIcon.Visible = false;
                }
            }
            private void ViewLayer_Resize(object sender, EventArgs e)
            {
            }

            #region FUNC

            /// <summary>
            /// not needed, because view changed
            /// </summary>
            [Obsolete("not needed, because view changed")]
            public void Fan_SetDefaultSettingsForFan()
            {
                // If radio button 606 is checked, the process layer is asked to reset the fan;
                // otherwise only the "NoN" text and image are shown and nothing is sent.
                if (getItemById<System.Windows.Forms.RadioButton>(606).Checked)
                {//NO
                    if (((IFanSet)this.ProcessLayer.ConcreteSet).SetDefaultSettingsForFan())
                    {
                        getItemById<System.Windows.Forms.Label>(652).Text = this.getReferenceValue("DefaultSettingsSuccessText");
                        string path = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                        // Image names come from reference values and are resolved against the
                        // directory of the running assembly.
                        getItemById<System.Windows.Forms.PictureBox>(656).Image = Image.FromFile(Path.Combine(path, this.getReferenceValue("DefaultSettingsSuccessImage")));
                    }
                    else
                    {
                        getItemById<System.Windows.Forms.Label>(652).Text = this.getReferenceValue("DefaultSettingsFailedText");
                        string path = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                        getItemById<System.Windows.Forms.PictureBox>(656).Image = Image.FromFile(Path.Combine(path, this.getReferenceValue("DefaultSettingsFailedImage")));
                    }
                }
                else
                {
                    getItemById<System.Windows.Forms.Label>(652).Text = this.getReferenceValue("DefaultSettingsNoNText");
                    string path = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                    getItemById<System.Windows.Forms.PictureBox>(656).Image = Image.FromFile(Path.Combine(path, this.getReferenceValue("DefaultSettingsNoNImage")));
                }
            }

        public void Fan_SetFanSettingsFromAssist()
            {
            // The assistant offers only three choices: button 726 gives level 0, button 729 gives
            // level 2, and anything else, even no button checked, gives level 4.
            int v_FanValue = 0;
            string v_Details = "";
            
            if (getItemById<System.Windows.Forms.RadioButton>(726).Checked) {

                v_FanValue = 0;
            } else if (getItemById<System.Windows.Forms.RadioButton>(729).Checked) {

                v_FanValue = 2;
            } else
            {
                v_FanValue = 4;
            }

                // Picks the label for the level, for example level 2 gives the balance text; a
                // value outside 0 to 4 would leave the label empty.
                switch (v_FanValue)
                {
                    case 0:
                        v_Details = this.leise;
                        break;
                    case 1:
                        v_Details = this.leisebalance;
                        break;
                    case 2:
                        v_Details = this.balance;
                        break;
                    case 3:
                        v_Details = this.performancebalance;
                        break;
                    case 4:
                        v_Details = this.performance;
                        break;
                }

            // The success text is the reference text followed directly by the label, with no
            // separator added here; the failure text carries no label.
            if (((IFanSet)this.ProcessLayer.ConcreteSet).SetFanSettingValue(v_FanValue))
                {
                    getItemById<System.Windows.Forms.Label>(742).Text = this.getReferenceValue("AssitentStateSuccessText") + v_Details;
                    string path = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                    getItemById<System.Windows.Forms.PictureBox>(746).Image = Image.FromFile(Path.Combine(path, this.getReferenceValue("AssitentStateSuccessImage")));
                }
                else
                {
                    getItemById<System.Windows.Forms.Label>(742).Text = this.getReferenceValue("AssitentStateFailedText");
                    string path = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                    getItemById<System.Windows.Forms.PictureBox>(746).Image = Image.FromFile(Path.Combine(path, this.getReferenceValue("AssitentStateFailedImage")));
                }
            }

        public int Fan_GetFanSettingValue()
            {
                // Reads the current level straight from the process layer; nothing here checks its
                // range.
                return ((IFanSet)this.ProcessLayer.ConcreteSet).GetFanSettingValue();
            }

            public void Fan_SetFanSettingsFromExpert()
            {

                // The trackbar position is used directly as the level, so positions 0 to 4 map one
                // to one onto the five labels.
                int v_FanValue = getItemById<System.Windows.Forms.TrackBar>(821).Value;
                string v_Details = "";

                // A value outside 0 to 4 leaves the label empty but is still sent to the process
                // layer below.
                switch (v_FanValue)
                {
                    case 0:
                        v_Details = this.leise;
                        break;
                    case 1:
                        v_Details = this.leisebalance;
                        break;
                    case 2:
                        v_Details = this.balance;
                        break;
                    case 3:
                        v_Details = this.performancebalance;
                        break;
                    case 4:
                        v_Details = this.performance;
                        break;
                }
            

                // Same result display as the assistant path, but written to the expert page's
                // label 842 and picture 846.
                if (((IFanSet)this.ProcessLayer.ConcreteSet).SetFanSettingValue(v_FanValue))
                {
                    getItemById<System.Windows.Forms.Label>(842).Text = this.getReferenceValue("ExpertStateSuccessText") + v_Details;
                    string path = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                    getItemById<System.Windows.Forms.PictureBox>(846).Image = Image.FromFile(Path.Combine(path, this.getReferenceValue("ExpertStateSuccessImage")));
                }
                else
                {
                    getItemById<System.Windows.Forms.Label>(842).Text = this.getReferenceValue("ExpertStateFailedText");
                    string path = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                    getItemById<System.Windows.Forms.PictureBox>(846).Image = Image.FromFile(Path.Combine(path, this.getReferenceValue("ExpertStateFailedImage")));
                }
            }

            public override void SystemInfoMenu_Clicked()
            {
                // Does nothing if form 5 cannot be found.
                System.Windows.Forms.Form sysinfoform = getItemById<System.Windows.Forms.Form>(5);
                if (sysinfoform != null)
                {
                    // Restores the main window first, since it becomes the dialog's owner and its
                    // centring reference.
                    ViewLayer.WindowState = System.Windows.Forms.FormWindowState.Normal;
                    sysinfoform.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;


                    //system information are still active
                    if (sysinfoform.WindowState == System.Windows.Forms.FormWindowState.Minimized ||
                        sysinfoform.Created == true)
                    {
                        // An already created or minimized info form is restored and focused rather
                        // than shown a second time.
                        sysinfoform.WindowState = System.Windows.Forms.FormWindowState.Normal;
                        sysinfoform.Focus();
                    }
                    else
                    {
                        // ShowDialog blocks here until the info form is closed.
                        sysinfoform.ShowDialog(ViewLayer);
                    }
                }
            }
            #endregion
        }
}
