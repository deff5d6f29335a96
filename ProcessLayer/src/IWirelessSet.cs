/*
 * Wireless control with the same members as IPowerSavingUtilitySet: defaults, user DeviceSet
 * entries, the device list and three switching flags.
 */
namespace de.mirinia.quaberen.mobile.silverline2.presentation.gui.process_layer {
    public interface IWirelessSet {
        bool SetDefaultSettingsForWireless();
        bool SetUserSettingsForWireless(DeviceSet[] deviceSets);
        DeviceSet[] GetDeviceList();
        bool SwitchDevicesNow { get; set; }
        bool AskUserBeforeSwitchingDevices { get; set; }
        bool SwitchDevicesNowAvailable { get; set; }
    }
}
