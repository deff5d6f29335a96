namespace de.mirinia.quaberen.mobile.silverline2.presentation.gui.view_layer
{
   /// <summary>
   /// Ids of the items ControllerWireless looks up; the configuration files use the same ids.
   /// </summary>
   public enum EGUI_COMPONENT
   {
      WIRELESS_INFOFORM = 5,
      TOOL_TRAY_ICON = 11,
      WIRELESS_BEGINNER_RADIO_YES = 606,
      WIRELESS_SETSTATUS_LABEL = 652,
      SET_STATUS_WIRELESS_PICTURE = 656,
      WIRELESS_BUTTON_OPERATEANDOSCONFIRMEDSUCCESNO = 660,
      WIRELESS_VIEW_RESULT = 820,
      WIRELESS_CHECKBOX_ASKUSER = 830,
      WIRELESS_CHECKBOX_SWITCHDEVICES = 831,
      WIRELESS_EXPERT_SETSTATUS_LABEL = 842,
      WIRELESS_EXPERT_PICTURE = 846,
      WIRELESS_ACTIVATE_CONFIGURATION_BUTTON = 850,
      WIRELESS_SUMMARY_VIEW_SUMMARY = 860,
      WIRELESS_SYSTEM_INFO_VERSION_LABEL_VALUE = 1014
   }
}
