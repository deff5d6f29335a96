/*
 * G-sensor control, where mappedValue chooses whether the integer is given or read in mapped form.
 */
namespace de.mirinia.quaberen.mobile.silverline2.presentation.gui.process_layer {
    public interface IGSensorSet {
        bool SetDefaultSettingsForGSensor();

        bool SetGSensorSettingValue(int value, bool mappedValue);
        int GetGSensorSettingValue(bool mappedValue);
    }
}
