/*
 * Defines how callers configure hardware buttons named by eButtons. A button can be reset to
 * defaults, or given a window key, a file program with working directory and parameter, a Windows
 * program, or a profile index. GetButtonMode reports which of these the button currently uses.
 */
using System.Collections.Generic;

namespace de.mirinia.quaberen.mobile.silverline2.presentation.gui.process_layer {
    public enum eButtonMode : int { DefaultActive, WindowKeyActive, UserProgramActive, WindowProgramActive, ProfileActive };
    public enum eButtons : int { UnknownButton, SecurityButton, MobilityCenter, InfoButton, EcoButton, WirelessButton };
    public enum eOperationSystem : int { Unknown, Windows98, WindowsMe, WindowsNT4, Windows2000, WindowsXP, WindowsServer2003, WindowsVista, Windows7 };

    public interface IApplicationButtonSet {
        bool SetDefaultSettingsForAllButtons();
        bool SetDefaultSettingsForButton(eButtons button);

        int[] GetWindowKeyList();
        int GetWindowKeyForButton(eButtons button);
        bool SetWindowKeyForButton(eButtons button, int key);

        /// <summary>
        /// Returns the file program settings as string key-value pairs; the key names are left to
        /// each implementation.
        /// </summary>
        Dictionary<string, string> GetFileProgramForButton(eButtons button);
        bool SetFileProgramForButton(eButtons button, string path, string workingdirectory, string parameter);
        string GetWindowsProgramForButton(eButtons button);
        bool SetWindowsProgramForButton(eButtons button, string executable);

        int[] GetProfileListForButton(eButtons button);
        int GetProfileIndexForButton(eButtons button);
        bool SetProfileIndexForButton(eButtons button, int index);

        /// <summary>
        /// Takes no arguments, so the settings it applies must already be held by the
        /// implementation.
        /// </summary>
        bool SetAllSettings();

        eButtonMode GetButtonMode(eButtons button);
        eOperationSystem GetOperationSystemVersion();
    }
}
