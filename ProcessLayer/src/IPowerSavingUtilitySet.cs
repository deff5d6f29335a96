/*
 * Power-saving control over DeviceSet entries, with flags for switching devices at once and for
 * asking the user first. ePSU_MonitorState counts eighths from 1 to 8.
 */
namespace de.mirinia.quaberen.mobile.silverline2.presentation.gui.process_layer {
    public enum ePSU_MonitorState { e1_8 = 1, e2_8 = 2, e3_8 = 3, e4_8 = 4, e5_8 = 5, e6_8 = 6, e7_8 = 7, e8_8 = 8 };
    public interface IPowerSavingUtilitySet {
        bool SetDefaultSettingsForPSU();
        bool SetUserSettingsForPSU(DeviceSet[] deviceSets);
        DeviceSet[] GetDeviceList();
        bool SwitchDevicesNow { get; set; }
        bool AskUserBeforeSwitchingDevices { get; set; }
        bool SwitchDevicesNowAvailable { get; set; }
    }
}
