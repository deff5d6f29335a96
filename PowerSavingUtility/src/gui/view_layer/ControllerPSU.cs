/*
 * Drives the power-saving settings window. It builds a device grid, a read-only summary grid, a
 * tray-icon menu and tooltips, and moves device choices between those controls and the process
 * layer's PowerSavingUtilitySet. Init must run first, because it fetches the device list into
 * m_rDeviceList, which the grid builders, the row event handlers and GetDeviceSettingsFromGridView
 * all read or change. On apply, each grid row's action combo text is turned back into a StatusGUI
 * on the shared DeviceSet objects and sent to the process layer. On success the summary grid is
 * rebuilt and the main grid is reread from a fresh device list. Monitors use eight localized
 * brightness levels and other devices use eDeviceState values, and paired GetMonitorState and
 * GetDeviceState overloads convert each in both directions.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.IO;
using System.Data;
using System.Drawing;
using System.Windows.Forms;

//##############################Presentation##############################
using de.mirinia.quaberen.mobile.silverline2.presentation;
using de.mirinia.quaberen.mobile.silverline2.presentation.gui.view_layer;
using de.mirinia.quaberen.mobile.silverline2.presentation.gui.process_layer;
using de.mirinia.quaberen.mobile.silverline2.presentation.context.domain;
using de.mirinia.quaberen.mobile.silverline2.presentation.Diagnostics;

namespace de.mirinia.quaberen.mobile.silverline2.presentation.gui.view_layer
{
    /// <summary>
    /// Controls are looked up by their EnumIDStore id through getItemById, and shown texts by key
    /// through getReferenceValue. Many lookups are followed by a null check, so a control that is
    /// absent is skipped rather than configured.
    /// </summary>
    public class ControllerPSU : ControllerBase
    {
        /// <summary>
        /// Number of brightness levels offered for a monitor, numbered 1 to 8. It bounds the loops
        /// in both GetMonitorState overloads and is also their fallback level when nothing matches.
        /// </summary>
        private const int m_iMonitorStateCount = 8;

        /// <summary>
        /// Device list fetched once in Init and shared by the grid builders and row handlers.
        /// GetDeviceSettingsFromGridView writes the user's choices into the StatusGUI of these same
        /// objects before they are passed to the process layer. ReadAndDisplayDeviceSettings reads
        /// a fresh list but does not replace this one.
        /// </summary>
        private DeviceSet[] m_rDeviceList;

        /// <summary>
        /// One ToolTip serves every call of PS_ShowToolTip.
        /// </summary>
        private ToolTip m_rToolTip = new ToolTip();

        //#####################################################################
        //                       PUBLIC FUNCTIONS
        //#####################################################################

        //=================================================================================
        public ControllerPSU(GUIViewLayer p_viewLayer, ProcessLayer p_processLayer)
            : base(p_viewLayer, p_processLayer)
        {
            DerivedInstance = this;
        }

        //=================================================================================
        public override void Init()
        {
            // listen to set event
            (((PowerSavingUtilitySet)base.ProcessLayer.ConcreteSet)).SetEvent
                += new PowerSavingUtilitySet.SetEventHandler(ProcessLayerEventHandler);

            // connect to set event provider
            bool blResult = ((PowerSavingUtilitySet)base.ProcessLayer.ConcreteSet).setEventChannelState(true);

            // A failed event channel is only logged. Init goes on and builds the view anyway, so
            // the window still opens without process-layer events.
            if (blResult == false)
            {
                LogManager.Error(this, "Event channel could not be opened!");
            }
            
            // Closing the form hides the tray icon in ViewLayerClosing; the Resize handler does
            // nothing.
            ViewLayer.FormClosing += new FormClosingEventHandler(ViewLayerClosing);
            ViewLayer.Resize += new EventHandler(ViewLayer_Resize);
            
            //------------------------------------------------------------------------------
            NotifyIcon notifyIcon = getItemById<NotifyIcon>((int)EnumIDStore.TrayIconMenu);
            // The tray menu is built even when no NotifyIcon is found; it is attached further down
            // only if the lookup succeeded.
            ContextMenuStrip popUpMenu = new ContextMenuStrip();
            ToolStripMenuItem exitMenuItem = new ToolStripMenuItem();
            // Menu texts come from reference keys, so they follow the loaded language texts.
            exitMenuItem.Text = getReferenceValue("TrayMenuItem_ItemClose");
            exitMenuItem.Click += new System.EventHandler(CloseMenuClicked);

            ToolStripMenuItem startMenuItem = new ToolStripMenuItem();
            startMenuItem.Text = getReferenceValue("TrayMenuItem_ItemConfig");
            startMenuItem.Click += new System.EventHandler(StartConfigMenuClicked);

            ToolStripMenuItem infoMenuItem = new ToolStripMenuItem();
            infoMenuItem.Text = getReferenceValue("TrayMenuItem_ItemInfo");
            infoMenuItem.Click += new System.EventHandler(InfoMenuClicked);

            ToolStripSeparator seperator = new ToolStripSeparator();

            // Items appear in the order added: info, configuration, a separator, then exit at the
            // bottom.
            popUpMenu.Items.Add(infoMenuItem);
            popUpMenu.Items.Add(startMenuItem);
            popUpMenu.Items.Add(seperator);
            popUpMenu.Items.Add(exitMenuItem);

            if (notifyIcon != null)
            {
                notifyIcon.ContextMenuStrip = popUpMenu;
            }

            //------------------------------------------------------------------------------
            Label versionTextLabel = getItemById<Label>((int)EnumIDStore.PSU_InfoPageVersionText);
            if (versionTextLabel != null)
            {
                // Shows the version of the executing assembly in its four-part
                // major.minor.build.revision form.
                versionTextLabel.Text = Assembly.GetExecutingAssembly().GetName().Version.ToString();
            }

            //------------------------------------------------------------------------------
            // Call processlayer to retrieve devicelist
            IPowerSavingUtilitySet psuSet = (IPowerSavingUtilitySet)base.ProcessLayer.ConcreteSet;
            // The list must be loaded before the grids are built, because BuildAndFillDataSource
            // and view_RowsAdded both read m_rDeviceList.
            m_rDeviceList = psuSet.GetDeviceList();

            // Both grids get the same six columns and the same RowsAdded and RowPrePaint handlers
            // from BuildDataGridViewDevices.
            DataGridView viewDevices = BuildDataGridViewDevices((int)EnumIDStore.PSU_ViewDevices);
            // EditOnEnter starts editing as soon as a cell gets focus, so an action combo box
            // opens on the first click instead of needing a second one.
            viewDevices.EditMode = DataGridViewEditMode.EditOnEnter;
            // The summary grid gets its columns here but no data. BuildGridViewForSummaryView
            // fills it after settings have been applied.
            DataGridView viewSummaryDevices = BuildDataGridViewDevices((int)EnumIDStore.PSU_ViewSummaryDevices);
            
            if (viewDevices != null)
            {
                // Every repaint of the summary grid reruns SetSummaryViewFormat, so rows bound
                // later are greyed and locked as well.
                viewSummaryDevices.Paint += new PaintEventHandler(dataGridDevicesView_Paint);

                BindingSource bs = new BindingSource();
                // The bound columns pick their values from this DataTable by DataPropertyName,
                // while the unbound action column is filled by view_RowsAdded.
                bs.DataSource = BuildAndFillDataSource();
                viewDevices.DataSource = bs; 
                // Mono raises no RowsAdded for bound rows, so the combo boxes are filled here too.
                view_RowsAdded(viewDevices, null);
            }

        }

        /// <summary>
        /// Paint handler used for the summary grid only; on each paint it restyles all rows through
        /// SetSummaryViewFormat.
        /// </summary>
        void dataGridDevicesView_Paint(object sender, PaintEventArgs e)
        {
            DataGridView gridView = (DataGridView)sender;
            if (gridView != null)
            {
                SetSummaryViewFormat(gridView);
            }
        }
        
        //=================================================================================
        public void PSU_ExpertShowSummaryView(int value)
        {
            // Apply path: the grid's action choices and the two check boxes are copied into the
            // process layer's data, then m_rDeviceList is sent. Success or failure is shown as a
            // localized text plus an image.
            if (GetDeviceSettingsFromGridView() == true)
            {
                // The process layer gets the same DeviceSet array whose StatusGUI values
                // GetDeviceSettingsFromGridView has just overwritten from the grid.
                if (((IPowerSavingUtilitySet)ProcessLayer.ConcreteSet).SetUserSettingsForPSU(m_rDeviceList) == true)
                {
                    // The order matters: the summary is built from m_rDeviceList before the main
                    // grid is reread, so it shows the actions the user chose.
                    LogManager.Debug(this, "SetUserSettingsForPSU (processlayer) has finished successfully.");

                    // now build the final grid view
                    BuildGridViewForSummaryView();
                    
                    // and read and display the device settings means
                    // set the user settings as actual device settings
                    ReadAndDisplayDeviceSettings();
                    getItemById<Label>((int)EnumIDStore.PSU_SummaryResult).Text 
                        = getReferenceValue("ExpertStateSuccessText");

                    // The image key holds a file name resolved against the directory of the
                    // executing assembly, e.g. a value "ok.png" loads ok.png beside the
                    // executable. Image.FromFile throws FileNotFoundException if that file is
                    // absent.
                    String location = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                    getItemById<PictureBox>((int)EnumIDStore.PSU_SummaryResultImage).Image =
                        Image.FromFile(Path.Combine(location, getReferenceValue("ExpertStateSuccessImage")));
                }
                else
                {
                    // When the process-layer call fails, the summary grid is left unchanged and an
                    // error is logged after the failed text and image are shown.
                    getItemById<Label>((int)EnumIDStore.PSU_SummaryResult).Text
                       = getReferenceValue("ExpertStateFailedText");

                    String location = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                    getItemById<PictureBox>((int)EnumIDStore.PSU_SummaryResultImage).Image =
                        Image.FromFile(Path.Combine(location, getReferenceValue("ExpertStateFailedImage")));

                    LogManager.Error(this, "SetUserSettingsForPSU (processlayer) has finished with error!");
                }
            }
            else
            {
                // Shown when reading the grid back reports failure; in that case nothing is sent
                // to the process layer.
                getItemById<Label>((int)EnumIDStore.PSU_SummaryResult).Text
                   = getReferenceValue("ExpertStateFailedText");

                String location = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                getItemById<PictureBox>((int)EnumIDStore.PSU_SummaryResultImage).Image =
                    Image.FromFile(Path.Combine(location, getReferenceValue("ExpertStateFailedImage")));
            }
        }
        
        /// <summary>
        /// Helper method to create the grid view for the device settings
        /// and display it
        /// </summary>
        private void BuildGridViewForSummaryView()
        {
            // Rebinds the summary grid to a new DataTable built from m_rDeviceList, then greys and
            // locks every row right away instead of waiting for the next Paint.
            DataGridView viewDevices = getItemById<DataGridView>((int)EnumIDStore.PSU_ViewSummaryDevices);
            if (viewDevices != null)
            {
                BindingSource bs = new BindingSource();
                bs.DataSource = BuildAndFillDataSource();
                viewDevices.DataSource = bs; 
                // Mono raises no RowsAdded for bound rows, so the combo boxes are filled here too.
                view_RowsAdded(viewDevices, null);

                SetSummaryViewFormat(viewDevices);
            }
        }

        /// <summary>
        /// Makes every row of a grid read-only and greys its device, action, description and state
        /// cells. DisplayStyle Nothing draws the action combo as plain text with no drop-down
        /// button. A cell whose column is not of the expected type is skipped by the as casts.
        /// </summary>
        private void SetSummaryViewFormat(DataGridView view)
        {
            foreach (DataGridViewRow viewRow in view.Rows)
            {
                DataGridViewTextBoxCell deviceCell = viewRow.Cells["device"] as DataGridViewTextBoxCell;
                DataGridViewComboBoxCell actionCell = viewRow.Cells["action"] as DataGridViewComboBoxCell;
                DataGridViewTextBoxCell descriptionCell = viewRow.Cells["description"] as DataGridViewTextBoxCell;
                DataGridViewTextBoxCell stateCell = viewRow.Cells["state"] as DataGridViewTextBoxCell;

                if (deviceCell != null)
                {
                    deviceCell.Style.ForeColor = System.Drawing.Color.Gray;
                }

                if (actionCell != null)
                {
                    actionCell.Style.ForeColor = System.Drawing.Color.Gray;
                    actionCell.DisplayStyle = DataGridViewComboBoxDisplayStyle.Nothing;
                }

                if (descriptionCell != null)
                {
                    descriptionCell.Style.ForeColor = System.Drawing.Color.Gray;
                }

                if (stateCell != null)
                {
                    stateCell.Style.ForeColor = System.Drawing.Color.Gray;
                }
                // Making the whole row read-only blocks edits even in the action column, which is
                // editable at column level.
                viewRow.ReadOnly = true;
            }
        }

        //=================================================================================
        public void PSU_SetDefaultSettings()
        {
            // Defaults are applied only when the default-settings radio button is checked.
            // Otherwise the NoN text and image are shown and the process layer is not called.
            if (getItemById<RadioButton>((int)EnumIDStore.PSU_DefaultSettings).Checked == true)
            {
                if (((IPowerSavingUtilitySet)ProcessLayer.ConcreteSet).SetDefaultSettingsForPSU() == true)
                {
                    // On success the main grid is reread from a fresh device list so it shows the
                    // default states, and the check boxes are refreshed with it.
                    ReadAndDisplayDeviceSettings();

                    getItemById<Label>((int)EnumIDStore.PSU_DefaultSettingsResult).Text
                       = getReferenceValue("DefaultSettingsSuccessText");

                    // Same pattern as the summary result: a reference key gives the image file
                    // name, which is loaded from the executable's directory.
                    String location = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                    getItemById<PictureBox>((int)EnumIDStore.PSU_DefaultSettingsResultImage).Image =
                        Image.FromFile(Path.Combine(location, getReferenceValue("DefaultSettingsSuccessImage")));
                }
                else
                {
                    getItemById<Label>((int)EnumIDStore.PSU_DefaultSettingsResult).Text
                      = getReferenceValue("DefaultSettingsFailedText");

                    String location = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                    getItemById<PictureBox>((int)EnumIDStore.PSU_DefaultSettingsResultImage).Image =
                        Image.FromFile(Path.Combine(location, getReferenceValue("DefaultSettingsFailedImage")));
                }
            }
            else
            {
                getItemById<Label>((int)EnumIDStore.PSU_DefaultSettingsResult).Text
                   = getReferenceValue("DefaultSettingsNoNText");

                String location = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                getItemById<PictureBox>((int)EnumIDStore.PSU_DefaultSettingsResultImage).Image =
                    Image.FromFile(Path.Combine(location, getReferenceValue("DefaultSettingsNoNImage")));
            }
        }

        //=================================================================================
        public void PSU_BackButtonFromActionClicked()
        {
        }

        //=================================================================================
        public void PS_ShowToolTip(int value)
        {
            // value is used twice. It picks the title and text keys below, and it is the
            // EnumIDStore id of the PictureBox the tooltip is attached to.
            String helpTextTag = String.Empty;
            String helpTitleTag = String.Empty;
            ToolTip toolTip = m_rToolTip;

            switch (value)
            {
                case (int)EnumIDStore.PSU_INFO_AND_HELP:
                    helpTitleTag = "ToolTipTitleConfirm";
                    helpTextTag = "ToolTipConfirm";
                    break;
                case (int)EnumIDStore.PSU_INFO_AND_HELP1:
                    helpTitleTag = "ToolTipTitleActivateConfig";
                    helpTextTag = "ToolTipActivateConfig";
                    break;
                // Any other id falls back to the same confirm texts as PSU_INFO_AND_HELP.
                default:
                    helpTitleTag = "ToolTipTitleConfirm";
                    helpTextTag = "ToolTipConfirm";
                    break;
            }
            // The title belongs to the shared ToolTip, not to one control, so the title set by the
            // latest call shows for every control using m_rToolTip.
            toolTip.ToolTipTitle = getReferenceValue(helpTitleTag);
            // AutoPopDelay is in milliseconds, so the tip stays up for 8 seconds.
            toolTip.AutoPopDelay = 8000;

            // Calling SetToolTip again for the same PictureBox replaces its earlier text rather
            // than adding a second tip.
            toolTip.SetToolTip(getItemById<PictureBox>(value), getReferenceValue(helpTextTag));
        }

        //#####################################################################
        //                       PRIVATE FUNCTIONS
        //#####################################################################

        //=================================================================================
        private void CloseMenuClicked(object sender, EventArgs e)
        {
            // Closing the form raises FormClosing, which runs ViewLayerClosing and hides the tray
            // icon.
            ViewLayer.Close();
        }

        //=================================================================================
        /// <summary>
        /// Help function to start power saving utility
        /// </summary>
        private void StartConfigMenuClicked(object sender, EventArgs e)
        {
            // Restores the main window from a minimized state, puts it back in the taskbar and
            // gives it focus.
            ViewLayer.WindowState = FormWindowState.Normal;
            ViewLayer.ShowInTaskbar = true;
            ViewLayer.Focus();
        }

        //=================================================================================
        /// <summary>
        /// Help function to show the info page
        /// </summary>
        private void InfoMenuClicked(object sender, EventArgs e)
        {
            // Opens the about box by the same path as the system info menu.
            SystemInfoMenu_Clicked();
        }

        //=================================================================================
        private void ViewLayer_Resize(object sender, EventArgs e)
        {
        }

        //=================================================================================
        void view_RowPrePaint(object sender, DataGridViewRowPrePaintEventArgs e)
        {
            // Greys and locks the action cell of each non-monitor row whose device cannot be
            // switched. RowPrePaint fires once per painted row, yet each call walks every row of
            // the grid, not only e.RowIndex.
            DataGridView gridView = (DataGridView)sender;
            foreach (DataGridViewRow viewRow in gridView.Rows)
            {
                // Rows built by BuildDataGridViewDevices have six cells, so they pass this check.
                if (viewRow.Cells.Count >= 4)
                {
                    // exists deviceCell (with name "device"), all the time!!
                    DataGridViewTextBoxCell deviceCell = viewRow.Cells["device"] as DataGridViewTextBoxCell;
                    if (deviceCell != null)
                    {
                        if (deviceCell.Value != null)
                        {
                            // exists actionCell (with name "action"), all the time!!
                            DataGridViewComboBoxCell actionCell = viewRow.Cells["action"] as DataGridViewComboBoxCell;
                            if (actionCell != null)
                            {
                                // read the status id from grid
                                int iStatusGuiId = 0;
                                // statusGuiId comes from the DataTable, whose columns are strings,
                                // so Convert.ToInt32 parses text: "5" gives 5. A DBNull or
                                // non-numeric value throws, the exception is swallowed, and the id
                                // stays 0, which matches none of the locked states.
                                if (viewRow.Cells["statusGuiId"] != null)
                                {
                                    try
                                    {
                                        iStatusGuiId = Convert.ToInt32(viewRow.Cells["statusGuiId"].Value);
                                    }
                                    catch
                                    {
                                    }
                                }

                                // The hidden deviceId column is the key used to find the row's
                                // DeviceSet in m_rDeviceList.
                                string sDeviceId = viewRow.Cells["deviceId"].Value.ToString();
                                DeviceSet setDevice = GetDeviceSet(sDeviceId, m_rDeviceList);
                                    
                                // but we do not set or make the compobox cell hoover able, if it is monitor!
                                if (setDevice.IsMonitor == false)
                                {
                                    // display values not editable, meaning 
                                    // on / off / no action posibility
                                    // in this case it is a disabled within bios cell 
                                    // or a forbidden state because the other resource is on!
                                    if ((iStatusGuiId == (int)eDeviceState.eDisabledInBios)||
                                        (iStatusGuiId == (int)eDeviceState.eDisabledInSwitch)||
                                        (iStatusGuiId == (int)eDeviceState.eNotPresent))
                                    {
                                        // The status tested here is the bound statusGuiId, i.e.
                                        // StatusGUI as it was when the table was filled, not the
                                        // user's current combo choice. Matching rows are greyed
                                        // and locked. Rows that do not match are never restyled
                                        // back, so a greyed row stays greyed.
                                        actionCell.Style.ForeColor = System.Drawing.Color.Gray;
                                        actionCell.ReadOnly = true;
                                        actionCell.DisplayStyle = DataGridViewComboBoxDisplayStyle.Nothing;

                                        deviceCell.Style.ForeColor = System.Drawing.Color.Gray;
                                        
                                        if (viewRow.Cells["description"] != null)
                                        {
                                            viewRow.Cells["description"].Style.ForeColor = System.Drawing.Color.Gray;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        //=================================================================================
        void view_RowsAdded(object sender, DataGridViewRowsAddedEventArgs e)
        {
            // Fills each row's action combo and selects the text for its device's StatusGUI. The
            // event args are never read and every row is processed, so Init and
            // BuildGridViewForSummaryView can call it with null after binding.
            DataGridView gridView = (DataGridView)sender;
            foreach (DataGridViewRow viewRow in gridView.Rows)
            {
                // exists deviceIdCell (with name "deviceId"), all the time!!
                DataGridViewTextBoxCell deviceIdCell = viewRow.Cells["deviceId"] as DataGridViewTextBoxCell;
                if (deviceIdCell != null)
                {
                    // exists actionCell (with name "action"), all the time!!
                    DataGridViewComboBoxCell actionCell = viewRow.Cells["action"] as DataGridViewComboBoxCell;
                    if (actionCell != null)
                    {
                        // The text in the hidden deviceId cell is the key for the lookup in
                        // m_rDeviceList; rows with no matching device are left alone.
                        string sDeviceId = viewRow.Cells["deviceId"].Value.ToString();
                        DeviceSet setDevice = GetDeviceSet(sDeviceId, m_rDeviceList);
                        if (setDevice != null)
                        {
                            // handle devices
                            if (setDevice.IsMonitor == true)
                            {
                                // Monitors get the eight brightness levels. For example, StatusGUI
                                // 3 selects the level-3 text, and a StatusGUI outside 1..8 selects
                                // level 8.
                                FillActionComboBoxForMonitor(actionCell);
                                actionCell.Value = GetMonitorState(setDevice.StatusGUI);
                            }
                            else
                            {
                                // Other devices get only Off, On and No action as choices. Items
                                // are cleared and refilled first, so repeated calls do not
                                // duplicate entries.
                                FillActionComboBox(actionCell);
                                actionCell.Value = GetDeviceState(setDevice.StatusGUI);
                            }
                        }
                    }
                }
            }
        }

        //=================================================================================
        private void ViewLayerClosing(object sender, FormClosingEventArgs e)
        {
            // Hides the tray icon while the form closes, so it does not stay in the notification
            // area after the program exits.
            NotifyIcon notifyIcon = getItemById<NotifyIcon>((int)EnumIDStore.TrayIconMenu);
            if (notifyIcon != null)
            {
                notifyIcon.Visible = false;
            }
        }

        //=================================================================================
        public override void SystemInfoMenu_Clicked()
        {
            // Restores the main window first, so the about box, centered on its parent, opens over
            // a visible window.
            Form aboutBox = getItemById<Form>((int)EnumIDStore.PSU_AboutBox);

            if (aboutBox != null)
            {
                ViewLayer.WindowState = FormWindowState.Normal;
                aboutBox.StartPosition = FormStartPosition.CenterParent;

                // An about box that already exists or is minimized is restored and focused, rather
                // than opened a second time with ShowDialog.
                if (aboutBox.WindowState == FormWindowState.Minimized || aboutBox.Created)
                {
                    aboutBox.WindowState = FormWindowState.Normal;
                    aboutBox.Focus();
                }
                else
                {
                    // ShowDialog makes the main form the owner and blocks until the about box is
                    // closed.
                    aboutBox.ShowDialog(ViewLayer);
                }
            }
        }

        //=================================================================================
        private bool IsAComboboxCell(DataGridViewCellEventArgs cellEvent, DataGridView view)
        {
            // True only for a cell in a combo box column that is in a data row. RowIndex -1 is the
            // column header row, so header clicks give false.
            if (view.Columns[cellEvent.ColumnIndex] is DataGridViewComboBoxColumn)
            {
                if (cellEvent.RowIndex != -1)
                {
                    return true;
                }
            }
            return false;
        }

        //=================================================================================
        private DataGridView BuildDataGridViewDevices(int p_iControlId)
        {
            // BEGIN define data grid view
            DataGridView viewDevices = getItemById<DataGridView>(p_iControlId);
            // Without the control nothing is configured, and null is returned to the caller.
            if (viewDevices != null)
            {
                // define events
                viewDevices.RowsAdded += new DataGridViewRowsAddedEventHandler(view_RowsAdded);
                viewDevices.RowPrePaint += new DataGridViewRowPrePaintEventHandler(view_RowPrePaint);

                // Users can neither add rows nor resize them. AutoGenerateColumns false keeps the
                // grid to the six columns defined here, even though the bound DataTable uses the
                // same names.
                viewDevices.AllowUserToAddRows = false;
                viewDevices.ScrollBars = ScrollBars.Both;
                viewDevices.AutoGenerateColumns = false;
                viewDevices.AllowUserToResizeRows = false;
                // Fill mode stretches the visible columns across the whole grid width.
                viewDevices.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;

                // Clearing first means a second call rebuilds the same six columns instead of
                // appending more.
                viewDevices.Columns.Clear();

                // used to manage the action state
                DataGridViewTextBoxColumn columnStatusGuiId = new DataGridViewTextBoxColumn();
                // Name is what the row handlers use to look up cells. DataPropertyName binds the
                // column to the DataTable column of the same name from BuildAndFillDataSource.
                columnStatusGuiId.DataPropertyName = "statusGuiId";
                columnStatusGuiId.HeaderText = "statusGuiId";
                columnStatusGuiId.Name = "statusGuiId";
                columnStatusGuiId.Width = 20;
                columnStatusGuiId.ReadOnly = true;
                // Hidden column that carries StatusGUI as bound at fill time; view_RowPrePaint
                // reads it.
                columnStatusGuiId.Visible = false;

                // used to manage the right message
                DataGridViewTextBoxColumn columnDeviceId = new DataGridViewTextBoxColumn();
                columnDeviceId.DataPropertyName = "deviceId";
                columnDeviceId.Name = "deviceId";
                columnDeviceId.Width = 20;
                columnDeviceId.ReadOnly = true;
                // Hidden key used to find each row's DeviceSet in m_rDeviceList.
                columnDeviceId.Visible = false;

                DataGridViewTextBoxColumn columnDevice = new DataGridViewTextBoxColumn();
                columnDevice.DataPropertyName = "device";
                // Shows the localized device name, or the raw Id when the Id has no reference
                // text.
                columnDevice.HeaderText = getReferenceValue("ItemDevice");
                columnDevice.Name = "device";
                columnDevice.Width = 150;
                columnDevice.ReadOnly = true;
                
                // Hidden column holding the device's Caption.
                DataGridViewTextBoxColumn columnDeviceDescription = new DataGridViewTextBoxColumn();
                columnDeviceDescription.DataPropertyName = "description";
                columnDeviceDescription.HeaderText = getReferenceValue("ItemDeviceDescription");
                columnDeviceDescription.Name = "description";
                columnDeviceDescription.Width = 240;
                columnDeviceDescription.ReadOnly = true;
                columnDeviceDescription.Visible = false;

                DataGridViewTextBoxColumn columnState = new DataGridViewTextBoxColumn();
                columnState.DataPropertyName = "state";
                columnState.HeaderText = getReferenceValue("ItemState");
                columnState.Width = 125;
                columnState.Name = "state";
                columnState.ReadOnly = true;

                // The action column has no DataPropertyName, so it is not bound. view_RowsAdded
                // sets its items and value per row, and GetDeviceSettingsFromGridView reads it
                // back.
                DataGridViewComboBoxColumn cbActionColumn = new DataGridViewComboBoxColumn();
                cbActionColumn.DisplayStyle = DataGridViewComboBoxDisplayStyle.ComboBox;
                DataGridViewComboBoxCell cbActionItemPattern = new DataGridViewComboBoxCell();
                // New rows copy this cell as the template for their action cell.
                cbActionColumn.CellTemplate = cbActionItemPattern;
                cbActionColumn.DefaultCellStyle.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.0F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
                cbActionColumn.HeaderText = getReferenceValue("ItemAction");
                cbActionColumn.Name = "action";
                cbActionColumn.Width = 125;

                viewDevices.RowTemplate.Height = 20;
                viewDevices.RowHeadersVisible = false;
                // The order added is the column order: statusGuiId, deviceId, device, description,
                // state, action. Only device, state and action are visible.
                viewDevices.Columns.Add(columnStatusGuiId);
                viewDevices.Columns.Add(columnDeviceId);
                viewDevices.Columns.Add(columnDevice);
                viewDevices.Columns.Add(columnDeviceDescription);
                viewDevices.Columns.Add(columnState);
                viewDevices.Columns.Add(cbActionColumn);
            }
            // END define data grid view
            return viewDevices;
        }

        //=================================================================================
        private DataTable BuildAndFillDataSource()
        {
            // Builds one row per entry of m_rDeviceList, in list order, with six columns whose
            // names match the grid columns' DataPropertyName. A DataColumn created from a name
            // alone holds strings, so numbers are stored as text. An empty list gives an empty
            // table.
            DataTable dtListData = new DataTable("device");
            DataColumnCollection columns = dtListData.Columns;
            columns.AddRange(new DataColumn[] { 
                    new DataColumn("statusGuiId"), 
                    new DataColumn("deviceId"), 
                    new DataColumn("device"),
                    new DataColumn("description"),
                    new DataColumn("state"),
                    new DataColumn("action") });

            DataRow dtRow = null;

            foreach (DeviceSet device in m_rDeviceList)
            {
                dtRow = dtListData.NewRow();
                dtRow["statusGuiId"] = device.StatusGUI;
                dtRow["deviceId"] = device.Id;
                dtRow["description"] = device.Caption;

                // device.Id doubles as a reference key. When it has no text (null or empty), the
                // Id itself is shown.
                String sKey = getReferenceValue(device.Id);
                if (sKey != null && sKey != string.Empty)
                {
                    dtRow["device"] = sKey;
                }
                else
                {
                    dtRow["device"] = device.Id;
                }

                if (device.IsMonitor == true)
                {
                    // Monitor Status is offset by one against the 1..8 levels, so Status "2" shows
                    // the level-3 brightness text. int.Parse throws FormatException for a
                    // non-numeric Status.
                    dtRow["state"] = GetMonitorState(int.Parse(device.Status) + 1);
                }
                else
                {
                    // For other devices, Status itself is the reference key of the shown state
                    // text.
                    dtRow["state"] = getReferenceValue(device.Status);
                }

                // The grid's action column is unbound, so this value is not what the action combo
                // shows.
                dtRow["action"] = device.StatusGUI;

                dtListData.Rows.Add(dtRow);
            }

            // Side effect: each fill also refreshes both check boxes from the process layer.
            GetAskUserCheckBoxValue();
            GetSwitchDevicesBoxValue();

            return dtListData;
        }

        //=================================================================================
        private void GetAskUserCheckBoxValue()
        {
            // Copies the process layer's ask-before-switching flag into its check box.
            IPowerSavingUtilitySet psuSet = (IPowerSavingUtilitySet)base.ProcessLayer.ConcreteSet;

            CheckBox checkAsk = getItemById<CheckBox>((int)EnumIDStore.PSU_AskBeforeSwitchCheck);
            if (checkAsk != null)
            {
                checkAsk.Checked = psuSet.AskUserBeforeSwitchingDevices;
            }
        }

        //=================================================================================
        private void GetSwitchDevicesBoxValue()
        {
            IPowerSavingUtilitySet psuSet = (IPowerSavingUtilitySet)base.ProcessLayer.ConcreteSet;

            CheckBox checkSwitch = getItemById<CheckBox>((int)EnumIDStore.PSU_InitSwitchCheck);
            if (checkSwitch != null)
            {
                // When switching now is not available, the box is disabled and its checked state
                // is left unchanged.
                if (psuSet.SwitchDevicesNowAvailable == true)
                {
                    checkSwitch.Enabled = true;
                    checkSwitch.Checked = psuSet.SwitchDevicesNow;
                }
                else
                {
                    checkSwitch.Enabled = false;
                }
            }
        }

        private void SetAskUserCheckBoxValue()
        {
            // Reverse of GetAskUserCheckBoxValue: writes the check box state into the process
            // layer. Nothing is written when the box is absent.
            CheckBox checkAsk = getItemById<CheckBox>((int)EnumIDStore.PSU_AskBeforeSwitchCheck);
            IPowerSavingUtilitySet psuSet = (IPowerSavingUtilitySet)base.ProcessLayer.ConcreteSet;
            if (checkAsk != null)
            {
                psuSet.AskUserBeforeSwitchingDevices = checkAsk.Checked;
            }
        }

        //=================================================================================
        private void SetSwitchDevicesCheckBoxValue()
        {
            // Reverse of GetSwitchDevicesBoxValue. The flag is written even while the box is
            // disabled, using whatever state it shows.
            CheckBox checkSwitch = getItemById<CheckBox>((int)EnumIDStore.PSU_InitSwitchCheck);
            IPowerSavingUtilitySet psuSet = (IPowerSavingUtilitySet)base.ProcessLayer.ConcreteSet;
            if (checkSwitch != null)
            {
                psuSet.SwitchDevicesNow = checkSwitch.Checked;
            }
        }

        //=================================================================================
        private DeviceSet GetDeviceSet(string p_strDeviceId, DeviceSet[] p_rDeviceList)
        {
            // Linear search by exact, case-sensitive Id comparison. The first match wins, and null
            // is returned when nothing matches.
            foreach (DeviceSet device in p_rDeviceList)
            {
                if (p_strDeviceId == device.Id)
                {
                    return device;
                }
            }
            return null;
        }

        //=================================================================================
        private void FillActionComboBoxForDevices(DataGridViewComboBoxCell p_rComboBoxCell)
        {
            // Lists the seven action texts from ItemAction_Off through ItemAction_TOGGLE, which
            // are all the texts GetDeviceState(int) can return.
            if (p_rComboBoxCell != null)
            {
                p_rComboBoxCell.Items.Clear();
                p_rComboBoxCell.Items.AddRange(getReferenceValue("ItemAction_Off"),
                                                getReferenceValue("ItemAction_On"),
                                                getReferenceValue("ItemAction_NoAction"),
                                                getReferenceValue("ItemAction_NotPresent"),
                                                getReferenceValue("ItemAction_DisabledInSwitch"),
                                                getReferenceValue("ItemAction_DisabledInBios"),
                                                getReferenceValue("ItemAction_TOGGLE"));
            }
        }

        //=================================================================================
        private void FillActionComboBox(DataGridViewComboBoxCell p_rComboBoxCell)
        {
            // Offers only three choices for a non-monitor device. Clear runs first, so refilling
            // an existing cell does not duplicate entries.
            if (p_rComboBoxCell != null)
            {
                p_rComboBoxCell.Items.Clear();
                p_rComboBoxCell.Items.AddRange(getReferenceValue("ItemAction_Off"),
                                                getReferenceValue("ItemAction_On"),
                                                getReferenceValue("ItemAction_NoAction"));
            }
        }

        //=================================================================================
        private void FillActionComboBoxForMonitor(DataGridViewComboBoxCell p_rComboBoxCell)
        {
            if (p_rComboBoxCell != null)
            {
                // Levels 1 to 8 in ascending order, one entry per level up to
                // m_iMonitorStateCount, each text built by BuildMonitorStateString.
                p_rComboBoxCell.Items.Clear();
                getReferenceValue("ItemState_Brightness");
                p_rComboBoxCell.Items.AddRange(BuildMonitorStateString(1),
                                               BuildMonitorStateString(2),
                                               BuildMonitorStateString(3),
                                               BuildMonitorStateString(4),
                                               BuildMonitorStateString(5),
                                               BuildMonitorStateString(6),
                                               BuildMonitorStateString(7),
                                               BuildMonitorStateString(8));
            }
        }

        //=================================================================================
        private void ReadAndDisplayDeviceSettings()
        {
            // Refreshes the main grid's action and state cells from a fresh device list read from
            // the process layer. That list is local, so m_rDeviceList is left as it was. Rows
            // whose deviceId is missing or has no match keep their values.
            DataGridView viewDevices = getItemById<DataGridView>((int)EnumIDStore.PSU_ViewDevices);
            if (viewDevices != null)
            {
                IPowerSavingUtilitySet psuSet = ((IPowerSavingUtilitySet)base.ProcessLayer.ConcreteSet);
                DeviceSet[] rDeviceList = psuSet.GetDeviceList();

                foreach (DataGridViewRow viewRow in viewDevices.Rows)
                {
                    if (viewRow.Cells["action"] != null)
                    {
                        if (viewRow.Cells["deviceId"] != null)
                        {
                            if (viewRow.Cells["deviceId"].Value != null)
                            {
                                string sDeviceId = viewRow.Cells["deviceId"].Value.ToString();
                                DeviceSet setDevice = GetDeviceSet(sDeviceId, rDeviceList);
                                if (setDevice != null)
                                {
                                    if (setDevice.IsMonitor == true)
                                    {
                                        // action shows the stored setting (StatusGUI), and state
                                        // shows the current level from Status plus one, as in
                                        // BuildAndFillDataSource.
                                        String sMonitorState = GetMonitorState(setDevice.StatusGUI);
                                        viewRow.Cells["action"].Value = sMonitorState;

                                        String sCurrentMonitorState = GetMonitorState(int.Parse(setDevice.Status) + 1);
                                        viewRow.Cells["state"].Value = sCurrentMonitorState;
                                    }
                                    else
                                    {
                                        String sDeviceState = GetDeviceState(setDevice.StatusGUI);
                                        viewRow.Cells["action"].Value = sDeviceState;

                                        viewRow.Cells["state"].Value = getReferenceValue(setDevice.Status);
                                    }
                                }
                            }
                        }
                    }
                }

                // The check boxes are refreshed too, so the whole page matches the process layer.
                GetAskUserCheckBoxValue();
                GetSwitchDevicesBoxValue();
            }

            viewDevices.Refresh();
        }

        //=================================================================================
        private bool GetDeviceSettingsFromGridView()
        {
            bool bResult = true;

            // Both check boxes are pushed to the process layer first. Then each row's action text
            // is turned back into a StatusGUI id on the matching DeviceSet in m_rDeviceList.
            SetAskUserCheckBoxValue();
            SetSwitchDevicesCheckBoxValue();

            DataGridView viewDevices = getItemById<DataGridView>((int)EnumIDStore.PSU_ViewDevices);
            if (viewDevices != null)
            {
                foreach (DataGridViewRow viewRow in viewDevices.Rows)
                {
                    if (viewRow.Cells["deviceId"] != null)
                    {
                        if (viewRow.Cells["deviceId"].Value != null)
                        {
                            string sDeviceId = viewRow.Cells["deviceId"].Value.ToString();
                            DeviceSet setDevice = GetDeviceSet(sDeviceId, m_rDeviceList);
                            if (setDevice != null)
                            {
                                if (setDevice.IsMonitor == true)
                                {
                                    // A monitor text that matches no level becomes level 8, and a
                                    // device text that matches no action becomes eNoAction.
                                    int iStatusId = GetMonitorState(viewRow.Cells["action"].Value.ToString());
                                    setDevice.StatusGUI = iStatusId;
                                }
                                else
                                {
                                    int iStatusId = GetDeviceState(viewRow.Cells["action"].Value.ToString());
                                    setDevice.StatusGUI = iStatusId;
                                }
                            }
                        }
                    }
                }
            }
            return bResult;
        }

        //=================================================================================
        private int GetMonitorState(String p_strValue)
        {
            // Reverse lookup: builds the text of each level from 1 to 8 and returns the first
            // level whose text equals the input. The level-4 text gives 4; any other text,
            // including null, gives 8.
            for (int i = 1; i <= m_iMonitorStateCount; i++)
            {
                String strMonitorState = BuildMonitorStateString(i);
                if (strMonitorState == p_strValue)
                {
                    return i;
                }
            }
            return m_iMonitorStateCount;
        }

        //=================================================================================
        private String GetMonitorState(int p_iMonitorState)
        {
            // Starts from the level-8 text, so any number outside 1..8 (0, negative or 9) returns
            // it. For example, 5 gives the level-5 text and 0 gives the level-8 text.
            String strState = BuildMonitorStateString(m_iMonitorStateCount);
            for (int i = 1; i <= m_iMonitorStateCount; i++)
            {
                if (i == p_iMonitorState)
                {
                    strState = BuildMonitorStateString(i);
                    break;
                }
            }
            return strState;
        }

        //=================================================================================
        private string BuildMonitorStateString(int p_iCount)
        {
            // The key is formed by appending the level number, so 3 gives
            // "ItemState_Brightness_3".
            String strResult = getReferenceValue("ItemState_Brightness_" + p_iCount);

            return strResult;
        }

        //=================================================================================
        private String GetDeviceState(int p_iDeviceState)
        {
            // Maps an eDeviceState value to its localized action text. Any value not listed, such
            // as eNoAction, gives the ItemAction_NoAction text.
            String strState = getReferenceValue("ItemAction_NoAction");

            if (p_iDeviceState == (int)eDeviceState.eOff)
            {
                strState = getReferenceValue("ItemAction_Off");
            }
            else if (p_iDeviceState == (int)eDeviceState.eOn)
            {
                strState = getReferenceValue("ItemAction_On");
            }
            else if (p_iDeviceState == (int)eDeviceState.eNotPresent)
            {
                strState = getReferenceValue("ItemAction_NotPresent");
            }
            else if (p_iDeviceState == (int)eDeviceState.eDisabledInSwitch)
            {
                strState = getReferenceValue("ItemAction_DisabledInSwitch");
            }
            else if (p_iDeviceState == (int)eDeviceState.eDisabledInBios)
            {
                strState = getReferenceValue("ItemAction_DisabledInBios");
            }
            else if (p_iDeviceState == (int)eDeviceState.eTOGGLE)
            {
                strState = getReferenceValue("ItemAction_TOGGLE");
            }

            return strState;
        }

        //=================================================================================
        private int GetDeviceState(String p_strDeviceState)
        {
            // Text that matches no localized action maps to eNoAction. Matching compares
            // exact localized strings, so it depends on the same reference texts used to fill the
            // combo box.
            eDeviceState eResult = eDeviceState.eNoAction;
            // The checks run in this order, so if two reference texts were identical the earlier
            // state would win.
            if (p_strDeviceState == getReferenceValue("ItemAction_Off"))
            {
                eResult = eDeviceState.eOff;
            }
            else if (p_strDeviceState == getReferenceValue("ItemAction_On"))
            {
                eResult = eDeviceState.eOn;
            }
            else if (p_strDeviceState == getReferenceValue("ItemAction_NotPresent"))
            {
                eResult = eDeviceState.eNotPresent;
            }
            else if (p_strDeviceState == getReferenceValue("ItemAction_DisabledInSwitch"))
            {
                eResult = eDeviceState.eDisabledInSwitch;
            }
            else if (p_strDeviceState == getReferenceValue("ItemAction_DisabledInBios"))
            {
                eResult = eDeviceState.eDisabledInBios;
            }
            else if (p_strDeviceState == getReferenceValue("ItemAction_TOGGLE"))
            {
                eResult = eDeviceState.eTOGGLE;
            }

            return (int)eResult;
        }
    }
}
