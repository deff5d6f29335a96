/*
 * A named set lists its method names and DeviceSet entries; eDeviceState enumerates the states a
 * device can report.
 */
namespace de.mirinia.quaberen.mobile.silverline2.presentation.gui.process_layer {
    public enum eDeviceState : int { eOff, eOn, eNoAction, eNotPresent, eDisabledInSwitch, eDisabledInBios, eTOGGLE };
    public interface ISet {
        string getSetName();
        string[] getSetMethods();
        DeviceSet[] GetDeviceList();
    }
}
