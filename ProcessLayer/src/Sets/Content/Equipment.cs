/*
 * Shared device identifiers and default device states for the process layer: Equipment holds the
 * device name strings, and EquipmentDefaults holds the state each device starts with.
 */
namespace de.mirinia.quaberen.mobile.silverline2.presentation.gui.process_layer.Sets.Content
{
    /// <summary>
    /// The names match the device constants in ImpersonaterSet. These fields are public static but
    /// neither const nor readonly, so any code can reassign them and every later reader sees the
    /// new value.
    /// </summary>
    public static class Equipment
    {
        // base devices
        public static string LAN_DEVICE = "LAN 1";
        public static string MODEM_DEVICE = "Modem 1";
        public static string FIREWIRE_DEVICE = "Fire Wire 1";
        public static string WEBCAM_DEVICE = "WebCam 1";
        public static string PCCARD_DEVICE = "PCMCIA Slot 1";
        public static string CDDVD_DEVICE = "DriveBay 1";
        public static string TOUCHPAD_DEVICE = "Touchpad 1";
        public static string POINTINGSTICK_DEVICE = "PointingStick 1";

        // optional devices
        public static string WLAN_DEVICE = "WLAN 1";
        public static string BLUETOOTH_DEVICE = "Bluetooth 1";
        public static string UMTS_DEVICE = "UMTS 1";
    }

    /// <summary>
    /// Every device except the monitor defaults to eDeviceState.eOn, the optional wireless devices
    /// included.
    /// </summary>
    public static class EquipmentDefaults
    {
        // devices
        public static eDeviceState LAN_DEVICE_VALUE_DEFAULT = eDeviceState.eOn;
        public static eDeviceState MODEM_DEVICE_VALUE_DEFAULT = eDeviceState.eOn;
        public static eDeviceState FIREWIRE_DEVICE_VALUE_DEFAULT = eDeviceState.eOn;
        public static eDeviceState WEBCAM_DEVICE_VALUE_DEFAULT = eDeviceState.eOn;
        public static eDeviceState PCCARD_DEVICE_VALUE_DEFAULT = eDeviceState.eOn;
        public static eDeviceState CDDVD_DEVICE_VALUE_DEFAULT = eDeviceState.eOn;
        /// <summary>
        /// The monitor default is the only one that uses ePSU_MonitorState rather than
        /// eDeviceState.
        /// </summary>
        public static ePSU_MonitorState MONITOR_DEVICE_VALUE_DEFAULT = ePSU_MonitorState.e1_8;
        public static eDeviceState WLAN_DEVICE_VALUE_DEFAULT = eDeviceState.eOn;
        public static eDeviceState BLUETOOTH_DEVICE_VALUE_DEFAULT = eDeviceState.eOn;
        public static eDeviceState UMTS_DEVICE_VALUE_DEFAULT = eDeviceState.eOn;
    }
}
