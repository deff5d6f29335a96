/*
 * Fan control: reset to default, or set and read an integer value.
 */
namespace de.mirinia.quaberen.mobile.silverline2.presentation.gui.process_layer {
    public interface IFanSet {
        bool SetDefaultSettingsForFan();
        bool SetFanSettingValue(int value);
        int GetFanSettingValue();
    }
}
