/*
 * Fixed names for the profiles, groups and status values the process layer uses with the COM
 * adapter, arranged as an on/off profile pair plus a group name for wireless and for eco mode.
 */
using de.mirinia.quaberen.mobile.silverline2.presentation.gui.com_adapter;

namespace de.mirinia.quaberen.mobile.silverline2.presentation.gui.process_layer.Sets.Content
{
    public static class Profiles
    {
        // depending on wireless switch devices
        public static string WIRELESS_PROFILE_NAME_ON = "Button 5 pressed B";
        public static string WIRELESS_PROFILE_NAME_OFF = "Button 5 pressed A";
        public static string WIRELESS_GROUP = "WIRELESS";
         
        // depending on eco mode
        public static string ECO_PROFILE_NAME_ON = "Button 4 pressed B";
        public static string ECO_PROFILE_NAME_OFF = "Button 4 pressed A";
        public static string ECO_GROUP = "ENERGY_SAVING";

        // statics
        public static string STATUS_PROPERTY = "Status";
        public static string STATUS_VALUE_DISABLED = "DisabledInAp";
        public static string STATUS_VALUE_ENABLED = "EnabledInAp";

        private const string BRIGHTNESS_PROPERTY = "Brightness";
        private const string BRIGHTNESS_VALUE_MIN = "1";
        private const string BRIGHTNESS_VALUE_MAX = "7";
    }
}
