using System;
using System.Reflection;
using System.Windows.Forms;
using System.Data;
using System.IO;
using System.Drawing;
using de.mirinia.quaberen.mobile.silverline2.presentation.Diagnostics;
using de.mirinia.quaberen.mobile.silverline2.presentation.gui.process_layer;

namespace de.mirinia.quaberen.mobile.silverline2.presentation.gui.view_layer
{
   /// <summary>
   /// Controller for the wireless tool: it binds the device list to two grids, writes user choices
   /// back to the process layer and turns process layer events into tray balloon tips.
   /// </summary>
   public class ControllerWireless : ControllerBase
   {
      #region Class level members

      /// <summary>
      /// Enum defines the kinds of wireless devices.
      /// </summary>
      private enum eDevices
      {
         bluetooth = 0,
         wlan,
         umts
      }

      /// <summary>
      /// Variable from type DeviceSet array, which holds a list of available devices.
      /// </summary>
      private DeviceSet[] m_rDeviceList;

      /// <summary>
      /// One ToolTip serves every call of WS_ShowToolTip.
      /// </summary>
      private ToolTip m_rToolTip = new ToolTip();
      #endregion

      #region Constructors and Destructor
      /// <summary>
      /// Initializing contructor, setting all necessary references.
      /// </summary>
      public ControllerWireless(GUIViewLayer p_viewLayer, ProcessLayer p_processLayer)
         : base(p_viewLayer, p_processLayer)
      {
         // Lets the base class reach the members of this derived controller.
         this.DerivedInstance = this;
      }
      #endregion

      #region Private Methods

      /// <summary>
      /// Formats the painted DataGridView like the summary view.
      /// </summary>
      private void dataGridDevicesView_Paint(object sender, PaintEventArgs e)
      {
         DataGridView view = (DataGridView)sender;
         if (view != null)
         {
            SetSummaryViewFormat(view);
         }
      }

      #endregion

      #region event handler for viewlayer
      /// <summary>
      /// Order matters here: the device list must be fetched before the grids are built and bound,
      /// because the RowsAdded handler and BuildAndFillDataSource both read m_rDeviceList.
      /// </summary>
      public override void Init()
      {

         //Register for Wireless event method with process layer
         ((WirelessSet)ProcessLayer.ConcreteSet).SetEvent += new WirelessSet.SetEventHandler(ProcessLayerEventHandler);

         //Open event channel with process layer to accomplish events about wlan device state changes
         bool eventChannelOpened = ((WirelessSet)ProcessLayer.ConcreteSet).setEventChannelState(true);
         // A failed channel is only logged; the tool keeps running without live device events.
         if (!eventChannelOpened)
         {
            LogManager.Error(this, "Event channel could not be opened!");
         }


         //Register close method on viewlayer form
         ViewLayer.FormClosing += new FormClosingEventHandler(ViewLayerClosing);

         //Register resize event on viewlayer form
         ViewLayer.Resize += new EventHandler(ViewLayer_Resize);

         //Build the context menu of the tray icon
         NotifyIcon trayIcon = getItemById<NotifyIcon>((int)EGUI_COMPONENT.TOOL_TRAY_ICON);

         ContextMenuStrip menuStrip = new ContextMenuStrip();
         ToolStripMenuItem contextMenuItem_Close = new ToolStripMenuItem();
         contextMenuItem_Close.Text = getReferenceValue("TrayMenuItem_ItemClose");
         contextMenuItem_Close.Click += new EventHandler(CloseMenuClicked);

         ToolStripMenuItem contextMenuItem_Config = new ToolStripMenuItem();
         contextMenuItem_Config.Text = getReferenceValue("TrayMenuItem_ItemConfig");
         contextMenuItem_Config.Click += new EventHandler(StartConfigMenuClicked);
         
         ToolStripMenuItem contextMenuItem_Info = new ToolStripMenuItem();
         contextMenuItem_Info.Text = getReferenceValue("TrayMenuItem_ItemInfo");
         contextMenuItem_Info.Click += new EventHandler(InfoMenuClicked);

         ToolStripSeparator seperator = new ToolStripSeparator();

         menuStrip.Items.Add(contextMenuItem_Info);
         menuStrip.Items.Add(contextMenuItem_Config);
         menuStrip.Items.Add(seperator);
         menuStrip.Items.Add(contextMenuItem_Close);

         // The menu is built even without a tray icon and is then simply not attached.
         if (trayIcon != null)
         {
            trayIcon.ContextMenuStrip = menuStrip;
         }

         //Initialize SystemInfoForm
         Label versionLabel = getItemById<Label>((int)EGUI_COMPONENT.WIRELESS_SYSTEM_INFO_VERSION_LABEL_VALUE);
         if (versionLabel != null)
         {
            versionLabel.Text = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString();
         }

         //Get the devices from hardware layer
         IWirelessSet setProcessLayer = (IWirelessSet)ProcessLayer.ConcreteSet;
         // This snapshot is also what user choices are written into before they are sent back in
         // WL_ExpertShowNextView.
         m_rDeviceList = setProcessLayer.GetDeviceList();


         //Initialize Result DataGridView
         DataGridView resultView = BuildDataGridViewDevices(EGUI_COMPONENT.WIRELESS_VIEW_RESULT);
         // With EditOnEnter the action combo box opens as soon as its cell is entered, so one tap
         // is enough to change a device.
         resultView.EditMode = DataGridViewEditMode.EditOnEnter;

         //Initialize Summary DataGridView
         DataGridView dataGridViewSummaryView = BuildDataGridViewDevices(EGUI_COMPONENT.WIRELESS_SUMMARY_VIEW_SUMMARY);


         //Register DataGridView Devices Paint event
         if (resultView != null)
         {
            // The summary grid is greyed again on every paint, because rebinding creates new rows
            // whose styles are not grey.
            dataGridViewSummaryView.Paint += new PaintEventHandler(dataGridDevicesView_Paint);

            //Build data source for Views and fill with data
            BindingSource bindingsource = new BindingSource();
            // Only the result grid is bound here; the summary grid is filled later by
            // BuildGridViewForSummaryView after settings are applied.
            bindingsource.DataSource = BuildAndFillDataSource();
            resultView.DataSource = bindingsource;
            // Mono raises no RowsAdded for bound rows, so the rows are filled here as well.
            view_RowsAdded(resultView, null);
         }
      }

      #endregion

      #region public methods

      /// <summary>
      /// Method sets the default settings for wireless devices if the user has chosen so,
      /// shows the device states in the DataGridView and shows the result with text and image.
      /// </summary>
      public void WL_SetDefaultSettingsForWireless()
      {
         // Each branch picks a label text and image by resource key; the image path is resolved
         // relative to the executable folder.
         if (getItemById<RadioButton>((int)EGUI_COMPONENT.WIRELESS_BEGINNER_RADIO_YES).Checked)
         {
            IWirelessSet setProcessLayer = (IWirelessSet)ProcessLayer.ConcreteSet;
            if (setProcessLayer.SetDefaultSettingsForWireless())
            {
               // The grid is refreshed from the hardware only on success, so after a failure it
               // still shows the previous states.
               ReadAndDisplayDeviceSettings();

               //Set label text to succesfully
               getItemById<Label>((int)EGUI_COMPONENT.WIRELESS_SETSTATUS_LABEL).Text = getReferenceValue("DefaultSettingsSuccessText");
               string strExeFilePath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
               getItemById<PictureBox>((int)EGUI_COMPONENT.SET_STATUS_WIRELESS_PICTURE).Image = Image.FromFile(Path.Combine(strExeFilePath, getReferenceValue("DefaultSettingsSuccessImage")));
            }
            else
            {
               getItemById<Label>((int)EGUI_COMPONENT.WIRELESS_SETSTATUS_LABEL).Text = getReferenceValue("DefaultSettingsFailedText");
               string strExeFilePath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
               getItemById<PictureBox>((int)EGUI_COMPONENT.SET_STATUS_WIRELESS_PICTURE).Image = Image.FromFile(Path.Combine(strExeFilePath, getReferenceValue("DefaultSettingsFailedImage")));
            }
         }
         else
         {
            //Set label text to no action
            getItemById<Label>((int)EGUI_COMPONENT.WIRELESS_SETSTATUS_LABEL).Text = getReferenceValue("DefaultSettingsNoNText");
            string strExeFilePath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            getItemById<PictureBox>((int)EGUI_COMPONENT.SET_STATUS_WIRELESS_PICTURE).Image = Image.FromFile(Path.Combine(strExeFilePath, getReferenceValue("DefaultSettingsNoNImage")));
         }
      }

      /// <summary>
      /// Method set Wireless MCU's like specified by user in the expert mode.
      /// </summary>
      /// <param name="value">int value of pressed button</param>
      public void WL_ExpertShowNextView(int value)
      {
         //First we read the settings from gui and put them to local data storage list 
         if (GetDeviceSettingsFromGridView())
         {
            //Then we set drivers and check for errors
            //Set the new device settings to hardware and to flash
            if (((IWirelessSet)ProcessLayer.ConcreteSet).SetUserSettingsForWireless(m_rDeviceList))
            {
               LogManager.Debug(this, "SetUserSettingsForWireless (processlayer) has finished successfully.");
               //Set the newest settings to the data grid views
               BuildGridViewForSummaryView();
               // The summary grid is rebuilt from m_rDeviceList before the result grid is reread
               // from the hardware, so the summary shows what was requested.
               ReadAndDisplayDeviceSettings();

               getItemById<Label>((int)EGUI_COMPONENT.WIRELESS_EXPERT_SETSTATUS_LABEL).Text = getReferenceValue("ExpertStateSuccessText");
               string strExeFilePath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
               getItemById<PictureBox>((int)EGUI_COMPONENT.WIRELESS_EXPERT_PICTURE).Image = Image.FromFile(Path.Combine(strExeFilePath, getReferenceValue("ExpertStateSuccessImage")));
            }
            else
            {
               getItemById<Label>((int)EGUI_COMPONENT.WIRELESS_EXPERT_SETSTATUS_LABEL).Text = getReferenceValue("ExpertStateFailedText");
               string strExeFilePath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
               getItemById<PictureBox>((int)EGUI_COMPONENT.WIRELESS_EXPERT_PICTURE).Image = Image.FromFile(Path.Combine(strExeFilePath, getReferenceValue("ExpertStateFailedImage")));

               LogManager.Error(this, "SetUserSettingsForWireless (processlayer) has finished with error!");
            }
         }
         else
         {
            getItemById<Label>((int)EGUI_COMPONENT.WIRELESS_EXPERT_SETSTATUS_LABEL).Text = getReferenceValue("ExpertStateFailedText");
            string strExeFilePath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            getItemById<PictureBox>((int)EGUI_COMPONENT.WIRELESS_EXPERT_PICTURE).Image = Image.FromFile(Path.Combine(strExeFilePath, getReferenceValue("ExpertStateFailedImage")));
         }
      }

      private void BuildGridViewForSummaryView()
      {
         //Build up the grid view for the summary view
         DataGridView summaryDataGridView = getItemById<DataGridView>((int)EGUI_COMPONENT.WIRELESS_SUMMARY_VIEW_SUMMARY);

         if (summaryDataGridView != null)
         {
            //Build data source for Views and fill with data
            BindingSource bindingsource = new BindingSource();
            bindingsource.DataSource = BuildAndFillDataSource();
            summaryDataGridView.DataSource = bindingsource;
            view_RowsAdded(summaryDataGridView, null);

            //Set view color
            SetSummaryViewFormat(summaryDataGridView);
         }
      }

      /// <summary>
      /// Greys every cell and makes every row read-only so the summary view cannot be edited. Cells
      /// of another type are skipped by the null checks.
      /// </summary>
      private void SetSummaryViewFormat(DataGridView view)
      {
         foreach (DataGridViewRow row in view.Rows)
         {
            DataGridViewTextBoxCell textBoxInRowDevice = row.Cells["device"] as System.Windows.Forms.DataGridViewTextBoxCell;
            DataGridViewComboBoxCell comboBoxInRowAction = row.Cells["action"] as System.Windows.Forms.DataGridViewComboBoxCell;
            DataGridViewTextBoxCell textBoxInRowDescription = row.Cells["description"] as System.Windows.Forms.DataGridViewTextBoxCell;
            DataGridViewTextBoxCell textBoxInRowState = row.Cells["state"] as System.Windows.Forms.DataGridViewTextBoxCell;

            if (textBoxInRowDevice != null)
            {
               textBoxInRowDevice.Style.ForeColor = Color.Gray;
            }

            if (comboBoxInRowAction != null)
            {
               comboBoxInRowAction.Style.ForeColor = Color.Gray;
               // DisplayStyle Nothing hides the drop-down button so the action cell looks like
               // plain text.
               comboBoxInRowAction.DisplayStyle = DataGridViewComboBoxDisplayStyle.Nothing;
            }

            if (textBoxInRowDescription != null)
            {
               textBoxInRowDescription.Style.ForeColor = Color.Gray;
            }

            if (textBoxInRowState != null)
            {
               textBoxInRowState.Style.ForeColor = Color.Gray;
            }

            //Make rows within the dataGridView readonly
            row.ReadOnly = true;
         }
      }

      /// <summary>
      /// Method sets a tool tip with title and text from the language file to the picture box
      /// with the given id.
      /// </summary>
      /// <param name="value">Picture Box ID</param>
      public void WS_ShowToolTip(int value)
      {
         string strTitle = String.Empty;
         string strText = String.Empty;

         ToolTip toolTip = m_rToolTip;
         // Any id without its own case falls back to the confirm texts.
         switch (value)
         {
            case (int)EGUI_COMPONENT.WIRELESS_BUTTON_OPERATEANDOSCONFIRMEDSUCCESNO:
               strTitle = "ToolTipTitleConfirm";
               strText = "ToolTipConfirm";
               break;
            case (int)EGUI_COMPONENT.WIRELESS_ACTIVATE_CONFIGURATION_BUTTON:
               strTitle = "ToolTipTitleActivateConfig";
               strText = "ToolTipActivateConfig";
               break;
            default:
               strTitle = "ToolTipTitleConfirm";
               strText = "ToolTipConfirm";
               break;
         }

         toolTip.ToolTipTitle = getReferenceValue(strTitle);
         // AutoPopDelay is in milliseconds, so the tip stays 8 seconds.
         toolTip.AutoPopDelay = 8000;
         toolTip.SetToolTip(getItemById<PictureBox>(value), getReferenceValue(strText));
      }
      #endregion

      #region private methods

      /// <summary>
      /// Closes the application from the tray menu.
      /// </summary>
      private void CloseMenuClicked(object sender, EventArgs e)
      {
         ViewLayer.Close();
      }

      /// <summary>
      /// Shows the configuration form from the tray menu.
      /// </summary>
      private void StartConfigMenuClicked(object sender, EventArgs e)
      {
         ViewLayer.SuspendLayout();
         ViewLayer.WindowState = FormWindowState.Normal;
         ViewLayer.ShowInTaskbar = true;
         ViewLayer.Focus();
         ViewLayer.ResumeLayout();
      }

      /// <summary>
      /// Shows the system info form from the tray menu.
      /// </summary>
      private void InfoMenuClicked(object sender, EventArgs e)
      {
         SystemInfoMenu_Clicked();
      }

      /// <summary>
      /// The FormClosing path removes the tray icon; this resize handler does nothing for now.
      /// </summary>
      private void ViewLayer_Resize(object sender, EventArgs e)
      {
      }

      /// <summary>
      /// Sets the image and fills the action combo box of every device row.
      /// </summary>
      private void view_RowsAdded(object sender, DataGridViewRowsAddedEventArgs e)
      {
         DataGridView view = (DataGridView)sender;

         // All rows are walked on every RowsAdded event, not just the added range, so the cost
         // grows with the row count times the number of adds.
         foreach (DataGridViewRow row in view.Rows)
         {
            DataGridViewTextBoxCell textBoxInRowDevice = row.Cells["device"] as DataGridViewTextBoxCell;
            if (textBoxInRowDevice != null)
            {
               DataGridViewComboBoxCell comboBoxInRowAction = row.Cells["action"] as DataGridViewComboBoxCell;
               if (comboBoxInRowAction != null)
               {
                  DataGridViewImageCell imageInRow = row.Cells["image"] as DataGridViewImageCell;
                  string strExeFilePath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                  if (imageInRow != null)
                  {
                     // The icon file is loaded again for every row on every event.
                     imageInRow.Value = new Bitmap(Path.Combine(strExeFilePath, "images", "icon.ico"));
                  }

                  string strDeviceId = row.Cells["deviceId"].Value.ToString();
                  DeviceSet deviceSet = GetDeviceSet(strDeviceId, m_rDeviceList);
                  // Rows whose id is not in m_rDeviceList keep an empty combo box.
                  if ((deviceSet != null) && (textBoxInRowDevice.Value != null))
                  {
                     FillActionComboBoxForDevices(comboBoxInRowAction);
                     // The cell value must be one of the texts added just above, else the combo
                     // box cell has no matching item.
                     comboBoxInRowAction.Value = GetDeviceStateDescription(deviceSet.StatusGUI);
                  }
               }
            }
         }
      }

      /// <summary>
      /// Hides and releases the tray icon when the form is closing.
      /// </summary>
      private void ViewLayerClosing(object sender, FormClosingEventArgs e)
      {
         NotifyIcon trayIcon = getItemById<NotifyIcon>((int)EGUI_COMPONENT.TOOL_TRAY_ICON);
         if (trayIcon != null)
         {
            // Hiding before disposing removes the icon from the tray at once instead of leaving it
            // until the mouse passes over it.
            trayIcon.Visible = false;
            trayIcon.Dispose();
         }
      }

      /// <summary>
      /// method handles all callbacks from hardware layer.
      /// </summary>
      public override void ProcessLayerEventHandler(object sender, ProcessLayerEventArgs processLayerEventArg)
      {
         //Forward all event stuff to balloon tip text of tray icon.
         string device = processLayerEventArg.nameOfDevice;
         string eventType = processLayerEventArg.nameOfEvent;
         string deviceState = processLayerEventArg.valueOfEvent;

         //Set balloon tip text and show it
         Item trayIconItem = ViewLayer.getItemById((int)EGUI_COMPONENT.TOOL_TRAY_ICON);
         // The item is checked to be a NotifyIcon before it is cast, so a different component
         // under this id just drops the event.
         if ((trayIconItem != null) && (trayIconItem.component.GetType() == typeof(NotifyIcon)))
         {
            NotifyIcon notifyIcon = getItemById<NotifyIcon>((int)EGUI_COMPONENT.TOOL_TRAY_ICON);
            // Example: device "wlan", event "state", value "on" gives the text "wlan - state -
            // on".
            notifyIcon.BalloonTipText = device + " - " + eventType + " - " + deviceState;
            ((NotifyIcon)(getItemById((int)EGUI_COMPONENT.TOOL_TRAY_ICON).component)).BalloonTipTitle = "Wireless Event";
            ((NotifyIcon)trayIconItem.component).ShowBalloonTip(10);
         }
      }

      /// <summary>
      /// Shows the system info form.
      /// </summary>
      public override void SystemInfoMenu_Clicked()
      {
         Form SystemInfoForm = getItemById<Form>((int)EGUI_COMPONENT.WIRELESS_INFOFORM);

         if (SystemInfoForm != null)
         {
            ViewLayer.WindowState = FormWindowState.Normal;

            SystemInfoForm.StartPosition = FormStartPosition.CenterParent;

            // A form that already exists is brought forward instead of opened a second time as a
            // dialog.
            if ((SystemInfoForm.WindowState == FormWindowState.Minimized) || (SystemInfoForm.Created == true))
            {
               SystemInfoForm.WindowState = FormWindowState.Normal;
               SystemInfoForm.Focus();
            }
            else
               SystemInfoForm.ShowDialog(ViewLayer);

         }
      }

      /// <summary>
      /// Builds the columns of the device DataGridView with the given id.
      /// </summary>
      private DataGridView BuildDataGridViewDevices(EGUI_COMPONENT p_eControlId)
      {
         // Shared by the result and summary grids; returns null if no grid has this id, and the
         // caller must check that.
         DataGridView dataGridView = getItemById<DataGridView>((int)p_eControlId);

         if (dataGridView != null)
         {
            //Register rows added event
            dataGridView.RowsAdded += new DataGridViewRowsAddedEventHandler(view_RowsAdded);
            
            //Adjust the size pf DatGridView
            dataGridView.AllowUserToAddRows = false;

            dataGridView.ScrollBars = ScrollBars.Both;

            // Columns are created by hand so that their names match the keys used in row.Cells
            // lookups across this class; renaming a column breaks those lookups.
            dataGridView.AutoGenerateColumns = false;

            //Customize the height of the DataGridView rows
            dataGridView.AllowUserToResizeRows = false;

            //Customize the width of the DataGridView columns
            dataGridView.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;

            //Customize column properties
            dataGridView.Columns.Clear();

            //Create image column for device state
            DataGridViewImageColumn imageColumn = new DataGridViewImageColumn();
            imageColumn.DataPropertyName = "image";
            imageColumn.HeaderText = "";
            imageColumn.Width = 50;
            imageColumn.Name = "image";
            imageColumn.AutoSizeMode = DataGridViewAutoSizeColumnMode.None;
            imageColumn.Resizable = DataGridViewTriState.False;
            imageColumn.ReadOnly = true;


            //Create not visible column for device status id
            DataGridViewTextBoxColumn statusGuiIdColumn = new DataGridViewTextBoxColumn();
            statusGuiIdColumn.DataPropertyName = "statusGuiId";
            statusGuiIdColumn.HeaderText = "statusGuiId";
            statusGuiIdColumn.Name = "statusGuiId";
            statusGuiIdColumn.Width = 20;
            statusGuiIdColumn.ReadOnly = true;
            // Hidden id columns are still bound so each row can be matched back to its DeviceSet.
            statusGuiIdColumn.Visible = false;

            //Create not visible column device id
            DataGridViewTextBoxColumn deviceIdColumn = new DataGridViewTextBoxColumn();
            deviceIdColumn.DataPropertyName = "deviceId";
            deviceIdColumn.Name = "deviceId";
            deviceIdColumn.Width = 20;
            deviceIdColumn.ReadOnly = true;
            deviceIdColumn.Visible = false;


            //Create visible column for device name
            DataGridViewTextBoxColumn deviceColumn = new DataGridViewTextBoxColumn();
            deviceColumn.DataPropertyName = "device";
            deviceColumn.HeaderText = getReferenceValue("ItemDevice");
            deviceColumn.Width = 125;
            deviceColumn.Name = "device";
            deviceColumn.ReadOnly = true;
         

            //Create not visible column for device description 
            DataGridViewTextBoxColumn descriptionColumn = new DataGridViewTextBoxColumn();
            descriptionColumn.DataPropertyName = "description";
            descriptionColumn.HeaderText = getReferenceValue("ItemDeviceDescription");
            descriptionColumn.Name = "description";
            descriptionColumn.Width = 250;
            descriptionColumn.ReadOnly = true;
            descriptionColumn.Visible = false;

            //Create visible column for device state
            DataGridViewTextBoxColumn stateColumn = new DataGridViewTextBoxColumn();
            stateColumn.DataPropertyName = "state";
            stateColumn.HeaderText = getReferenceValue("ItemState");
            stateColumn.Width = 125;
            stateColumn.Name = "state";
            stateColumn.ReadOnly = true;

            //Create columns for devices
            DataGridViewComboBoxColumn actionColumn = new DataGridViewComboBoxColumn();
            actionColumn.DisplayStyle = DataGridViewComboBoxDisplayStyle.ComboBox;
            DataGridViewComboBoxCell actionComboBox = new DataGridViewComboBoxCell();
            actionColumn.CellTemplate = actionComboBox;
            DataGridViewCellStyle actionComboBoxStyle = new DataGridViewCellStyle();
            actionComboBoxStyle.Font = new Font("Microsoft Sans Serif", 8F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            actionColumn.DefaultCellStyle = actionComboBoxStyle;
            actionColumn.HeaderText = getReferenceValue("ItemAction");
            actionColumn.AutoSizeMode = DataGridViewAutoSizeColumnMode.None;
            actionColumn.Width = 125;
            actionColumn.Name = "action";

            //Set row template
            dataGridView.RowTemplate.Height = 20;

            //Set row headers visible
            dataGridView.RowHeadersVisible = false;

            //Add columns to DataGridView columns collection
            dataGridView.Columns.Add(imageColumn);
            dataGridView.Columns.Add(statusGuiIdColumn);
            dataGridView.Columns.Add(deviceIdColumn);
            dataGridView.Columns.Add(deviceColumn);
            dataGridView.Columns.Add(descriptionColumn);
            dataGridView.Columns.Add(stateColumn);
            dataGridView.Columns.Add(actionColumn);
         }

         return dataGridView;
      }

      /// <summary>
      /// Builds a DataTable with one row per device.
      /// </summary>
      private DataTable BuildAndFillDataSource()
      {
         //Build data source
         System.Data.DataTable table = new System.Data.DataTable("device");
         // Column names must equal the DataPropertyName values set in BuildDataGridViewDevices, or
         // the cells stay empty.
         table.Columns.AddRange(new System.Data.DataColumn[6] {
            new System.Data.DataColumn("statusGuiId"),
            new System.Data.DataColumn("deviceId"),
            new System.Data.DataColumn("device"),
            new System.Data.DataColumn("description"),
            new System.Data.DataColumn("state"),
            new System.Data.DataColumn("action")});

         DataRow row = null;
         foreach (DeviceSet deviceSet in m_rDeviceList)
         {
            //Set properties
            row = table.NewRow();
            row["statusGuiId"] = deviceSet.StatusGUI;
            row["description"] = deviceSet.Caption;
            row["deviceId"] = deviceSet.Id;

            //Set device texts from language file
            string strDeviceDisplay = getReferenceValue(deviceSet.Id);
            // If the language file has no text for the device id, the raw id is shown instead.
            if ((strDeviceDisplay != null) && (strDeviceDisplay != String.Empty))
            {
               row["device"] = strDeviceDisplay;
            }
            else
            {
               row["device"] = deviceSet.Id;
            }

            row["state"] = getReferenceValue(deviceSet.Status);

            row["action"] = deviceSet.StatusGUI;

            table.Rows.Add(row);
         }

         //Get appropriate check box values
         GetAskUserCheckBoxValue();
         GetSwitchDevicesBoxValue();

         return table;
      }

      private void GetAskUserCheckBoxValue()
      {
         //Get the devices from hardware layer
         IWirelessSet setProcessLayer = (IWirelessSet)ProcessLayer.ConcreteSet;
         CheckBox checkBox = getItemById<CheckBox>((int)EGUI_COMPONENT.WIRELESS_CHECKBOX_ASKUSER);
         if (checkBox != null)
         {
            checkBox.Checked = setProcessLayer.AskUserBeforeSwitchingDevices;
         }
      }

      private void GetSwitchDevicesBoxValue()
      {
         //Get the devices from hardware layer
         IWirelessSet setProcessLayer = (IWirelessSet)ProcessLayer.ConcreteSet;
         CheckBox checkBox = getItemById<CheckBox>((int)EGUI_COMPONENT.WIRELESS_CHECKBOX_SWITCHDEVICES);
         if (checkBox != null)
         {
            // When switching is not available the box is disabled and its checked state is left as
            // it was.
            if (setProcessLayer.SwitchDevicesNowAvailable == true)
            {
               checkBox.Enabled = true;
               checkBox.Checked = setProcessLayer.SwitchDevicesNow;
            }
            else
            {
               checkBox.Enabled = false;
            }
         }
      }

      private void SetAskUserCheckBoxValue()
      {
         CheckBox checkBox = getItemById<CheckBox>((int)EGUI_COMPONENT.WIRELESS_CHECKBOX_ASKUSER);
         //Get the devices from hardware layer
         IWirelessSet setProcessLayer = (IWirelessSet)ProcessLayer.ConcreteSet;
         if (checkBox != null)
         {
            setProcessLayer.AskUserBeforeSwitchingDevices = checkBox.Checked;
         }
      }

      private void SetSwitchDevicesCheckBoxValue()
      {
         CheckBox checkBox = getItemById<CheckBox>((int)EGUI_COMPONENT.WIRELESS_CHECKBOX_SWITCHDEVICES);
         //Get the devices from hardware layer
         IWirelessSet setProcessLayer = (IWirelessSet)ProcessLayer.ConcreteSet;
         if (checkBox != null)
         {
            setProcessLayer.SwitchDevicesNow = checkBox.Checked;
         }
      }

      /// <summary>
      /// This method convert a string of a devie id into a DeviceSet.
      /// </summary>
      /// <param name="p_strDeviceId"></param>
      /// <returns></returns>
      private DeviceSet GetDeviceSet(string p_strDeviceId, DeviceSet[] p_rDeviceList)
      {
         foreach (DeviceSet deviceSet in p_rDeviceList)
         {
            if (p_strDeviceId == deviceSet.Id)
            {
               return deviceSet;
            }
         }

         return null;
      }

      /// <summary>
      /// Fills the action combo box cell with the action texts.
      /// </summary>
      private void FillActionComboBoxForDevices(DataGridViewComboBoxCell p_rComboBoxCell)
      {
         if (p_rComboBoxCell != null)
         {
            p_rComboBoxCell.Items.Clear();
            // Item order Off, On, NoAction; GetDeviceState and GetDeviceStateDescription compare
            // against these same texts.
            p_rComboBoxCell.Items.AddRange(getReferenceValue("ItemAction_Off"),
                                           getReferenceValue("ItemAction_On"),
                                           getReferenceValue("ItemAction_NoAction"));
         }
      }

      /// <summary>
      /// Reads the settings from the gui into the local device list.
      /// </summary>
      private bool GetDeviceSettingsFromGridView()
      {
         bool isGridRead = false;

         // The check box values are written to the process layer before the rows, independent of
         // whether the grid is found.
         SetAskUserCheckBoxValue();
         SetSwitchDevicesCheckBoxValue();

         DataGridView dataGridView = getItemById<DataGridView>((int)EGUI_COMPONENT.WIRELESS_VIEW_RESULT);

         if (dataGridView != null)
         {
            string strDeviceId;
            DeviceSet deviceSet;
            foreach (DataGridViewRow row in dataGridView.Rows)
            {
               if (row.Cells["deviceId"] != null)
               {
                  if (row.Cells["deviceId"].Value != null)
                  {
                     strDeviceId = row.Cells["deviceId"].Value.ToString();
                     deviceSet = GetDeviceSet(strDeviceId, m_rDeviceList);
                     if (null != deviceSet)
                     {
                        // The action text is turned back into a state id; any text that is neither
                        // Off nor On becomes eNoAction.
                        deviceSet.StatusGUI = GetDeviceState(row.Cells["action"].Value.ToString());
                     }
                  }
               }
            }

            isGridRead = true;
         }

         return (isGridRead);
      }

      /// <summary>
      /// Reads the device states from the hardware layer and shows them in the DataGridView.
      /// </summary>
      private void ReadAndDisplayDeviceSettings()
      {
         DataGridView view = getItemById<DataGridView>((int)EGUI_COMPONENT.WIRELESS_VIEW_RESULT);
         if (view != null)
         {
            IWirelessSet setProcessLayer = (IWirelessSet)ProcessLayer.ConcreteSet;
            // A fresh list is read from the hardware here, separate from m_rDeviceList.
            DeviceSet[] deviceList = setProcessLayer.GetDeviceList();

            foreach (DataGridViewRow row in view.Rows)
            {
               if ((row.Cells["action"] != null) && (row.Cells["state"] != null))
               {
                  if(row.Cells["deviceId"] != null)
                  {
                     if (row.Cells["deviceId"].Value != null)
                     {
                        string strDeviceId = row.Cells["deviceId"].Value.ToString();
                        DeviceSet deviceSet = GetDeviceSet(strDeviceId, deviceList);

                        //Set new device settings from hardware layer into data grid view
                        string strDeviceState = GetDeviceStateDescription(deviceSet.StatusGUI);
                        row.Cells["action"].Value = strDeviceState;

                        row.Cells["state"].Value = getReferenceValue(deviceSet.Status);
                     }
                  }
               }
            }

            //Read and save additional settings if so
            GetAskUserCheckBoxValue();
            GetSwitchDevicesBoxValue();
         }

         view.Refresh();
      }

      /// <summary>
      /// Convert from description into state id.
      /// </summary>
      /// <param name="p_strDeviceState"></param>
      /// <returns></returns>
      private int GetDeviceState(string p_strDeviceState)
      {
         eDeviceState deviceState = eDeviceState.eNoAction;
         if (p_strDeviceState == getReferenceValue("ItemAction_Off"))
         {
            deviceState = eDeviceState.eOff;
         }
         else if (p_strDeviceState == getReferenceValue("ItemAction_On"))
         {
            deviceState = eDeviceState.eOn;
         }

         // eNoAction is returned for "no action" and for any other text.
         return (int)deviceState;
      }

      /// <summary>
      /// Convert from state id into description.
      /// </summary>
      /// <param name="p_iDeviceState"></param>
      /// <returns></returns>
      private string GetDeviceStateDescription(int p_iDeviceState)
      {
         // Any id other than Off or On, including eNoAction, shows as "no action".
         string strDeviceStateDescription = getReferenceValue("ItemAction_NoAction");
         switch (p_iDeviceState)
         {
            case (int)(eDeviceState.eOff):
               strDeviceStateDescription = getReferenceValue("ItemAction_Off");
               break;

            case (int)(eDeviceState.eOn):
               strDeviceStateDescription = getReferenceValue("ItemAction_On");
               break;
         }

         return strDeviceStateDescription;
      }

      #endregion
   }
}
