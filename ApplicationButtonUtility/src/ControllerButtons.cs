using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text;
using System.Windows.Forms;
using System.Reflection;
using System.IO;
using System.Collections;
using de.mirinia.quaberen.mobile.silverline2.presentation.Diagnostics;
using de.mirinia.quaberen.mobile.silverline2.presentation.gui.process_layer;
using ViewLayer = de.mirinia.quaberen.mobile.silverline2.presentation.gui.view_layer.GUIViewLayer;


namespace de.mirinia.quaberen.mobile.silverline2.presentation.gui.view_layer
{
    /// <summary>
    /// Controller fuer die Application Buttons.
    /// </summary>
    public class ControllerButtons : ControllerBase
    {
        #region private attributes
        //Ermoeglicht einen index fuer den genutzen Button zu speichern
        private int m_iButtonsSelection;

        /// <summary>
        /// m_eButtons enthaelt alle AppllicationButtons
        /// </summary>
        private enum m_eButtons
        {
            /// <summary>
            /// The numeric values 731 to 735 do three jobs at once: they are kept in
            /// m_iButtonsSelection, used as control ids for the wizard check boxes
            /// (getItemById&lt;CheckBox&gt;(value)), and used as the prefix of resource keys such
            /// as "731_Image". Changing a value means changing the matching control id and resource
            /// key as well.
            /// </summary>
            SecurityButton = 731,
            MobilityCenter = 732,
            InfoButton = 733,
            EcoButton = 734,
            WirelessButton = 735
        }
        /// <summary>
        /// Ids of the expert view's labels and result picture.
        /// </summary>
        private enum EXPERT_VIEW_NAMES
        {
            ExpertSecurityButton_ASSIGNMENT_LABEL = 911,
            ExpertMobilityButton_ASSIGNMENT_LABEL = 912,
            ExpertInfoButton_ASSIGNMENT_LABEL = 913,
            ExpertEcoButton_ASSIGNMENT_LABEL = 914,
            ExpertWirelessButton_ASSIGNMENT_LABEL = 915,
            EXPERT_STARTBUTTON_STATE_LABEL = 941,
            EXPERT_STARTBUTTON_RESULT_LABEL = 942,
            EXPERT_STARTBUTTON_IMAGE = 946,
            ExpertSecurityButtonModelessView_ASSIGNMENT_LABEL = 961,
            ExpertMobilityButtonModelessView_ASSIGNMENT_LABEL = 962,
            ExpertInfoButtonModelessView_ASSIGNMENT_LABEL = 963,
            ExpertEcoButtonModelessView_ASSIGNMENT_LABEL = 964,
            ExpertWirelessButtonModelessView_ASSIGNMENT_LABEL = 965
        }
        /// <summary>
        /// Steps of the assistant that AB_AssistShowNextView is called with.
        /// </summary>
        private enum eAssistantDialog
        {
            DefaultSetting = 1,
            Dialog_Screen03 = 3
        }
        /// <summary>
        /// Hashtable enthaelt alle ApplicationButtons, und true wenn eines der Check Boxen selektiert wurden
        /// </summary>
        private Hashtable m_htCheckBoxButtons = new Hashtable();
        //One ToolTip serves every call of AB_ShowToolTip
        private ToolTip m_oToolTip = new ToolTip();
        #endregion

        #region public methods
        /// <summary>
        /// Konstruktor.
        /// </summary>
        /// <param name="p_viewLayer">View Layer instance.</param>
        /// <param name="p_processLayer">Process Layer instance.</param>
        public ControllerButtons(GUIViewLayer p_viewLayer, ProcessLayer p_processLayer)
            : base(p_viewLayer, p_processLayer)
        {
            // Registers this instance with the base controller before Init runs, so base code that
            // dispatches through DerivedInstance already reaches this class.
            base.DerivedInstance = this;
        }
        /// <summary>
        /// Aktionen die noetig sind um den Controller zu initialisieren.
        /// </summary>
        public override void Init()
        {
            //Voraussetzung fuer den Eventhandler des WMI Events 
            ((ApplicationButtonSet)base.ProcessLayer.ConcreteSet).SetEvent += new ApplicationButtonSet.SetEventHandler(this.ProcessLayerEventHandler);
            //oeffne eine Channel zum Empfang von WMI Events, von der Bibliothek
            bool bState = ((ApplicationButtonSet)base.ProcessLayer.ConcreteSet).setEventChannelState(true);
            // A failed channel open is only logged; initialisation continues, and the tray and
            // configuration UI still work, but no button notices will arrive.
            if (!bState)
            {
                // The handler was attached before the channel was opened, so any event raised as
                // soon as the channel opens is already delivered to ProcessLayerEventHandler.
                LogManager.Error(this, "Event channel could not be opened!");
            }            
            //Schlist das Fenster beim Anklicken des Quadrats, in der rechten oberen Ecke 
            ViewLayer.FormClosing += new System.Windows.Forms.FormClosingEventHandler(ViewLayerClosing);
            //Aktion bei Groessen Aenderung des GUI
            ViewLayer.Resize += new EventHandler(ViewLayer_Resize);
            //Holt die einzelnen items
            base.ViewLayer.getComponents();
            //holt die Referenz auf das dialogfenster fuer den NotifyIcon
            //Hier wird das NotifyIcon definiert, und der Ort der Erstellung
            NotifyIcon oNotifyIcon = getItemById<System.Windows.Forms.NotifyIcon>((int)ViewLayer.Names.TrayIcon);
            //Erstellt ein Kontext-Menue.
            System.Windows.Forms.ContextMenuStrip oContextMenuStrip = new System.Windows.Forms.ContextMenuStrip();
            //Beschreibt ein Menue, "Close". 
            System.Windows.Forms.ToolStripMenuItem oToolStripMenuItem_CloseMenuItem = new ToolStripMenuItem();
            //Benennt den Menue-Schalter.
            oToolStripMenuItem_CloseMenuItem.Text = base.getReferenceValue("TrayMenuItem_ItemClose");
            //Aktion zum Menueschalter, das Anwendung beendet wird.
            oToolStripMenuItem_CloseMenuItem.Click += new EventHandler(CloseMenuClicked);

            //beschrebt Menue, "Configuration"
            System.Windows.Forms.ToolStripMenuItem oToolStripMenuItem_StartConfigMenuItem = new ToolStripMenuItem();
            //Benennt Menue-Schalter.
            oToolStripMenuItem_StartConfigMenuItem.Text = base.getReferenceValue("TrayMenuItem_ItemConfig");
            //Aktion zum Menueschalter, das das Fenster angezeigt wird.
            oToolStripMenuItem_StartConfigMenuItem.Click += new EventHandler(StartConfigMenuClicked);

            // beschreibt Menue, "Info"
            ToolStripMenuItem oToolStripMenuItem_InfoMenuItem = new ToolStripMenuItem();
            //Benennt Menue-Schalter.
            oToolStripMenuItem_InfoMenuItem.Text = base.getReferenceValue("TrayMenuItem_ItemInfo");
            //Aktion zum Menueschalter, das das Fenster angezeigt wird.
            oToolStripMenuItem_InfoMenuItem.Click += new EventHandler(InfoMenuClicked);
            //Separator. Dient der optisch besseren Darstellung. Trennt Menueschalter von einander.
            ToolStripSeparator oToolStripSeparator = new ToolStripSeparator();
            //Weist dem Kontext-Menue die einzelnen Menü-Schalter zu.                   
            oContextMenuStrip.Items.Add(oToolStripMenuItem_InfoMenuItem);
            // Items appear in the order they are added: Info, Configuration, a separator, then
            // Close. Reordering these calls reorders the tray menu.
            oContextMenuStrip.Items.Add(oToolStripMenuItem_StartConfigMenuItem);
            oContextMenuStrip.Items.Add(oToolStripSeparator);
            oContextMenuStrip.Items.Add(oToolStripMenuItem_CloseMenuItem);

            //Fuehrt die Funktionszuweiseung des NotifIcons aus. 
            if (oNotifyIcon != null)
            {
                // If no tray icon was found, the menu is built but never attached; the rest of
                // Init does not depend on the icon.
                oNotifyIcon.ContextMenuStrip = oContextMenuStrip;
            }
            //holt die Referenz auf das Label, Versionsnummer
            System.Windows.Forms.Label oVersionLabel = getItemById<System.Windows.Forms.Label>((int)ViewLayer.Names.Version);
            //holt das GUI set aus dem ProcessLayer
            if (oVersionLabel != null)
            {
                // Shows the four-part assembly version (major.minor.build.revision) of this
                // executable, not a value from resources.
                oVersionLabel.Text = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString();
            }
            //wandelt das ConcreteSet um, um an Methoden ran zu kommen
            IApplicationButtonSet oIApplicationButtonSet = (IApplicationButtonSet)base.ProcessLayer.ConcreteSet;
            //setzt alle default werte fuer den ausgewaehlten Button
            oIApplicationButtonSet.SetDefaultSettingsForButton(getActualButton());
            //holt die Jeweilige Betriebssystem Version
            eOperationSystem eOSVersion = oIApplicationButtonSet.GetOperationSystemVersion();
            //baut die Description fuer die einzelnen App Buttons
            BuildAppButtonsDescription(eOSVersion);

        }
        /// <summary>
        /// Holt den gerade aus gewaholten button
        /// </summary>
        /// <returns>eButton - Enum </returns>
        private eButtons getActualButton()
        {
            // Turns the stored control id back into the process-layer enum. Anything other than
            // 731 to 735, including the initial 0 before any selection, maps to eButtons.UnknownButton.
            switch (this.m_iButtonsSelection)
            {
                case (int)m_eButtons.SecurityButton:
                    return eButtons.SecurityButton;
                case (int)m_eButtons.MobilityCenter:
                    return eButtons.MobilityCenter;
                case (int)m_eButtons.InfoButton:
                    return eButtons.InfoButton;
                case (int)m_eButtons.EcoButton:
                    return eButtons.EcoButton;
                case (int)m_eButtons.WirelessButton:
                    return eButtons.WirelessButton;
                default:
                    // During Init, m_iButtonsSelection is still 0, so the call above
                    // SetDefaultSettingsForButton in Init receives eButtons.UnknownButton.
                    return eButtons.UnknownButton;
            }
        }
        /// <summary>
        /// Holt die Referenz ID und haengt sie hinten dran, und schreibt sie in Description Text.
        /// </summary>
        private void BuildAppButtonsDescription(eOperationSystem p_eOS)
        {
            // Builds one line per button in the form "Text - Description", joined by
            // Environment.NewLine. The last line gets no trailing newline.
            System.Windows.Forms.Label oDescriptionLabel = getItemById<System.Windows.Forms.Label>((int)ViewLayer.Names.DescriptionLabel);
            string separator = " - ";
            string strSentenceEnd = Environment.NewLine;
            StringBuilder descriptionList = new StringBuilder(null);
            descriptionList.Append(getReferenceValue("SecurityButtonText"));
            descriptionList.Append(separator);
            descriptionList.Append(getReferenceValue("SecurityButtonDescription"));
            descriptionList.Append(strSentenceEnd);

            descriptionList.Append(getReferenceValue("MobilityCenterText"));
            descriptionList.Append(separator);

            // Only WindowsVista gets the Vista text; every other value returned by
            // GetOperationSystemVersion falls back to the XP text.
            switch (p_eOS)
            {
                case eOperationSystem.WindowsVista:
                    descriptionList.Append(getReferenceValue("MobilityCenterDescriptionVista"));
                    break;

                default:
                    descriptionList.Append(getReferenceValue("MobilityCenterDescriptionXP"));
                    break;
            }
            descriptionList.Append(strSentenceEnd);

            descriptionList.Append(getReferenceValue("InfoButtonText"));
            descriptionList.Append(separator);
            descriptionList.Append(getReferenceValue("InfoButtonDescription"));
            descriptionList.Append(strSentenceEnd);

            descriptionList.Append(getReferenceValue("EcoButtonText"));
            descriptionList.Append(separator);
            descriptionList.Append(getReferenceValue("EcoButtonDescription"));
            descriptionList.Append(strSentenceEnd);

            descriptionList.Append(getReferenceValue("WirelessButtonText"));
            descriptionList.Append(separator);
            descriptionList.Append(getReferenceValue("WirelessButtonDescription"));

            // The label is used without a null check, so Init requires a DescriptionLabel item to
            // be registered.
            oDescriptionLabel.Text = descriptionList.ToString();
        }
        /// <summary>
        /// Event-Handler for context menu "Info".
        /// </summary>
        public override void SystemInfoMenu_Clicked()
        {
            System.Windows.Forms.Form oInfoForm = getItemById<System.Windows.Forms.Form>((int)ViewLayer.Names.AboutWindow);
            if (oInfoForm != null)
            {
                //stellt sich auf die Normale Fenstergroesse
                ViewLayer.WindowState = System.Windows.Forms.FormWindowState.Normal;
                // das Fenster ertscheint mittig aus von der uebergeordneten Anwendung
                oInfoForm.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
                // A form that is minimised or already created is restored and focused instead of
                // shown again. ShowDialog on a form that is already visible would throw.
                if ((oInfoForm.WindowState == System.Windows.Forms.FormWindowState.Minimized) || oInfoForm.Created == true)
                {
                    // The main window is reset to Normal first, so the dialog can be centred on a
                    // visible parent.
                    oInfoForm.WindowState = System.Windows.Forms.FormWindowState.Normal;
                    oInfoForm.Focus();
                }
                else
                {
                    //Vorstellen 
                    oInfoForm.ShowDialog(ViewLayer);

                }
            }
        }        
        /// <summary>
        /// Event from button was recieved.
        /// </summary>
        /// <param name="sender">Name of sender.</param>
        /// <param name="processLayerEventArg">Event args.</param>
        public override void ProcessLayerEventHandler(System.Object sender, ProcessLayerEventArgs processLayerEventArg)
        {
            // The three event fields are joined with " - " to form the balloon text, for example
            // "dev - evt - 1".
            string nameOfDevice = processLayerEventArg.nameOfDevice;
            string nameOfEvent = processLayerEventArg.nameOfEvent;
            string valueOfEvent = processLayerEventArg.valueOfEvent;

            Item oItem = base.ViewLayer.getItemById((int)ViewLayer.Names.TrayIcon);
            if (oItem != null)
            {

                // The type check comes before the casts below, so an item with this id holding a
                // different component is ignored instead of throwing InvalidCastException.
                if (oItem.component.GetType() == typeof(System.Windows.Forms.NotifyIcon))
                {
                    System.Windows.Forms.NotifyIcon oNotifyIcon = getItemById<System.Windows.Forms.NotifyIcon>((int)ViewLayer.Names.TrayIcon);

                    // Appending "" has no effect; null fields turn into empty text in the
                    // concatenation.
                    oNotifyIcon.BalloonTipText = nameOfDevice + " - " + nameOfEvent + " - " + valueOfEvent+"";

                    ((System.Windows.Forms.NotifyIcon)(base.getItemById((int)ViewLayer.Names.TrayIcon).component)).BalloonTipTitle = "Application Button pressed";


                    ((System.Windows.Forms.NotifyIcon)oItem.component).ShowBalloonTip(10);
                }
            }
        }

        /// <summary>
        /// Event-Handler for context menu "Close".
        /// </summary>
        private void CloseMenuClicked(System.Object sender, EventArgs e)
        { 
            // Beendet die Anwendung.
            ViewLayer.Close();
        }
        /// <summary>
        /// Event-Handler for context menu "Configuration".
        /// </summary>
        private void StartConfigMenuClicked(System.Object sender, EventArgs e)
        {
            //stellt sich auf die Normale Fenstergroesse
            ViewLayer.WindowState = System.Windows.Forms.FormWindowState.Normal;
            //der Titel in der Taskleiste erscheint
            ViewLayer.ShowInTaskbar = true;
            //Fenster erhaelt den Focus
            ViewLayer.Focus();
        }
        /// <summary>
        /// Event-Handler for context menu "Info".
        /// </summary>
        private void InfoMenuClicked(System.Object sender, EventArgs e)
        {
            // The tray Info item and the base-class entry point share one implementation.
            SystemInfoMenu_Clicked();
        }
        /// <summary>
        /// Nicht benoetigte Funktion
        /// </summary>
        private void ViewLayer_Resize(System.Object sender, EventArgs e)
        {
            // Only the Maximized case is handled, and it does nothing, so resizing currently has
            // no effect.
            switch (ViewLayer.WindowState)
            {
                case System.Windows.Forms.FormWindowState.Maximized:
                    //Groesse des Fenster
                    break;
            }
        }
        /// <summary>
        /// Aktion bei Close-Button. Mit dieser maszahme wird die Anwendung in die Tasklist gelegt
        /// </summary>
        private void ViewLayerClosing(System.Object sender, System.Windows.Forms.FormClosingEventArgs e)
        {
            //Versteckt im Tray-Bereich
            NotifyIcon oNotifyIcon = getItemById<System.Windows.Forms.NotifyIcon>((int)ViewLayer.Names.TrayIcon);
            // Hides the tray icon while the form closes so no stale icon stays in the notification
            // area. The close is not cancelled, so closing still ends the window.
            if (oNotifyIcon != null)
            {
                oNotifyIcon.Visible = false;
            }
        }
        /// <summary>
        /// Setzt alle Settings des den gewaehlten
        /// Buttons, auf  default values
        /// </summary>
        public void AB_setKeyToDefault()
        {
            // Relies on eButtons.UnknownButton being the lowest button value, so with no button selected
            // nothing is reset.
            if (getActualButton() > eButtons.UnknownButton)
            {
                IApplicationButtonSet oSet = (IApplicationButtonSet)base.ProcessLayer.ConcreteSet;
                oSet.SetDefaultSettingsForButton(getActualButton());
                // Refreshes the expert view so the radio buttons show the mode the button has
                // after the reset.
                AB_ShowSelectioForActualButton();
            }
        }
        /// <summary>
        /// Holt welche Button im Expert View mit der Checkbox selektiert wurde und welcher Modus gesetzt werden sollen
        /// Haengt zudem die zuegehrigen View an an.
        /// </summary>
        /// <param name="value"></param>
        public void AB_SetDefaultValue(bool value)
        {
            
            // true resets the current button to its defaults and moves on to the screen 03 logic.
            // false only shows the selection panel with the current button's picture.
            if (value)
            {
                //Basis Funktion
                IApplicationButtonSet oSet = (IApplicationButtonSet)base.ProcessLayer.ConcreteSet;
                //trigger aus der Basis Funktion
                oSet.SetDefaultSettingsForButton(getActualButton());                
                //weiter auf die View
                AB_AssistShowNextView((int)eAssistantDialog.Dialog_Screen03);                
            }
            else
            {
                //zeigt das Panel mit der Selektion fuer den Button an
                getItemById<System.Windows.Forms.Panel>((int)ViewLayer.Names._Assist_01_ForPanel).Visible = true;
                // Images are resolved against the folder that holds the executing assembly, not
                // the current working directory. Image.FromFile throws if the file named by the
                // resource is missing.
                string strPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                // The resource key is the control id plus "_Image", for example 733 gives
                // "733_Image". With no button selected the key becomes "0_Image".
                getItemById<System.Windows.Forms.PictureBox>((int)ViewLayer.Names._Assist_01_Image).Image = System.Drawing.Image.FromFile(Path.Combine(strPath, getReferenceValue(m_iButtonsSelection + "_Image")));

            }
        }
        /// <summary>
        /// Funktion, die fuer alle Buttons das im Assistant vermerkt wurde, die Default values setzt.
        /// Hier wird das Panel und default image so wie default text befuellt je nach Ergebnis.
        /// </summary>
        public void AB_SetDefaultSettingsForAllButtons()
        {           

            // Only the YES radio button triggers the reset. Any other state shows the "no" text
            // and image.
            if (this.getItemById<System.Windows.Forms.RadioButton>((int)ViewLayer.Names._Assist_02_RadioButton_YES).Checked)
            {
                
                ApplicationButtonSet oSet = (ApplicationButtonSet)base.ProcessLayer.ConcreteSet;
                // A false return from SetDefaultSettingsForAllButtons shows the failure text and
                // image; it does not throw.
                if (oSet.SetDefaultSettingsForAllButtons())
                {
                    //Success 
                    getItemById<System.Windows.Forms.Label>((int)ViewLayer.Names._Assist_02_Label).Text = getReferenceValue("DefaultSettingsSuccessText");
                    string strPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                    getItemById<System.Windows.Forms.PictureBox>((int)ViewLayer.Names._Assist_02_Label_Image).Image = System.Drawing.Image.FromFile(Path.Combine(strPath, getReferenceValue("DefaultSettingsSuccessImage")));
                }
                else
                {
                    //Failed                     
                    getItemById<System.Windows.Forms.Label>((int)ViewLayer.Names._Assist_02_Label).Text = getReferenceValue("DefaultSettingsFailedText");
                    string strPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                    getItemById<System.Windows.Forms.PictureBox>((int)ViewLayer.Names._Assist_02_Label_Image).Image = System.Drawing.Image.FromFile(Path.Combine(strPath, getReferenceValue("DefaultSettingsFailedImage")));
                }
            }
            else
            {
                //NO Select
                getItemById<System.Windows.Forms.Label>((int)ViewLayer.Names._Assist_02_Label).Text = getReferenceValue("DefaultSettingsNoNText");
                string strPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                getItemById<System.Windows.Forms.PictureBox>((int)ViewLayer.Names._Assist_02_Label_Image).Image = System.Drawing.Image.FromFile(Path.Combine(strPath, getReferenceValue("DefaultSettingsNoNImage")));    
            }
        }
        /// <summary>
        /// Die Methode prueft welche checkboxen ausgewaehlt wurden, somit wird auch der parameter zum aktuellen button
        /// gesetzt. m_iButtonSelection waehlt das entsprechende Image und Text, anschliesend ruft sie die folgende view auf
        /// </summary>
        /// <param name="value"></param>
        public void AB_AssistShowNextView(int value)
        {            
            // intViewId stays 0 for any value other than DefaultSetting and Dialog_Screen03. The
            // panel lookups below then use id 0.
            int intViewId = 0;                    
            switch (value)
            {
                case (int)eAssistantDialog.DefaultSetting:
                    intViewId = (int)ViewLayer.Names._Assist_ForPanel;
                    break;
                case (int)eAssistantDialog.Dialog_Screen03:
                    intViewId = (int)ViewLayer.Names._Assist_ForPanel;
                    break;                
            }

            //ueberschrieben ist hier in der abfrage des ausgewaehlten buttons wichtig und sinvoll
            if (value == (int)eAssistantDialog.Dialog_Screen03)
            {
                // Unchecking the button just handled lets the if-chain below move on to the next
                // checked button, so the wizard steps through every checked button one at a time.
                // With no selection yet, id 0 is looked up here.
                getItemById<System.Windows.Forms.CheckBox>(m_iButtonsSelection).Checked = false;
            }

            // Buttons are taken in a fixed order: Security, Mobility, Info, Eco, Wireless. The
            // first checked one becomes the current selection.
            if (this.getItemById<System.Windows.Forms.CheckBox>((int)m_eButtons.SecurityButton).Checked)
            {
                // m_iButtonsSelection is set before the image line, because the image key is built
                // from it.
                this.m_iButtonsSelection = (int)m_eButtons.SecurityButton;
                getItemById<System.Windows.Forms.Panel>(intViewId).Visible = true;
                string strPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                getItemById<System.Windows.Forms.PictureBox>((int)ViewLayer.Names._Assist_ForImage).Image = System.Drawing.Image.FromFile(Path.Combine(strPath, getReferenceValue(m_iButtonsSelection + "_Image")));

            }
            else if (this.getItemById<System.Windows.Forms.CheckBox>((int)m_eButtons.MobilityCenter).Checked)
            {
                this.m_iButtonsSelection = (int)m_eButtons.MobilityCenter;
                getItemById<System.Windows.Forms.Panel>(intViewId).Visible = true;
                string strPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                getItemById<System.Windows.Forms.PictureBox>((int)ViewLayer.Names._Assist_ForImage).Image = System.Drawing.Image.FromFile(Path.Combine(strPath, getReferenceValue(m_iButtonsSelection + "_Image")));
            }
            else if (this.getItemById<System.Windows.Forms.CheckBox>((int)m_eButtons.InfoButton).Checked)
            {
                this.m_iButtonsSelection = (int)m_eButtons.InfoButton;
                getItemById<System.Windows.Forms.Panel>(intViewId).Visible = true;
                string strPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                getItemById<System.Windows.Forms.PictureBox>((int)ViewLayer.Names._Assist_ForImage).Image = System.Drawing.Image.FromFile(Path.Combine(strPath, getReferenceValue(m_iButtonsSelection + "_Image")));
            }
            else if (this.getItemById<System.Windows.Forms.CheckBox>((int)m_eButtons.EcoButton).Checked)
            {
                this.m_iButtonsSelection = (int)m_eButtons.EcoButton;
                getItemById<System.Windows.Forms.Panel>(intViewId).Visible = true;
                string strPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                getItemById<System.Windows.Forms.PictureBox>((int)ViewLayer.Names._Assist_ForImage).Image = System.Drawing.Image.FromFile(Path.Combine(strPath, getReferenceValue(m_iButtonsSelection + "_Image")));
            }
            else if (this.getItemById<System.Windows.Forms.CheckBox>((int)m_eButtons.WirelessButton).Checked)
            {
                this.m_iButtonsSelection = (int)m_eButtons.WirelessButton;
                getItemById<System.Windows.Forms.Panel>(intViewId).Visible = true;
                string strPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                getItemById<System.Windows.Forms.PictureBox>((int)ViewLayer.Names._Assist_ForImage).Image = System.Drawing.Image.FromFile(Path.Combine(strPath, getReferenceValue(m_iButtonsSelection + "_Image")));
            }
            else
            {
                // When nothing is checked, the first pass (DefaultSetting) shows the "no
                // selection" panel and label. A later pass, after all checked buttons were
                // handled, shows the screen 03 panel instead.
                if (value == (int)eAssistantDialog.DefaultSetting)
                {
                    getItemById<System.Windows.Forms.Panel>((int)ViewLayer.Names._Assist_NoSelection_ForPanel).Visible = true;
                    getItemById<System.Windows.Forms.Label>((int)ViewLayer.Names._Assist_ForLabel).Visible = true;
                    
                }
                else
                {
                    getItemById<System.Windows.Forms.Panel>((int)ViewLayer.Names._Assist_03_ForPanel).Visible = true;
                }
            }
        }
        /// <summary>
        /// Methode wird aufgerufen wenn eine Selektion auf welcher Action Seite ausgefuert werden soll vorgenommen wurde.
        /// </summary>
        /// <param name="value"></param>
        public void AB_ButtonActionSelection(int value)
        {
            // The radio buttons are tested in a fixed order: WKA, then PFH, then PFL. Only if none
            // is checked does the per-button profile panel open.
            RadioButton oRadioButton = getItemById<System.Windows.Forms.RadioButton>((int)ViewLayer.Names._Assist_04_RadioButton_WKA);            
            if (oRadioButton != null)
            {               
                // Each branch returns right after showing its panel, so exactly one panel is made
                // visible per call.
                if (oRadioButton.Checked)
                {
                    getItemById<System.Windows.Forms.Panel>((int)ViewLayer.Names._Assist_04_WKA_ForPanel).Visible = true;
                    string strPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                    getItemById<System.Windows.Forms.PictureBox>((int)ViewLayer.Names._Assist_04_WKA_ForImage).Image = System.Drawing.Image.FromFile(Path.Combine(strPath, getReferenceValue(m_iButtonsSelection + "_Image")));
                    return;
                }
                else
                {
                    RadioButton oRadioButton_PFH = getItemById<System.Windows.Forms.RadioButton>((int)ViewLayer.Names._Assist_04_RadioButton_PFH);
                    // Unlike the first radio button, this one is not null-checked. The PFH and PFL
                    // items must exist once WKA exists.
                    if (oRadioButton_PFH.Checked)
                    {
                        getItemById<System.Windows.Forms.Panel>((int)ViewLayer.Names._Assist_04_PFH_ForPanel).Visible = true;
                        string strPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                        getItemById<System.Windows.Forms.PictureBox>((int)ViewLayer.Names._Assist_04_PFH_ForImage).Image = System.Drawing.Image.FromFile(Path.Combine(strPath,getReferenceValue(m_iButtonsSelection + "_Image")));
                        return;
                    }
                    else
                    {
                        RadioButton oRadioButton_PFL = getItemById<System.Windows.Forms.RadioButton>((int)ViewLayer.Names._Assist_04_RadioButton_PFL);
                        if (oRadioButton_PFL.Checked)
                        {
                            getItemById<System.Windows.Forms.Panel>((int)ViewLayer.Names._Assist_04_PFL_ForPanel).Visible = true;
                            string strPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                            getItemById<System.Windows.Forms.PictureBox>((int)ViewLayer.Names._Assist_04_PFL_ForImage).Image = System.Drawing.Image.FromFile(Path.Combine(strPath, getReferenceValue(m_iButtonsSelection + "_Image")));
                            return;
                        }
                        else
                        {
                            // Each button has its own profile panel and picture box. A selection
                            // outside 731 to 735 shows nothing.
                            switch (this.m_iButtonsSelection)
                            {
                                case (int)m_eButtons.SecurityButton:
                                    getItemById<System.Windows.Forms.Panel>((int)ViewLayer.Names._Assist_04_MODELESS_ForPanel).Visible = true;
                                    string strPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                                    getItemById<System.Windows.Forms.PictureBox>((int)ViewLayer.Names._Assist_04_MODELESS_ForImage).Image = System.Drawing.Image.FromFile(Path.Combine(strPath, getReferenceValue(m_iButtonsSelection + "_Image")));
                                    break;
                                case (int)m_eButtons.MobilityCenter:
                                    getItemById<System.Windows.Forms.Panel>((int)ViewLayer.Names._Assist_04_MODELESS_ForPanel_MobilityButton).Visible = true;
                                    string strPath_2 = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                                    getItemById<System.Windows.Forms.PictureBox>((int)ViewLayer.Names._Assist_04_MODELESS_ForImage_MobilityButton).Image = System.Drawing.Image.FromFile(Path.Combine(strPath_2,getReferenceValue(m_iButtonsSelection + "_Image")));
                                    break;
                                case (int)m_eButtons.InfoButton:
                                    getItemById<System.Windows.Forms.Panel>((int)ViewLayer.Names._Assist_04_RADIOBUTTON_ForPanel).Visible = true;
                                    string strPath_3 = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                                    getItemById<System.Windows.Forms.PictureBox>((int)ViewLayer.Names._Assist_04_RADIOBUTTON_ForImage).Image = System.Drawing.Image.FromFile(Path.Combine(strPath_3, getReferenceValue(m_iButtonsSelection + "_Image")));
                                    break;
                                case (int)m_eButtons.EcoButton:
                                    getItemById<System.Windows.Forms.Panel>((int)ViewLayer.Names._Assist_04_CHECKBOX_ForPanel).Visible = true;
                                    string strPath_4 = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                                    getItemById<System.Windows.Forms.PictureBox>((int)ViewLayer.Names._Assist_04_CHECKBOX_ForImage).Image = System.Drawing.Image.FromFile(Path.Combine(strPath_4, getReferenceValue(m_iButtonsSelection + "_Image")));
                                    break;
                                case (int)m_eButtons.WirelessButton:
                                    getItemById<System.Windows.Forms.Panel>((int)ViewLayer.Names._Assist_04_MODELESS_ForPanel_WirelessButton).Visible = true;
                                    string strPath_5 = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                                    getItemById<System.Windows.Forms.PictureBox>((int)ViewLayer.Names._Assist_04_MODELESS_ForImage_WirelessButton).Image = System.Drawing.Image.FromFile(Path.Combine(strPath_5,getReferenceValue(m_iButtonsSelection + "_Image")));
                                    break;
                                default:
                                    break;
                            }
                            return;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Methode wird aufgerufen wenn ueber den jeweiligen back button zurueck zum Dialog Screen 3 gegangen
        /// wird. Die Methode ist dazu verantwortlich den richtigen Button zu diesem View aufzurufen.
        /// </summary>
        /// <param name="value"></param>
        public void AB_ButtonBackActionSelection(int value)
        {
            // Repeats the panel choice of AB_ButtonActionSelection without reloading images. If
            // neither WKA nor PFH is checked, it falls back to PFL, never to a profile panel.
            // Nothing happens if the WKA item is missing.
            RadioButton oRadioButton = getItemById<System.Windows.Forms.RadioButton>((int)ViewLayer.Names._Assist_04_RadioButton_WKA);
            if (oRadioButton != null)
            {
                if (oRadioButton.Checked)
                {
                    getItemById<System.Windows.Forms.Panel>((int)ViewLayer.Names._Assist_04_WKA_ForPanel).Visible = true;
                    return;
                }
                else
                {
                    RadioButton oRadioButton_PFH = getItemById<System.Windows.Forms.RadioButton>((int)ViewLayer.Names._Assist_04_RadioButton_PFH);
                    if (oRadioButton_PFH.Checked)
                    {
                        getItemById<System.Windows.Forms.Panel>((int)ViewLayer.Names._Assist_04_PFH_ForPanel).Visible = true;
                        return;
                    }
                    else
                    {
                        getItemById<System.Windows.Forms.Panel>((int)ViewLayer.Names._Assist_04_PFL_ForPanel).Visible = true;
                        return;
                    }
                }
            }
        }
        /// <summary>
        /// Methode prueft welcher Button im Assistant Mode ausgewaehlt wurde
        /// </summary> 
        /// <param name="value"></param>
        public void AB_ButtonChecked(int value)
        {
            // Stores the check state under the enum value as a boxed key. Ids outside 731 to 735
            // are ignored and leave the table unchanged.
            switch (value)
            {
                case (int)m_eButtons.EcoButton:
                    m_htCheckBoxButtons[m_eButtons.EcoButton] = getItemById<System.Windows.Forms.CheckBox>(value).Checked;
                    break;
                case (int)m_eButtons.InfoButton:
                    m_htCheckBoxButtons[m_eButtons.InfoButton] = getItemById<System.Windows.Forms.CheckBox>(value).Checked;
                    break;
                case (int)m_eButtons.MobilityCenter:
                    m_htCheckBoxButtons[m_eButtons.MobilityCenter] = getItemById<System.Windows.Forms.CheckBox>(value).Checked;
                    break;
                case (int)m_eButtons.SecurityButton:
                    m_htCheckBoxButtons[m_eButtons.SecurityButton] = getItemById<System.Windows.Forms.CheckBox>(value).Checked;
                    break;
                case (int)m_eButtons.WirelessButton:
                    m_htCheckBoxButtons[m_eButtons.WirelessButton] = getItemById<System.Windows.Forms.CheckBox>(value).Checked;
                    break;
            }
        }
        public void AB_GetAssistentState()
        { 
        }   
        /// <summary>
        /// Methode zeigt den TooltipHelp, wo der Guide erzaehlt wo der path ausgewaehlt werden  muss.
        /// </summary>
        /// <param name="value"></param>
        public void AB_ShowToolTip(int value)
        {
            // Unknown ids fall back to the target-path tooltip texts.
            string strTitle = String.Empty;
            string strText = String.Empty;

            //Definiert anhand verschiedener Ids und Zuordnung auf die entsprechend Beziehung Ressource String
            switch (value)
            {
                case (int)ViewLayer.Names.Tooltip_Picture:
                    {
                        strTitle = "ToolTipTitleTarget";
                        strText = "ToolTipTarget";
                        break;
                    }
                case (int)ViewLayer.Names._Assist_ForTooltip_picture_WorkingDir:
                    {
                        strTitle = "ToolTipTitleWorkingDir";
                        strText = "ToolTipWorkingDir";
                        break;
                    }
                case (int)ViewLayer.Names._Assist_ForTooltip_picture_Parameter:
                    {
                        strTitle = "ToolTipTitleParameter";
                        strText = "ToolTipParameter";
                        break;
                    }
                default:
                    {
                        strTitle = "ToolTipTitleTarget";
                        strText = "ToolTipTarget";
                        break;
                    }
            }

            m_oToolTip.ToolTipTitle = getReferenceValue(strTitle);
            // AutoPopDelay is in milliseconds, so the tooltip stays visible for 8 seconds.
            m_oToolTip.AutoPopDelay = 8000;
            // The control is looked up by the same id that chose the texts, so the id must belong
            // to a PictureBox.
            m_oToolTip.SetToolTip(base.getItemById<System.Windows.Forms.PictureBox>(value), getReferenceValue(strText));
        }
        /// <summary>
        /// Oeffnet ein FolderBroserDialog. Hier wird ein Path ausgewaehl fuer den bestimmten Button.
        /// </summary>
        /// <param name="value"></param>
        public void AB_OpenFileDialog(int value)
        {
            // The result goes into the TextBox whose id is passed in. Cancelling the dialog leaves
            // that text unchanged.
            FolderBrowserDialog oFolderBrowserDialog = getItemById<System.Windows.Forms.FolderBrowserDialog>((int)ViewLayer.Names.FolderBrowseDialog);
            if (oFolderBrowserDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                getItemById<System.Windows.Forms.TextBox>(value).Text = oFolderBrowserDialog.SelectedPath;
            }
        }
        /// <summary>
        /// Methode geibt die Liste ueber alle Windows Keys wider
        /// </summary>
        /// <returns></returns>
        public string[] AB_GetWindowKeyList()
        {
            // Turns each window-key id into display text through the resource key
            // "<id>_WindowKey". For example, the list {4, 9} gives the texts for "4_WindowKey" and
            // "9_WindowKey", in list order.
            IApplicationButtonSet oSet = (IApplicationButtonSet)base.ProcessLayer.ConcreteSet;
            int[] aiWindowKeyIds = oSet.GetWindowKeyList();
            string[] szList = new string[aiWindowKeyIds.Length];

            for (int i = 0; i < aiWindowKeyIds.Length; i++)
            {
                szList[i] = getReferenceValue(aiWindowKeyIds[i] + "_WindowKey");                
            }

            return szList;
        }
        /// <summary>
        /// Methode holt die WindowsKey id, von dem Button der im jeweiligen Assistant View ausgewaehlt wurde
        /// </summary>
        /// <returns></returns>
        public int AB_GetWindowKeyForButton()
        {
            // The returned list is discarded. Only GetWindowKeyForButton below provides the value.
            IApplicationButtonSet oSet = (IApplicationButtonSet)base.ProcessLayer.ConcreteSet;
            oSet.GetWindowKeyList();
            //setup a temporary value of the WindowKey Id
            int iWindowKeyId = -1;
            
            // With no button selected, iWindowKeyId stays -1, which matches no list entry, so the method
            // returns -1.
            switch (this.m_iButtonsSelection)
            {
                case (int)m_eButtons.SecurityButton:
                    iWindowKeyId = oSet.GetWindowKeyForButton(eButtons.SecurityButton);
                    break;
                case (int)m_eButtons.MobilityCenter:
                    iWindowKeyId = oSet.GetWindowKeyForButton(eButtons.MobilityCenter);
                    break;
                case (int)m_eButtons.InfoButton:
                    iWindowKeyId = oSet.GetWindowKeyForButton(eButtons.InfoButton);
                    break;
                case (int)m_eButtons.EcoButton:
                    iWindowKeyId = oSet.GetWindowKeyForButton(eButtons.EcoButton);
                    break;
                case (int)m_eButtons.WirelessButton:
                    iWindowKeyId = oSet.GetWindowKeyForButton(eButtons.WirelessButton);
                    break;
            }
            // Turns the stored window-key id into its position in GetWindowKeyList. That position
            // is what the wizard selection uses.
            return GetSelectedIdToWindowKeyIndex(iWindowKeyId);
        }
        /// <summary>
        /// Methode weist dem Button im jeweiligen Assistant View den Windowskey zu.
        /// </summary>
        /// <param name="selectedId"></param>
        /// <returns></returns>
        public bool AB_SetWindowKeyForButton(int selectedId)
        {
            IApplicationButtonSet oSet = (IApplicationButtonSet)base.ProcessLayer.ConcreteSet;
            
            // Turns the list position chosen in the view into the window-key id the process layer
            // expects.
            int iWindowKeyId = GetWindowKeyIndexToSelectedId(selectedId);            
            
            switch (this.m_iButtonsSelection)
            {
                case (int)m_eButtons.SecurityButton:
                    return oSet.SetWindowKeyForButton(eButtons.SecurityButton, iWindowKeyId);
                    
                case (int)m_eButtons.MobilityCenter:
                    return oSet.SetWindowKeyForButton(eButtons.MobilityCenter, iWindowKeyId);
                    
                case (int)m_eButtons.InfoButton:
                    return oSet.SetWindowKeyForButton(eButtons.InfoButton, iWindowKeyId);
                    
                case (int)m_eButtons.EcoButton:
                    return oSet.SetWindowKeyForButton(eButtons.EcoButton, iWindowKeyId);
                    
                case (int)m_eButtons.WirelessButton:
                    return oSet.SetWindowKeyForButton(eButtons.WirelessButton, iWindowKeyId);
            }
            // Reached only when no button is selected; nothing is stored.
            return false;
        }
        /// <summary>
        /// Methode liest die Id aus der Liste der Windows Keys heraus und teilt den Indexwert
        /// dem jeweiligen Index des Buttons im Assitant Mode zu. 
        /// </summary>
        /// <param name="iSelectedId"></param>
        /// <returns></returns>
        private int GetWindowKeyIndexToSelectedId(int iSelectedId)
        {
            //Wanelt iSelectedId um
            IApplicationButtonSet oSet = (IApplicationButtonSet)base.ProcessLayer.ConcreteSet;
            // Maps a list position to the id stored there. For example, with list {4, 9}, position
            // 1 gives 9. A position outside the list throws IndexOutOfRangeException.
            //listet das einzelen Array der Windows Keys auf
            int[] aiWindowKeyIds = oSet.GetWindowKeyList();

            return aiWindowKeyIds[iSelectedId];
        }
        /// <summary>
        /// Teilt der ausgewaehleten ID dem aus, vom GetWindowKeyList werte die im Assistent View angezeigeten Werten, dem jeweiligen Index 
        /// der  vom Process Layer genutzt wird zu
        /// </summary>
        /// <param name="iWindowKeyId"></param>
        /// <returns></returns>
        private int GetSelectedIdToWindowKeyIndex(int iWindowKeyId)
        {
            //Wanelt iSelectedId um
            IApplicationButtonSet oSet = (IApplicationButtonSet)base.ProcessLayer.ConcreteSet;
            //listet das einzelen Array der Windows Keys auf
            int[] aiWindowKeyIds = oSet.GetWindowKeyList();
            // Reverse lookup: id 9 in {4, 9} gives 1; an id not in the list gives -1. If an id
            // appears twice, the loop keeps the last position.
            int iListIndex = -1;            
            for (int i = 0; i < aiWindowKeyIds.Length; i++)
            {
                if (iWindowKeyId == aiWindowKeyIds[i])
                {
                    iListIndex = i;
                }
            }
            return iListIndex;
        }
        /// <summary>
        /// Methode holt die Ordner fuer den Button im Assistant Mode. Methode wird benoetigt fuer die Assistant View wo diese Daten eingegeben werden sollten 
        /// wenn der jeweilige Button noch nicht konfiguriert wurde.
        /// </summary>
        /// <param name="viewid"></param>
        public void AB_GetFileProgramForButtonAssistentView(int viewid)
        {
            // Any viewid other than 2 uses the PFH text boxes; 2 uses the PFL ones.
            int intViewPath = (int)ViewLayer.Names._Assist_04_PFH_TextBox_Path;
            int intViewWD = (int)ViewLayer.Names._Assist_04_PFH_TextBox_WD;
            int intViewParameter = (int) ViewLayer.Names._Assist_04_PFH_TextBox_Parameter;

            switch (viewid)
            { 
                case 2:
                    intViewPath = (int)ViewLayer.Names._Assist_04_PFL_TextBox_Path;
                    intViewWD = (int)ViewLayer.Names._Assist_04_PFL_TextBox_WD;
                    intViewParameter = (int)ViewLayer.Names._Assist_04_PFL_TextBox_Parameter;
                    break;
            }


            IApplicationButtonSet oSet = (IApplicationButtonSet)base.ProcessLayer.ConcreteSet;
            Dictionary<string, string> oFileProgram = oSet.GetFileProgramForButton(getActualButton());           
            // A null result leaves the text boxes as they are. A dictionary without the keys
            // "path", "workingdirectory" and "parameter" throws KeyNotFoundException.
            if (oFileProgram != null)
            {
                getItemById<System.Windows.Forms.TextBox>(intViewPath).Text = oFileProgram["path"];
                getItemById<System.Windows.Forms.TextBox>(intViewWD).Text = oFileProgram["workingdirectory"];
                getItemById<System.Windows.Forms.TextBox>(intViewParameter).Text = oFileProgram["parameter"];
            }                        
        }
        /// <summary>
        /// Setzt den Pfad fuer das WorkingDirectory, Path und Parameter fuer den jeweiligen Button im Assistant Mode
        /// </summary>
        /// <param name="viewid"></param>
        /// <returns></returns>
        public bool AB_SetFileProgramForButtonAssistentView(int viewid)
        {
            int intViewPath = (int)ViewLayer.Names._Assist_04_PFH_TextBox_Path;
            int intViewWD = (int)ViewLayer.Names._Assist_04_PFH_TextBox_WD;
            int intViewParameter = (int)ViewLayer.Names._Assist_04_PFH_TextBox_Parameter;

            // Must use the same viewid-to-textbox mapping as
            // AB_GetFileProgramForButtonAssistentView, so that loading and saving touch the same
            // boxes.
            switch (viewid)
            {
                case 2:
                    intViewPath = (int)ViewLayer.Names._Assist_04_PFL_TextBox_Path;
                    intViewWD = (int)ViewLayer.Names._Assist_04_PFL_TextBox_WD;
                    intViewParameter = (int)ViewLayer.Names._Assist_04_PFL_TextBox_Parameter;
                    break;
            }
            
            IApplicationButtonSet oSet = (IApplicationButtonSet)base.ProcessLayer.ConcreteSet;
            // The three texts are passed as they stand, empty strings included. Whether they are
            // accepted is decided by the return value of SetFileProgramForButton.
            return oSet.SetFileProgramForButton(getActualButton(), getItemById<System.Windows.Forms.TextBox>(intViewPath).Text, getItemById<System.Windows.Forms.TextBox>(intViewWD).Text, getItemById<System.Windows.Forms.TextBox>(intViewParameter).Text);
        }
        /// <summary>
        /// Methode holt Windows Programm fuer den jeweiligen Button im Assistant Mode 
        /// </summary>
        /// <returns></returns>
        public string AB_GetWindowsProgramForButton()
        {
            IApplicationButtonSet oSet = (IApplicationButtonSet)base.ProcessLayer.ConcreteSet;
            return oSet.GetWindowsProgramForButton(getActualButton());
        }
        /// <summary>
        /// Methode setzt Windows Programm fuer den jeweiligen Button im Assitant Mode
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public bool AB_SetWindowsProgramForButton(string name)
        {
            IApplicationButtonSet oSet = (IApplicationButtonSet)base.ProcessLayer.ConcreteSet;
            return oSet.SetWindowsProgramForButton(getActualButton(), name);
        }
        /// <summary>
        /// Methode holt den Ordnername, der zur Setzung der Windows Programm Relatiove Adresse angibt.
        /// </summary>
        /// <returns></returns>
        public string AB_GetApplicationForder()
        {
            // Returns the Program Files folder of the running process. A 32-bit process on 64-bit
            // Windows gets the x86 folder.
            return Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles);
        }
        /// <summary>
        /// Methode bekommt alle Ordnernamen wider, die sich im Modeless Application Mode befinden
        /// </summary>
        /// <returns></returns>
        public string[] AB_GetProfileListForButton()
        {
            // Profile ids become display texts through "<id>" plus a per-button suffix. For
            // example, profile 2 of the Eco button reads "2_ProfileEcoButton".
            IApplicationButtonSet oSet = (IApplicationButtonSet)base.ProcessLayer.ConcreteSet;
            int[] aiProfileIds = oSet.GetProfileListForButton(getActualButton());
            string[] szList = new string[aiProfileIds.Length];
            string strProfileKeySuffix = "";

            switch (this.getActualButton())
            {
                case eButtons.SecurityButton:
                    strProfileKeySuffix = "_ProfileSecurityButton";
                    break;
                case eButtons.MobilityCenter:
                    strProfileKeySuffix = "_ProfileMobilityButton";
                    break;
                case eButtons.InfoButton:
                    strProfileKeySuffix = "_ProfileInfoButton";
                    break;
                case eButtons.EcoButton:
                    strProfileKeySuffix = "_ProfileEcoButton";
                    break;
                case eButtons.WirelessButton:
                    strProfileKeySuffix = "_ProfileWirelessButton";
                    break;
                // With no button selected, the suffix stays empty and the keys are the bare ids.
                default:
                    break;
            }

            for (int i = 0; i < aiProfileIds.Length; i++)
            {
                szList[i] = getReferenceValue(aiProfileIds[i] + strProfileKeySuffix);

            }
            return szList;
        }
        /// <summary>
        /// Methode weist dem Button den jeweiligen Index fuer den Modeless
        /// Application Mode zu
        /// </summary>
        /// <param name="indexOfRadioBox"></param>
        /// <returns></returns>
        public bool AB_GetProfileIndexForButton(int indexOfRadioBox)
        {
            IApplicationButtonSet oSet = (IApplicationButtonSet)base.ProcessLayer.ConcreteSet;
            int nIndex = oSet.GetProfileIndexForButton(getActualButton());   
            // true only when the stored profile index equals the radio index asked about, so a
            // view can call this once per radio button to find the checked one.
            if (nIndex == indexOfRadioBox)
            {
                return true; 
            }
            return false;            
        }
        /// <summary>
        /// Methode holt sich den Index aus der Getprofile Index For button der vom Prozess Layer
        /// zu Verfuegungsstellung wird.
        /// </summary>
        /// <returns></returns>
        public int AB_GetProfileIndexForButtonCB()
        {
            // The Wireless index is one lower in the view than in the process layer. For example,
            // stored 3 is shown as 2. Eco and every other button pass through unchanged.
            IApplicationButtonSet oSet = (IApplicationButtonSet)base.ProcessLayer.ConcreteSet;
            // index -1, damit der 4 auf 3 wird, weil der index 3 ein muss ist
            if (getActualButton() == eButtons.EcoButton)
            {
                return oSet.GetProfileIndexForButton(getActualButton());
            }
            else if (getActualButton() == eButtons.WirelessButton)
            {
                return oSet.GetProfileIndexForButton(getActualButton()) - 1;
            }

            return oSet.GetProfileIndexForButton(getActualButton());            
        }
        /// <summary>
        /// Methode setzt den Button Index fuer den jeweiligen Application
        /// button im Assistantenmode;
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        public bool AB_SetProfileIndexForButton(int index)
        {
            bool result = false;
            IApplicationButtonSet oSet = (IApplicationButtonSet)base.ProcessLayer.ConcreteSet;
            // A non-negative index comes from a list view and is passed on directly. A negative
            // index means the choice is read from the A/B radio buttons instead.
            if (index >= 0)
            {
                //Workaround, weil der entsprechende Button, hier eigentlich nicht aufgerufen werden sollte,
                //sollte dieser trotzdem aufgerufen werden mit einem index, indem das Profil dieses ButtonsCanDelete gesetzt wird
                //und fix gefixt gehoert
                if (getActualButton() == eButtons.EcoButton)
                {
                    result = oSet.SetProfileIndexForButton(getActualButton(), index);
                }
                else if (getActualButton() == eButtons.WirelessButton)
                {
                    // Reverses the shift in AB_GetProfileIndexForButtonCB: view index 2 is stored
                    // as 3 for the Wireless button.
                    result = oSet.SetProfileIndexForButton(getActualButton(), index + 1);
                }
                else
                {
                    result = oSet.SetProfileIndexForButton(getActualButton(), index);
                }  
            }
            else
            { 
                // Profile A stores 0; any other state of the radio pair stores 1.
                switch (this.m_iButtonsSelection)
                {
                    case (int)m_eButtons.SecurityButton:
                        if (getItemById<System.Windows.Forms.RadioButton>((int)ViewLayer.Names._Assist_04_MODELESS_ForPanel_SecurityButton_Profile_A_RadioButton).Checked == true)
                        {
                            result = oSet.SetProfileIndexForButton(getActualButton(), 0);
                        }
                        else
                        {
                            result = oSet.SetProfileIndexForButton(getActualButton(), 1);
                        }
                        break;
                    case (int)m_eButtons.MobilityCenter:
                        if (getItemById<System.Windows.Forms.RadioButton>((int)ViewLayer.Names._Assist_04_MODELESS_ForPanel_MobilityButton_Profile_A_RadioButton).Checked == true)
                        {
                            result = oSet.SetProfileIndexForButton(getActualButton(), 0);
                        }
                        else
                        {
                            result = oSet.SetProfileIndexForButton(getActualButton(), 1);
                        }
                        break;
                    case (int)m_eButtons.InfoButton:
                        if (getItemById<System.Windows.Forms.RadioButton>((int)ViewLayer.Names._Assist_04_MODELESS_ForPanel_InfoButton_Profile_A_RadioButton).Checked == true)
                        {
                            result = oSet.SetProfileIndexForButton(getActualButton(), 0);
                        }
                        else
                        {
                            result = oSet.SetProfileIndexForButton(getActualButton(), 1);
                        }
                        break;
                    case (int)m_eButtons.EcoButton:
                        if (getItemById<System.Windows.Forms.RadioButton>((int)ViewLayer.Names._Assist_04_MODELESS_ForPanel_EcoButton_Profile_A_RadioButton).Checked == true)
                        {
                            result = oSet.SetProfileIndexForButton(getActualButton(), 0);
                        }
                        else
                        {
                            result = oSet.SetProfileIndexForButton(getActualButton(), 1);
                        }
                        break;
                    case (int)m_eButtons.WirelessButton:
                        //Profile_A ist der Profile_C aus Sicht ApplicationSet
                        if (getItemById<System.Windows.Forms.RadioButton>((int)ViewLayer.Names._Assist_04_MODELESS_ForPanel_WirelessButton_Profile_C_RadioButton).Checked == true)
                        {
                            result = oSet.SetProfileIndexForButton(getActualButton(), 0);
                        }
                        else
                        {
                            result = oSet.SetProfileIndexForButton(getActualButton(), 1);
                        }
                        break;

                    default:
                        result = false;
                        break;
                }
            }
            return result;
        }
        /// <summary>
        /// Methode aktualisiert den Modeless Application Mode Radiobox wenn nichts in der Profile Liste existiert,
        /// und der jeweilige Button im Expert Panel ausgewaehlt wurde.
        /// </summary>
        /// <param name="button"></param>
        private void RefreshButtonProfilesRadioButtonState(eButtons button)
        {
            // Disables the profile mode radio button when the button has no profiles, so that mode
            // cannot be chosen for it.
            IApplicationButtonSet oSet = (IApplicationButtonSet)base.ProcessLayer.ConcreteSet;

            if (oSet.GetProfileListForButton(button).Length == 0)
            {
                getItemById<RadioButton>((int)ViewLayer.Names._MODELESS_RADIOBUTTON).Enabled = false;
                return;
            }
            getItemById<RadioButton>((int)ViewLayer.Names._MODELESS_RADIOBUTTON).Enabled = true;
        }
        /// <summary>
        /// Methode zeigt die Selektion welche Seite im Assistent View aufgerufen wurde
        /// </summary>
        public void AB_ShowSelectioForActualButton()
        {
            eButtons eButton = getActualButton();
            if (eButton != eButtons.UnknownButton)
            {
                // With no valid selection, the expert view falls back to the Security button.
                SelectExpertButton(eButton);
            }
            else
            {
                SelectExpertButton(eButtons.SecurityButton);
            }
        }
        /// <summary>
        /// Methode dient dem Button Highlighting im Expert View und ruf AB_SelectButtonInExpertView auf.
        /// </summary>
        /// <param name="p_eButton"></param>
        private void SelectExpertButton(eButtons p_eButton)
        {
            // Security is the default target. MobilityCenter and any unlisted value also use the
            // Security view id.
            int id = (int)ViewLayer.Names.ExpertSecurityButtonView;
            switch (p_eButton)
            {
                case eButtons.InfoButton:
                    id = (int)ViewLayer.Names.ExpertInfoButtonView;
                    break;
                case eButtons.EcoButton:
                    id = (int)ViewLayer.Names.ExpertEcoButtonView;
                    break;
                case eButtons.WirelessButton:
                    id = (int)ViewLayer.Names.ExpertWirelessButtonView;
                    break;
                case eButtons.SecurityButton:
                    break;
                case eButtons.MobilityCenter:
                    break;
            }
            System.Windows.Forms.Button oButton = getItemById<System.Windows.Forms.Button>(id);
            // The alpha value 254 is nearly opaque. The colour is set on the chosen button and is
            // not reset on the others here.
            System.Drawing.Color oColor = System.Drawing.Color.FromArgb(254, 208, 212, 221);
            oButton.BackColor = oColor;

            // The name passed on comes from the enum, so it must match the strings compared in
            // AB_SelectButtonInExpertView.
            AB_SelectButtonInExpertView(p_eButton.ToString());
        }        
        /// <summary>
        /// Methode setzt den entsprechenden Button / der entsprechend auszuwaehlende Button im Expert Mode.
        /// </summary>
        /// <param name="buttonname"></param>
        public void AB_SelectButtonInExpertView(string buttonname)
        {
            IApplicationButtonSet oSet = (IApplicationButtonSet)base.ProcessLayer.ConcreteSet;

            // An unmatched name leaves the previous selection in place, and the rest of the method
            // works on that earlier button.
            if (buttonname.Equals("SecurityButton"))
            {
                this.m_iButtonsSelection = (int)m_eButtons.SecurityButton;
            }
            else if (buttonname.Equals("MobilityButton"))
            {
                this.m_iButtonsSelection = (int)m_eButtons.MobilityCenter;
            }
            else if (buttonname.Equals("InfoButton"))
            {
                this.m_iButtonsSelection = (int)m_eButtons.InfoButton;
            }
            else if (buttonname.Equals("EcoButton"))
            {
                this.m_iButtonsSelection = (int)m_eButtons.EcoButton;
            }
            else if (buttonname.Equals("WirelessButton"))
            {
                this.m_iButtonsSelection = (int)m_eButtons.WirelessButton;
            }
            switch (oSet.GetButtonMode(getActualButton()))
            {
                case eButtonMode.ProfileActive:
                    // Setting false then true makes CheckedChanged fire even when the radio button
                    // is already checked, so its handlers always refresh the view for the newly
                    // selected button.
                    getItemById<System.Windows.Forms.RadioButton>((int)ViewLayer.Names._MODELESS_RADIOBUTTON).Checked = false;
                    getItemById<System.Windows.Forms.RadioButton>((int)ViewLayer.Names._MODELESS_RADIOBUTTON).Checked = true;
                    break;
                case eButtonMode.WindowKeyActive:
                    getItemById<System.Windows.Forms.RadioButton>((int)ViewLayer.Names._SYSTEM_RADIOBUTTON).Checked = false;
                    getItemById<System.Windows.Forms.RadioButton>((int)ViewLayer.Names._SYSTEM_RADIOBUTTON).Checked = true;
                    break;
                case eButtonMode.UserProgramActive:
                    getItemById<System.Windows.Forms.RadioButton>((int)ViewLayer.Names._PROGRAM_RADIOBUTTON).Checked = false;
                    getItemById<System.Windows.Forms.RadioButton>((int)ViewLayer.Names._PROGRAM_RADIOBUTTON).Checked = true;
                    break;
                // For DefaultActive, no radio button is touched and the previous check state stays visible.
                case eButtonMode.DefaultActive:
                    break;

            }
            RefreshButtonProfilesRadioButtonState(getActualButton());
        }
        /// <summary>
        /// Methode setzt ohne weiteres alle Seettings im Expert Mode, ohne eine weiterer Abfrage.        
        /// </summary>
        public void AB_SetAllSettingsForExpertMode()
        {
            // Hiding and showing again forces the state label to be redrawn before the possibly
            // slow SetAllSettings call.
            getItemById<System.Windows.Forms.Label>((int)EXPERT_VIEW_NAMES.EXPERT_STARTBUTTON_STATE_LABEL).Visible = false;
            getItemById<System.Windows.Forms.Label>((int)EXPERT_VIEW_NAMES.EXPERT_STARTBUTTON_STATE_LABEL).Visible = true;
            
            IApplicationButtonSet oSet = (IApplicationButtonSet)base.ProcessLayer.ConcreteSet;
            //trigger aus der Basis Funktion
            if (oSet.SetAllSettings())
            {
                //Success 
                getItemById<System.Windows.Forms.Label>((int)EXPERT_VIEW_NAMES.EXPERT_STARTBUTTON_RESULT_LABEL).Text = getReferenceValue("ExpertStateSuccessText");
                string strPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                getItemById<System.Windows.Forms.PictureBox>((int)EXPERT_VIEW_NAMES.EXPERT_STARTBUTTON_IMAGE).Image = System.Drawing.Image.FromFile(Path.Combine(strPath, getReferenceValue("ExpertStateSuccessImage")));
            }
            else
            { 
                //Failed                     
                getItemById<System.Windows.Forms.Label>((int)EXPERT_VIEW_NAMES.EXPERT_STARTBUTTON_RESULT_LABEL).Text = getReferenceValue("ExpertStateFailedText");
                string strPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                getItemById<System.Windows.Forms.PictureBox>((int)EXPERT_VIEW_NAMES.EXPERT_STARTBUTTON_IMAGE).Image = System.Drawing.Image.FromFile(Path.Combine(strPath, getReferenceValue("ExpertStateFailedImage")));    
            }           
        }
        /// <summary>
        /// Methode zeigt ausgewaehlten Modus
        /// </summary>
        /// <param name="index"></param>
        public void ShowStatesInView(int index)
        {
            // Every button is written on each call. index 1 picks the standard assignment labels;
            // any other value picks the profile view labels.
            IApplicationButtonSet oSet = (IApplicationButtonSet)base.ProcessLayer.ConcreteSet;
            // dummy variable for going throung the enum eButtons
            List<eButtons> oButtonList = new List<eButtons>();
            //adding a standard rang to the loop, using e.g.: (int)index, will be on each item the same.
            oButtonList.Add(eButtons.SecurityButton);
            // The list order sets the order in which the labels are filled; each button writes
            // only its own label.
            oButtonList.Add(eButtons.MobilityCenter);
            oButtonList.Add(eButtons.InfoButton);
            oButtonList.Add(eButtons.EcoButton);
            oButtonList.Add(eButtons.WirelessButton);

            foreach (eButtons eButton in oButtonList)
            {
                int iLabelId = 0;
                string strProfileKeySuffix = "";
                switch (eButton)
                {
                    case eButtons.SecurityButton:
                        iLabelId = (index == 1) ? ((int)EXPERT_VIEW_NAMES.ExpertSecurityButton_ASSIGNMENT_LABEL) : ((int)EXPERT_VIEW_NAMES.ExpertSecurityButtonModelessView_ASSIGNMENT_LABEL);
                        strProfileKeySuffix = "_ProfileSecurityButton";
                        break;
                    case eButtons.MobilityCenter:
                        iLabelId = (index == 1) ? ((int)EXPERT_VIEW_NAMES.ExpertMobilityButton_ASSIGNMENT_LABEL) : ((int)EXPERT_VIEW_NAMES.ExpertMobilityButtonModelessView_ASSIGNMENT_LABEL);
                        strProfileKeySuffix = "_ProfileMobilityButton";
                        break;
                    case eButtons.InfoButton:
                        iLabelId = (index == 1) ? ((int)EXPERT_VIEW_NAMES.ExpertInfoButton_ASSIGNMENT_LABEL) : ((int)EXPERT_VIEW_NAMES.ExpertInfoButtonModelessView_ASSIGNMENT_LABEL);
                        strProfileKeySuffix = "_ProfileInfoButton";
                        break;
                    case eButtons.EcoButton:
                        iLabelId = (index == 1) ? ((int)EXPERT_VIEW_NAMES.ExpertEcoButton_ASSIGNMENT_LABEL) : ((int)EXPERT_VIEW_NAMES.ExpertEcoButtonModelessView_ASSIGNMENT_LABEL);
                        strProfileKeySuffix = "_ProfileEcoButton";
                        break;
                    case eButtons.WirelessButton:
                        iLabelId = (index == 1) ? ((int)EXPERT_VIEW_NAMES.ExpertWirelessButton_ASSIGNMENT_LABEL) : ((int)EXPERT_VIEW_NAMES.ExpertWirelessButtonModelessView_ASSIGNMENT_LABEL);
                        strProfileKeySuffix = "_ProfileWirelessButton";
                        break;
                }

                switch (oSet.GetButtonMode(eButton))
                {
                    case eButtonMode.DefaultActive:
                        getItemById<System.Windows.Forms.Label>(iLabelId).Text = getReferenceValue("DefaultMode");
                        break;
                    case eButtonMode.WindowKeyActive:
                        // Text is built in two steps: mode name and ": ", then the detail. For
                        // example, a SYSTEM button with key 4 reads the mode text, ": ", then the
                        // text of "4_WindowKey".
                        getItemById<System.Windows.Forms.Label>(iLabelId).Text = getReferenceValue("WindowKeyMode") + ": ";
                        getItemById<System.Windows.Forms.Label>(iLabelId).Text += getReferenceValue(oSet.GetWindowKeyForButton(eButton) + "_WindowKey");
                        break;
                    case eButtonMode.UserProgramActive:
                        getItemById<System.Windows.Forms.Label>(iLabelId).Text = getReferenceValue("UserProgramMode") + ": ";
                        Dictionary<string, string> oFileProgram = oSet.GetFileProgramForButton(eButton);
                        // The three parts are joined with single spaces, so empty parts leave
                        // extra spaces. A missing key throws KeyNotFoundException.
                        getItemById<System.Windows.Forms.Label>(iLabelId).Text += oFileProgram["path"] + " " + oFileProgram["workingdirectory"] + " " + oFileProgram["parameter"]; 
                        break;
                    case eButtonMode.ProfileActive:
                        getItemById<System.Windows.Forms.Label>(iLabelId).Text = getReferenceValue("ProfileMode") + ": ";
                        // The profile label uses the index stored in the process layer, without
                        // the Wireless offset applied in AB_GetProfileIndexForButtonCB.
                        getItemById<System.Windows.Forms.Label>(iLabelId).Text += getReferenceValue(oSet.GetProfileIndexForButton(eButton) + strProfileKeySuffix);
                        break;
                    default:
                        break;
                }
            }            
        }
        #endregion
    }
}
