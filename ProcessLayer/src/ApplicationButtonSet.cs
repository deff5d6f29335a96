/*
 * Maps five hardware application buttons to actions that are stored as event profiles behind a
 * COMAdapter, and passes their press events on to listeners. The constructor makes sure a profile
 * named after each button exists. It then rebuilds the in-memory mode, window key, profile index
 * and program settings from a "mode,key,profile" string kept in each profile's Info attribute.
 * Each public setter first persists through a Persist* method, which writes the profile's
 * attributes, SHELLEXECUTE properties and active flags, and it updates the dictionaries only when
 * that succeeds. setEventChannelState registers the device events of the set's class and
 * subscribes to the adapter event that is forwarded as SetEvent.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.IO;
using System.Security.AccessControl;
using de.mirinia.quaberen.mobile.silverline2.presentation.gui.com_adapter;
using de.mirinia.quaberen.mobile.silverline2.presentation.Diagnostics;

namespace de.mirinia.quaberen.mobile.silverline2.presentation.gui.process_layer
{
    /// <summary>
    /// An instance is bound to one COMAdapter and one device class name for its whole life. All
    /// five buttons share that adapter and the dictionaries below, which are keyed by eButtons.
    /// After construction, windowkey, buttonmode and buttonprofile hold entries for SecurityButton,
    /// MobilityCenter, InfoButton, EcoButton and WirelessButton, while fileprogram holds entries
    /// only for buttons found in program mode.
    /// </summary>
    public class ApplicationButtonSet : ISet, IApplicationButtonSet, IEventChannel
    {
        /// <summary>
        /// EventHandler for events coming from the ProcessLayer. In the event arguments you will find
        /// the name of the device, name of the event and the corresponding value for the event.
        /// </summary>
        public delegate void SetEventHandler(object sender, ProcessLayerEventArgs processLayerEvent);

        #region Definitions

        #region General Definitions

        /// <summary>
        /// These are the names of the five per-button profiles in the adapter's store.
        /// GetProfileByButton maps SecurityButton to 1, MobilityCenter to 2, InfoButton to 3,
        /// EcoButton to 4 and WirelessButton to 5. The constructor finds them by exact,
        /// case-sensitive comparison. If one of these constants is changed, a profile stored under
        /// the old name is no longer found, and a new empty one is created at the next start.
        /// </summary>
        private const string BTN1_PROFILE_NAME = "Button 1 pressed";
        private const string BTN2_PROFILE_NAME = "Button 2 pressed";
        private const string BTN3_PROFILE_NAME = "Button 3 pressed";
        private const string BTN4_PROFILE_NAME = "Button 4 pressed";
        private const string BTN5_PROFILE_NAME = "Button 5 pressed";
        private const string BTN_GROUP = "";

        /// <summary>
        /// These are the paired energy-saving profiles. In profile mode,
        /// PersistProfileIndexForButton points the "A" profile (PSU_PROFILE_NAME_OFF) at the
        /// button's device and activates it. When EcoButton switches to a program or a window key,
        /// both A and B are set inactive, so neither stays armed for that button.
        /// </summary>
        private const string PSU_PROFILE_NAME_ON = "Button 4 pressed B";
        private const string PSU_PROFILE_NAME_OFF = "Button 4 pressed A";
        private const string PSU_GROUP = "ENERGY_SAVING";

        /// <summary>
        /// Wireless counterpart of the energy-saving pair. For WirelessButton in profile mode the
        /// "A" profile is rebound and activated, and leaving profile mode deactivates both A and B.
        /// </summary>
        private const string WIRELESS_PROFILE_NAME_ON = "Button 5 pressed B";
        private const string WIRELESS_PROFILE_NAME_OFF = "Button 5 pressed A";
        private const string WIRELESS_GROUP = "WIRELESS";
        
        /// <summary>
        /// These are positions inside the metainfo string built by BuildMetaInfo as
        /// "mode,key,profile". LoadMetaInfo returns either exactly three parts or an empty array,
        /// and every reader checks for Length 3 first, so these indexes are always in range where
        /// they are used.
        /// </summary>
        private const int METAINFO_MODE_INDEX = 0;
        private const int METAINFO_KEY_INDEX = 1;
        private const int METAINFO_PROFILE_INDEX = 2;

        /// <summary>
        /// -1 marks an empty slot in the metainfo string, meaning no profile index.
        /// PersistProfileIndexForButton accepts only indexes 0 and 1, and only as the pairs
        /// EcoButton/0 and WirelessButton/1. GetProfileListForButton offers exactly those pairs.
        /// </summary>
        private const int NO_PROFIL = -1;
        private const int ECO_PROFIL_INDEX = 0;
        private const int WIRELESS_PROFIL_INDEX = 1;

        /// <summary>
        /// These are the window key codes stored in the key slot of the metainfo. WINDOWS_NOKEY
        /// (-1) equals NO_PROFIL and is refused by PersistWindowKeyForButton. GetWindowKeyList
        /// offers 0, 2 and 3, while the persist switch also accepts 1 and builds the execute
        /// command for it.
        /// </summary>
        private const int WINDOWS_NOKEY = -1;
        private const int WINDOWS_LOCK_KEY = 0;
        private const int WINDOWS_EXECUTE_KEY = 1;
        private const int WINDOWS_SHOWDESKTOP_KEY = 2;
        private const int WINDOWS_STARTEXPLORER_KEY = 3;

        /// <summary>
        /// These are the device names written into each profile's Device attribute, one per button
        /// in the same order as the profile names. SHELLEXECUTE_DEVICE is not a button. It is the
        /// device under which the command, parameter and working directory properties of every
        /// profile are stored.
        /// </summary>
        private const string BTN1_DEVICE = "Button1";
        private const string BTN2_DEVICE = "Button2";
        private const string BTN3_DEVICE = "Button3";
        private const string BTN4_DEVICE = "Button4";
        private const string BTN5_DEVICE = "Button5";
        private const string SHELLEXECUTE_DEVICE = "SHELLEXECUTE";

        /// <summary>
        /// These are attribute names of an event profile. SetProfileStandardAttributes writes
        /// Device, Event, ActionType, Info and IsActive in one call. Every profile written here
        /// gets the Event value "pressed" and the ActionType value "EXE".
        /// </summary>
        private const string DEVICE_ATTRIBUT = "Device";
        private const string EVENT_ATTRIBUT = "Event";
        private const string EVENT_VALUE_PRESSED = "pressed";

        private const string GROUP_ATTRIBUT = "Group";
        private const string GROUP_VALUE_EMPTY = "";

        private const string ACTIONTYPE_ATTRIBUT = "ActionType";
        private const string ACTIONTYPE_VALUE_SET = "SET";
        private const string ACTIONTYPE_VALUE_EXE = "EXE";

        /// <summary>
        /// IsActive takes only these two strings. SetProfileActiveState and
        /// SetProfileStandardAttributes both map a bool to YES for true and NO for false.
        /// </summary>
        private const string ISACTIVE_ATTRIBUT = "IsActive";
        private const string ISACTIVE_VALUE_YES = "YES";
        private const string ISACTIVE_VALUE_NO = "NO";

        /// <summary>
        /// Info holds the metainfo string. A newly created profile gets an empty Info, which splits
        /// into a single part and is rejected by LoadMetaInfo. A fresh profile therefore loads as
        /// DefaultActive with key -1, profile -1 and no file program.
        /// </summary>
        private const string INFO_ATTRIBUT = "Info";
        private const string INFO_VALUE_EMPTY = "";

        /// <summary>
        /// These are the property names stored under SHELLEXECUTE_DEVICE.
        /// SetProfileStandardProperties writes all three together, and InitializeButtonFileProgram
        /// reads them back one at a time.
        /// </summary>
        private const string COMMAND_NAME = "COMMAND";
        private const string PARAMETER_NAME = "PARAMETER";
        private const string WORKINGDIR_NAME = "WORKING_DIR";

        private const string WINDOW_PROGRAM_DEFAULT = "";

        /// <summary>
        /// Locking runs rundll32 with the LockWorkStation entry of user32. The %SYSTEMROOT%
        /// variable is stored exactly as written, because this class never expands environment
        /// variables before handing the strings to the adapter.
        /// </summary>
        private const string COMMAND_VALUE_LOCK_WORKSTATION = @"%SYSTEMROOT%\System32\RUNDLL32";
        private const string PARAMETER_VALUE_LOCK_WORKSTATION = "USER32.DLL,LockWorkStation";
        private const string WORKINGDIR_VALUE_LOCK_WORKSTATION = @"%SYSTEMROOT%\System32";

        /// <summary>
        /// These script names carry no directory. For the show-desktop and execute keys,
        /// PersistWindowKeyForButton prefixes them with _localpath and uses that folder as the
        /// working directory.
        /// </summary>
        private const string COMMAND_VALUE_SHOW_DESKTOP = @"ToggleDesktop.vbs";
        private const string PARAMETER_VALUE_SHOW_DESKTOP = "";
        private const string WORKINGDIR_VALUE_SHOW_DESKTOP = "";

        private const string COMMAND_VALUE_START_EXPLORER = @"%SYSTEMROOT%\explorer.exe";
        private const string PARAMETER_VALUE_START_EXPLORER = "";
        private const string WORKINGDIR_VALUE_START_EXPLORER = @"%SYSTEMROOT%";

        private const string COMMAND_VALUE_EXECUTE = @"FileRun.vbs";
        private const string PARAMETER_VALUE_EXECUTE = "";
        private const string WORKINGDIR_VALUE_EXECUTE = "";

        /// <summary>
        /// SetDefaultSettingsForButton picks the mobility center for MobilityCenter only when the
        /// OS is detected as Vista or Windows 7. For any other result it uses the control panel
        /// entry below. PersistDefaultSettingsForButton always uses the mobility center.
        /// </summary>
        private const string COMMAND_VALUE_MOBILITY_CENTER = @"%SYSTEMROOT%\System32\mblctr.exe";
        private const string PARAMETER_VALUE_MOBILITY_CENTER = "";
        private const string WORKINGDIR_VALUE_MOBILITY_CENTER = @"%SYSTEMROOT%\System32";

        private const string COMMAND_VALUE_CONTROL_PANEL = @"%SYSTEMROOT%\System32\control.exe";
        private const string PARAMETER_VALUE_CONTROL_PANEL = "";
        private const string WORKINGDIR_VALUE_CONTROL_PANEL = @"%SYSTEMROOT%\System32";

        /// <summary>
        /// Launch Center and Wireless Selector are relative names that are stored unchanged. They
        /// do not get the _localpath prefix that the window-key scripts receive.
        /// </summary>
        private const string COMMAND_VALUE_LAUNCH_CENTER = @"LaunchCenter.exe";
        private const string PARAMETER_VALUE_LAUNCH_CENTER = "";
        private const string WORKINGDIR_VALUE_LAUNCH_CENTER = "";

        private const string COMMAND_VALUE_WIRELESS_SELECTOR = @"WirelessSelectorEasy.exe";
        private const string PARAMETER_VALUE_WIRELESS_SELECTOR = "";
        private const string WORKINGDIR_VALUE_WIRELESS_SELECTOR = "";

        /// <summary>
        /// GetDeviceList reads these property names for each device of the set's class.
        /// </summary>
        private const string CAPTION_PROPERTY = "Caption";
        private const string STATUS_PROPERTY = "Status";

        #endregion

        #endregion

        #region Definition of instance variables

        /// <summary>
        /// Event handler for events being distributed by this set.
        /// </summary>
        public event SetEventHandler SetEvent;

        /// <summary>
        /// This is the adapter that owns the profile store and the device events. Every profile
        /// read or write and every event registration in this class goes through it.
        /// </summary>
        private COMAdapter _comAdapterOfSet;
        /// <summary>
        /// This is the device class whose devices GetDeviceList lists and setEventChannelState
        /// registers events for.
        /// </summary>
        private string _classOfSet;
        /// <summary>
        /// Holds the folder of the executing assembly with a trailing backslash, so that a script
        /// file name can be appended directly. It is set once in the constructor.
        /// </summary>
        private string _localpath;
        /// <summary>
        /// This dictionary mirrors the persisted key code per button, with -1 meaning none. It is
        /// filled with Add once during initialization. Afterwards only SetWindowKeyForButton
        /// changes it, and only after a successful persist.
        /// </summary>
        private Dictionary<eButtons, int> windowkey = new Dictionary<eButtons, int>();
        /// <summary>
        /// Holds path, workingdirectory and parameter for buttons that were loaded or set in
        /// program mode. Switching a button to a window key or a profile leaves an existing entry
        /// untouched, so GetButtonMode tells whether the entry is current.
        /// </summary>
        private Dictionary<eButtons, Dictionary<string, string>> fileprogram =
            new Dictionary<eButtons, Dictionary<string, string>>();
        /// <summary>
        /// Holds the current mode per button. It is loaded from the metainfo mode slot and
        /// overwritten by each successful Set* call with the mode that call persisted.
        /// </summary>
        private Dictionary<eButtons, eButtonMode> buttonmode = new Dictionary<eButtons, eButtonMode>();
        /// <summary>
        /// Holds the profile index per button, with -1 meaning none. It is loaded from the metainfo
        /// profile slot and changed only by SetProfileIndexForButton.
        /// </summary>
        private Dictionary<eButtons, int> buttonprofile = new Dictionary<eButtons, int>();
        private Dictionary<string, string> secbut = new Dictionary<string, string>();

        #endregion

        #region Constructor

        /// <summary>
        /// Both arguments are stored before InitializeABProfiles runs, because that method reads
        /// and writes profiles through the adapter. The dictionaries are filled even when a profile
        /// cannot be created, so the getters still work after a failed initialization. That failure
        /// is only logged.
        /// </summary>
        public ApplicationButtonSet(COMAdapter comAdapterOfSet, string classOfSet)
        {
            _comAdapterOfSet = comAdapterOfSet;
            _classOfSet = classOfSet;

            //for Vista
            _localpath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + @"\";

            // A false result means at least one of the five profiles was missing and could not be
            // created or given its initial attributes. Construction still completes with whatever
            // metainfo could be read.
            if (!InitializeABProfiles())
            {
                LogManager.Error(this, "Initialization of application button profiles failed!");
                return;
            }

            LogManager.Debug(this, "Sucessfully initialized the application button profiles.");
        }

        #endregion

        #region Implementation of Interface ISet

        /// <summary>
        /// This is the fixed name this set reports through ISet.
        /// </summary>
        string ISet.getSetName()
        {
            return "ApplicationButtonSet";
        }

        /// <summary>
        /// No set methods are published through ISet, so callers get an empty array rather than
        /// null.
        /// </summary>
        string[] ISet.getSetMethods()
        {
            string[] emptySet = { };
            return emptySet;
        }

        #endregion

        #region General public Methods

        /// <summary>
        /// Method for getting a list of all available devices.
        /// </summary>
        /// <returns>Returns a list of all available devices.</returns>
        public DeviceSet[] GetDeviceList()
        {
            // The array has room for 32 devices and assumes the class has no more than that.
            // Array.Resize below trims it to the real count, so the caller receives no null slots.
            DeviceSet[] list = new DeviceSet[32];
            var deviceNames = _comAdapterOfSet.getAllDevicesOfClass(_classOfSet);
            for (int i = 0; i < deviceNames.Length; i++)
            {
                // Caption and Status are fetched as two separate adapter calls per device.
                string deviceCaption = _comAdapterOfSet.getPropertyValueByName(deviceNames[i], CAPTION_PROPERTY);
                string deviceStatus = _comAdapterOfSet.getPropertyValueByName(deviceNames[i], STATUS_PROPERTY);

                // DeviceSet takes its arguments in the order name, status, caption, class. Status
                // comes before caption here even though caption is read first.
                list[i] = new DeviceSet(deviceNames[i], deviceStatus, deviceCaption, _classOfSet);
            }

            // For example, with 3 devices the array shrinks from 32 slots to 3, and with no
            // devices it becomes an empty array.
            Array.Resize(ref list, deviceNames.Length);
            return list;
        }

        #endregion

        #region IEventChannel methods

        /// <summary>
        /// This is the backing field for both the explicit IEventChannel property and the flag
        /// checks in setEventChannelState and comAdapter_COMAdapterGeneralEvent. Setting it through
        /// the interface changes what those checks see without registering or unregistering
        /// anything with the adapter.
        /// </summary>
        private bool EventChannelOpenedState;

        bool IEventChannel.EventChannelOpenedState
        {
            get { return EventChannelOpenedState; }
            set { EventChannelOpenedState = value; }
        }

        /// <summary>
        /// Method for (de)registering all events of all devices of the application button set
        /// with the underlying ComAdapter.
        /// </summary>
        /// <param name="eventChannelOpened">true == open event channel, false == close event channel</param>
        /// <returns>true if the call succeded, false otherwise. false may indicate that one or more
        /// (registering/unregistering) actions failed.</returns>
        public bool setEventChannelState(bool eventChannelOpened)
        {
            // The variable starts false. When the channel opens, it ends up holding the result of
            // the last registration call. A class with no devices, or with devices that have no
            // events, therefore leaves the channel marked closed even though the handler below
            // gets attached.
            var overallSuccess = false;

            // Opening a channel that is already open registers nothing and returns false.
            if (eventChannelOpened)
            {
                // Open event channel
                if (!EventChannelOpenedState)
                {
                    // Each event of each device of the set's class is registered individually
                    // through getRegisteredForEventOfDevice, whose result is the success flag.
                    var devices = _comAdapterOfSet.getAllDevicesOfClass(_classOfSet);
                    for (var i = 0; i < devices.Length; i++)
                    {
                        var events = _comAdapterOfSet.getAllEventsOfDevice(devices[i]);
                        for (var j = 0; j < events.Length; j++)
                        {
                            // check if event is not registered yet
                            overallSuccess = _comAdapterOfSet.getRegisteredForEventOfDevice(devices[i], events[j]);
                            // At the first refusal the adapter's unregister-all call runs, its
                            // result is discarded, and the method returns false before the handler
                            // is attached. The flag keeps its previous closed state.
                            if (overallSuccess == false)
                            {
                                // unregister all events
                                overallSuccess = _comAdapterOfSet.getUnregisteredForAllEventsOfAllDevices();

                                overallSuccess = false;
                                return false;
                            }
                        }
                    }
                    // The handler is removed before it is attached, so opening again after a close
                    // or a failed open keeps one subscription.
                    this._comAdapterOfSet.COMAdapterGeneralEvent -=
                        new COMAdapter.COMAdapterGeneralEventHandler(comAdapter_COMAdapterGeneralEvent);
                    this._comAdapterOfSet.COMAdapterGeneralEvent +=
                        new COMAdapter.COMAdapterGeneralEventHandler(comAdapter_COMAdapterGeneralEvent);
                    
                    // The channel counts as open only when the final registration reported
                    // success. Reaching this point after at least one event means every
                    // registration succeeded.
                    if (overallSuccess)
                        EventChannelOpenedState = true;
                    else
                        EventChannelOpenedState = false;
                }
                else
                    overallSuccess = false;
            }
            else
            {
                // Close event channel
                var cookies = _comAdapterOfSet.getAllEventCookies();
                // Each stored event cookie is unregistered in turn. The individual results
                // overwrite one another and are not reported to the caller.
                for (var i = 0; i < cookies.Length; i++)
                {
                    overallSuccess = _comAdapterOfSet.getUnregisteredForEventOfDeviceByEventCookie(cookies[i]);
                }
                // Closing always marks the channel closed and returns true. The adapter handler
                // stays subscribed, and the event handler then drops incoming events because it
                // checks this flag.
                EventChannelOpenedState = false;
                overallSuccess = true;
            }
            return overallSuccess;
        }

        /// <summary>
        /// Forwards adapter events as SetEvent only while the channel flag is set. The cookie is
        /// used only in the debug log.
        /// </summary>
        private void comAdapter_COMAdapterGeneralEvent(string nameOfDevice, string nameOfEvent, object valueOfEvent,
                                                       int cookieOfEvent)
        {
            if (EventChannelOpenedState == true)
            {
                // An event that lacks a device name or an event name is logged and dropped instead
                // of being forwarded.
                if (string.IsNullOrEmpty(nameOfDevice) || string.IsNullOrEmpty(nameOfEvent))
                {
                    LogManager.Warn(this,
                        "Received an illegal event from the COM-adapter that will not be bubbled as an application button event!");
                }
                else
                {
                    // A null value is passed on as an empty string. Any other value is cast to
                    // string, so a non-string value throws InvalidCastException here.
                    if (valueOfEvent == null)
                        SetEvent(this, new ProcessLayerEventArgs(nameOfDevice, nameOfEvent, string.Empty));
                    else
                        SetEvent(this,
                                 new ProcessLayerEventArgs(nameOfDevice, nameOfEvent, (string) valueOfEvent));

                    LogManager.Debug(this, "ApplicationButton Event; Device: " + nameOfDevice + " Event: " + nameOfEvent +
                                           " Value: " +
                                           valueOfEvent + " Cookie: " + cookieOfEvent);
                }
            }
        }

        #endregion

        #region Specific public methods

        /// <summary>
        /// Method for triggering the persistance all currend settings of the application 
        /// button set. Will be activated on application close.
        /// </summary>
        public bool SetAllSettings()
        {
            // Every setter in this class already persists its change before touching memory, so
            // this returns true without further work.
            return true;
        }

        /// <summary>
        /// Set default application for all buttons
        /// </summary>
        /// <returns></returns>
        public bool SetDefaultSettingsForAllButtons()
        {
            // The && chain stops at the first failing button. Buttons after it, in the order
            // Security, MobilityCenter, Info, Eco, Wireless, keep their current settings.
            bool overallSuccess = false;
            if (this.SetDefaultSettingsForButton(eButtons.SecurityButton) &&
                this.SetDefaultSettingsForButton(eButtons.MobilityCenter) &&
                this.SetDefaultSettingsForButton(eButtons.InfoButton) &&
                this.SetDefaultSettingsForButton(eButtons.EcoButton) &&
                this.SetDefaultSettingsForButton(eButtons.WirelessButton))
                overallSuccess = true;
            return overallSuccess;
        }

        /// <summary>
        /// Activates the programs for the given button
        /// </summary>
        /// <param name="button"></param>
        /// <returns></returns>
        public bool SetDefaultSettingsForButton(eButtons button)
        {
            bool success = false;

            // Each default goes through the same public setter that a user choice would use, so
            // the persisted profile, the mode and the in-memory dictionaries change together. A
            // button value outside the five cases leaves success false.
            switch (button)
            {
                case eButtons.EcoButton:
                    success = SetProfileIndexForButton(button, ECO_PROFIL_INDEX);
                    break;
                case eButtons.InfoButton:
                    success = SetFileProgramForButton(button, COMMAND_VALUE_LAUNCH_CENTER,
                                                      WORKINGDIR_VALUE_LAUNCH_CENTER,
                                                      PARAMETER_VALUE_LAUNCH_CENTER);
                    break;
                case eButtons.MobilityCenter:
                    // GetOperationSystemVersion maps NT 6.0 to Vista and 6.1 to Windows 7. Any
                    // other version falls through to the control panel branch: 6.2 and 10.x come
                    // back as Unknown, and XP comes back as WindowsXP.
                    if (GetOperationSystemVersion() == eOperationSystem.WindowsVista ||
                        GetOperationSystemVersion() == eOperationSystem.Windows7)
                    {
                        success = SetFileProgramForButton(button, COMMAND_VALUE_MOBILITY_CENTER,
                                                          WORKINGDIR_VALUE_MOBILITY_CENTER,
                                                          PARAMETER_VALUE_MOBILITY_CENTER);
                    }
                    else
                    {
                        success = SetFileProgramForButton(button, COMMAND_VALUE_CONTROL_PANEL,
                                                          WORKINGDIR_VALUE_CONTROL_PANEL,
                                                          PARAMETER_VALUE_CONTROL_PANEL);
                    }

                    break;
                case eButtons.SecurityButton:
                    // The security button defaults to the lock workstation key, so its metainfo
                    // becomes "m,0,-1", where m is the integer value of WindowKeyActive.
                    success = SetWindowKeyForButton(button, WINDOWS_LOCK_KEY);
                    break;
                case eButtons.WirelessButton:
                    success = SetFileProgramForButton(button, COMMAND_VALUE_WIRELESS_SELECTOR,
                                                          WORKINGDIR_VALUE_WIRELESS_SELECTOR,
                                                          PARAMETER_VALUE_WIRELESS_SELECTOR);
                    break;
            }
            return success;
        }

        /// <summary>
        /// Returns a list of supported window keys.
        /// </summary>
        /// <returns></returns>
        public int[] GetWindowKeyList()
        {
            // Code 1 (execute) is left out of this list, although SetWindowKeyForButton accepts
            // and persists it.
            int[] list = { WINDOWS_LOCK_KEY, WINDOWS_SHOWDESKTOP_KEY, WINDOWS_STARTEXPLORER_KEY };
            return list;
        }

        /// <summary>
        /// Returns the key that is associated with the given button
        /// </summary>
        /// <param name="button"></param>
        /// <returns></returns>
        public int GetWindowKeyForButton(eButtons button)
        {
            // This is a plain indexer lookup. A button outside the five initialized ones throws
            // KeyNotFoundException, and a button with no stored key returns -1.
            return windowkey[button];
        }

        /// <summary>
        /// Sets a new key for a button
        /// and activates the corresponding method.
        /// </summary>
        /// <param name="button"></param>
        /// <param name="key"></param>
        /// <returns></returns>
        public bool SetWindowKeyForButton(eButtons button, int key)
        {
            bool success = false;
            // The persist step runs first, and memory changes only if it succeeds. A failed write
            // leaves GetButtonMode and GetWindowKeyForButton reporting the previous state, even if
            // parts of the profile were already rewritten.
            success = PersistWindowKeyForButton(button, key);
            if (success)
            {
                buttonmode[button] = eButtonMode.WindowKeyActive;
                windowkey[button] = key;
            }
            return success;
        }

        /// <summary>
        /// Returns the file program for a button
        /// </summary>
        /// <param name="button"></param>
        /// <returns></returns>
        public Dictionary<string, string> GetFileProgramForButton(eButtons button)
        {
            // A button never loaded or set in program mode gets a new dictionary with an empty
            // path, working directory and parameter. The stored dictionary is returned by
            // reference, so editing it changes what later calls return but not the persisted
            // profile.
            if (fileprogram.ContainsKey(button))
            {
                return fileprogram[button];
            }
            Dictionary<string, string> programSettings = new Dictionary<string, string>();
            programSettings.Add("path", WINDOW_PROGRAM_DEFAULT);
            programSettings.Add("workingdirectory", string.Empty);
            programSettings.Add("parameter", string.Empty);
            return programSettings;
        }

        /// <summary>
        /// Sets a new file program for the button
        /// and activates the corresponding method.
        /// </summary>
        /// <param name="button"></param>
        /// <param name="path"></param>
        /// <param name="workingdirectory"></param>
        /// <param name="parameter"></param>
        /// <returns></returns>
        public bool SetFileProgramForButton(eButtons button, string path, string workingdirectory, string parameter)
        {
            bool success = false;

            // The persist call takes path, workingdirectory and parameter in the same order as
            // this method. It reorders them internally before writing the SHELLEXECUTE properties.
            success = PersistFileProgramForButton(button, path, workingdirectory, parameter);

            if (success)
            {
                buttonmode[button] = eButtonMode.UserProgramActive;
                // A new dictionary is built on every call instead of editing the old one in place.
                // Dictionaries handed out earlier by GetFileProgramForButton therefore keep their
                // old values.
                Dictionary<string, string> programSettings = new Dictionary<string, string>();
                programSettings.Add("path",path);
                programSettings.Add("workingdirectory",workingdirectory);
                programSettings.Add("parameter",parameter);
                if (fileprogram.ContainsKey(button))
                {
                    fileprogram[button] = programSettings;
                }
                else
                {
                    fileprogram.Add(button, programSettings);
                }
            }

            return success;
        }

        /// <summary>
        /// function is obsolete and will be removed, use GetFileProgramForButton instead
        /// </summary>
        /// <param name="button"></param>
        /// <returns></returns>
        [Obsolete("Mode windows program no longer supported, use GetFileProgramForButton instead")]
        public string GetWindowsProgramForButton(eButtons button)
        {
            // window program switch no longer supported, but whe should display users file program settings !!
            return String.Empty;
        }

        /// <summary>
        /// function is obsolete and will be removed, use SetFileProgramForButton instead
        /// </summary>
        /// <param name="button"></param>
        /// <returns></returns>
        [Obsolete("Mode windows program no longer supported, use SetFileProgramForButton instead")]
        public bool SetWindowsProgramForButton(eButtons button, string executable)
        {
            // window program switch no longer supported, but whe should display users file program settings !!
            return false;
        }

        /// <summary>
        /// Returns a list of indexes to the shipped profiles for the specified button.
        /// </summary>
        /// <param name="button"></param>
        /// <returns></returns>
        public int[] GetProfileListForButton(eButtons button)
        {
            // Only EcoButton and WirelessButton have shipped profiles: index 0 and index 1. These
            // are the only pairs PersistProfileIndexForButton accepts, and every other button gets
            // an empty array.
            switch (button)
            {
                case eButtons.SecurityButton:
                    int[] emptySetForButton1 = { };
                    return emptySetForButton1;
                case eButtons.MobilityCenter:
                    int[] emptySetForButton2 = { };
                    return emptySetForButton2;
                case eButtons.InfoButton:
                    int[] emptySetForButton3 = { };
                    return emptySetForButton3;
                case eButtons.EcoButton:
                    int[] ecoSet = { ECO_PROFIL_INDEX };
                    return ecoSet;
                case eButtons.WirelessButton:
                    int[] wirelessSet = { WIRELESS_PROFIL_INDEX };
                    return wirelessSet;
                default:
                    int[] emptySetForDefault = { };
                    return emptySetForDefault;
            }
        }

        /// <summary>
        /// Returns the index of the profile that is associated with the specified button.
        /// </summary>
        /// <param name="button"></param>
        /// <returns></returns>
        public int GetProfileIndexForButton(eButtons button)
        {
            // This is an indexer lookup that throws for a button outside the five initialized
            // ones. It returns -1 when the stored metainfo had no profile index.
            return buttonprofile[button];
        }

        /// <summary>
        /// Sets a new profile and persists it immediately on a button press
        /// Then complete system will be informed to activate the new settings.
        /// </summary>
        /// <param name="button"></param>
        /// <param name="index"></param>
        /// <returns></returns>
        public bool SetProfileIndexForButton(eButtons button, int index)
        {
            bool success = false;
            // As with the other setters, memory is updated only after the profile, group profile
            // and metainfo writes have all succeeded.
            success = PersistProfileIndexForButton(button, index);
            if (success)
            {
                buttonmode[button] = eButtonMode.ProfileActive;
                buttonprofile[button] = index;
            }
            return success;
        }

        /// <summary>
        /// Returns the mode the specified button is in.
        /// </summary>
        /// <param name="button"></param>
        /// <returns></returns>
        public eButtonMode GetButtonMode(eButtons button)
        {
            // This is an indexer lookup. A button whose metainfo was missing or malformed at
            // startup reports DefaultActive until one of the setters succeeds.
            return buttonmode[button];
        }

        #endregion

        #region Specific private methods

        /// <summary>
        /// Initializes the applications button profiles in the database.
        /// </summary>
        /// <returns></returns>
        private bool InitializeABProfiles()
        {
            // GENERAL INITIALIZITION:
            // Check and create profiles 1 to 5
            bool overallSuccess = true;

            // All profile names are read once. Each of the five checks below searches this
            // snapshot, and a failed creation for one button does not stop the checks for the
            // others.
            string[] profiles = _comAdapterOfSet.getAllEventProfiles();

            // Check if profile for Button 1 already exists, or create it!
            if (!Array.Exists(profiles, HasProfileAB1))
            {
                // Create Profile for Button 1
                if (!CreateProfileAB(BTN1_PROFILE_NAME, BTN1_DEVICE))
                {
                    LogManager.Error(this, "Creation of a default application button 1 profile failed!");
                    overallSuccess = false;
                }
                else
                {
                    LogManager.Debug(this, "Sucessfully created a application button 1 profile.");
                }
            }

            // Check if profile for Button 2 already exists, or create it!
            if (!Array.Exists(profiles, HasProfileAB2))
            {
                // Create Profile for Button 2
                if (!CreateProfileAB(BTN2_PROFILE_NAME, BTN2_DEVICE))
                {
                    LogManager.Error(this, "Creation of a default application button 2 profile failed!");
                    overallSuccess = false;
                }

                else
                {
                    LogManager.Debug(this, "Sucessfully created a application button 2 profile.");
                }
            }

            // Check if profile for Button 3 already exists, or create it!
            if (!Array.Exists(profiles, HasProfileAB3))
            {
                // Create Profile for Button 3
                if (!CreateProfileAB(BTN3_PROFILE_NAME, BTN3_DEVICE))
                {
                    LogManager.Error(this, "Creation of a default application button 3 profile failed!");
                    overallSuccess = false;
                }
                else
                {
                    LogManager.Debug(this, "Sucessfully created a application button 3 profile.");
                }
            }

            // Check if profile for Button 4 already exists, or create it!
            if (!Array.Exists(profiles, HasProfileAB4))
            {
                // Create Profile for Button 4
                if (!CreateProfileAB(BTN4_PROFILE_NAME, BTN4_DEVICE))
                {
                    LogManager.Error(this, "Creation of a default application button 4 profile failed!");
                    overallSuccess = false;
                }
                else
                {
                    LogManager.Debug(this, "Sucessfully created a application button 4 profile.");
                }
            }

            // Check if profile for Button 5 already exists, or create it!
            if (!Array.Exists(profiles, HasProfileAB5))
            {
                // Create Profile for Button 5
                if (!CreateProfileAB(BTN5_PROFILE_NAME, BTN5_DEVICE))
                {
                    LogManager.Error(this, "Creation of a default application button 5 profile failed!");
                    overallSuccess = false;
                }
                else
                {
                    LogManager.Debug(this, "Sucessfully created a application button 5 profile.");
                }
            }

            // INITIALIZATION FOR SPECIFIC BUTTON
            buttonmode.Add(eButtons.SecurityButton, InitializeButtonMode(eButtons.SecurityButton));
            // Dictionary.Add throws if the key already exists, so this method depends on running
            // exactly once per instance, which is from the constructor.
            buttonmode.Add(eButtons.MobilityCenter, InitializeButtonMode(eButtons.MobilityCenter));
            buttonmode.Add(eButtons.InfoButton, InitializeButtonMode(eButtons.InfoButton));
            buttonmode.Add(eButtons.EcoButton, InitializeButtonMode(eButtons.EcoButton));
            buttonmode.Add(eButtons.WirelessButton, InitializeButtonMode(eButtons.WirelessButton));

            // Each Initialize* helper reads and splits the Info attribute again, so every button's
            // metainfo is fetched four times during startup.
            buttonprofile.Add(eButtons.SecurityButton, InitializeButtonProfile(eButtons.SecurityButton));
            buttonprofile.Add(eButtons.MobilityCenter, InitializeButtonProfile(eButtons.MobilityCenter));
            buttonprofile.Add(eButtons.InfoButton, InitializeButtonProfile(eButtons.InfoButton));
            buttonprofile.Add(eButtons.EcoButton, InitializeButtonProfile(eButtons.EcoButton));
            buttonprofile.Add(eButtons.WirelessButton, InitializeButtonProfile(eButtons.WirelessButton));

            // A button whose metainfo was unreadable gets -1 here, which is the same value as
            // WINDOWS_NOKEY.
            windowkey.Add(eButtons.SecurityButton, InitializeButtonKey(eButtons.SecurityButton));
            windowkey.Add(eButtons.MobilityCenter, InitializeButtonKey(eButtons.MobilityCenter));
            windowkey.Add(eButtons.InfoButton, InitializeButtonKey(eButtons.InfoButton));
            windowkey.Add(eButtons.EcoButton, InitializeButtonKey(eButtons.EcoButton));
            windowkey.Add(eButtons.WirelessButton, InitializeButtonKey(eButtons.WirelessButton));

            // Only buttons whose stored mode is UserProgramActive receive a fileprogram entry. For
            // the rest, GetFileProgramForButton falls back to empty defaults.
            InitializeButtonFileProgram(eButtons.SecurityButton);
            InitializeButtonFileProgram(eButtons.MobilityCenter);
            InitializeButtonFileProgram(eButtons.InfoButton);
            InitializeButtonFileProgram(eButtons.EcoButton);
            InitializeButtonFileProgram(eButtons.WirelessButton);

            return overallSuccess;
        }

        /// <summary>
        /// Evaluates if the given profile is the profile for button 1
        /// </summary>
        /// <param name="profile"></param>
        /// <returns></returns>
        private bool HasProfileAB1(string profile)
        {
            // This is the predicate used with Array.Exists. It uses a plain == comparison, so
            // differences in case or spacing count as a different profile. The four predicates
            // that follow work the same way for buttons 2 to 5.
            if (profile == BTN1_PROFILE_NAME)
                return true;

            return false;
        }

        /// <summary>
        /// Evaluates if the given profile is the profile for button 2
        /// </summary>
        /// <param name="profile"></param>
        /// <returns></returns>
        private bool HasProfileAB2(string profile)
        {
            if (profile == BTN2_PROFILE_NAME)
                return true;

            return false;
        }

        /// <summary>
        /// Evaluates if the given profile is the profile for button 3
        /// </summary>
        /// <param name="profile"></param>
        /// <returns></returns>
        private bool HasProfileAB3(string profile)
        {
            if (profile == BTN3_PROFILE_NAME)
                return true;

            return false;
        }

        /// <summary>
        /// Evaluates if the given profile is the profile for button 4
        /// </summary>
        /// <param name="profile"></param>
        /// <returns></returns>
        private bool HasProfileAB4(string profile)
        {
            if (profile == BTN4_PROFILE_NAME)
                return true;

            return false;
        }

        /// <summary>
        /// Evaluates if the given profile is the profile for button 5
        /// </summary>
        /// <param name="profile"></param>
        /// <returns></returns>
        private bool HasProfileAB5(string profile)
        {
            if (profile == BTN5_PROFILE_NAME)
                return true;

            return false;
        }

        /// <summary>
        /// Create a new profile based on the given profilename and the given device.
        /// </summary>
        /// <param name="profileName"></param>
        /// <param name="deviceName"></param>
        /// <returns></returns>
        private bool CreateProfileAB(string profileName, string deviceName)
        {
            bool overallSuccess;
            bool profileCreated;
            bool attributesWritten;

            // Creation fixes the device, the "pressed" event and the EXE action type. The
            // attribute write below is attempted even when creation failed, and each outcome is
            // logged separately.
            profileCreated = _comAdapterOfSet.createEventProfile(profileName, deviceName, EVENT_VALUE_PRESSED, ACTIONTYPE_VALUE_EXE);
            if (profileCreated == false)
                LogManager.Error(this, "Creating profile: " + profileName + " failed!");
            else
                LogManager.Debug(this, "Creating profile: " + profileName + " sucessfull!");


            // The arrays are parallel: IsActive gets NO, Group gets an empty string, and Info gets
            // an empty string. The new profile therefore starts inactive, and the loaders treat
            // its empty metainfo as DefaultActive.
            attributesWritten = _comAdapterOfSet.setAttributesOfEventProfile(profileName,
                  new string[] { ISACTIVE_ATTRIBUT, GROUP_ATTRIBUT, INFO_ATTRIBUT },
                  new string[] { ISACTIVE_VALUE_NO, INFO_VALUE_EMPTY, INFO_VALUE_EMPTY });
            if (attributesWritten == false)
                LogManager.Error(this, "Creating profile: " + profileName + " failed!");
            else
                LogManager.Debug(this, "Creating profile: " + profileName + " sucessfull!");

            // Returns true only if both the creation and the attribute write succeeded.
            overallSuccess = (profileCreated == false || attributesWritten == false) ? false : true;
            return overallSuccess;
        }

        /// <summary>
        /// Puts default values to the application profile
        /// </summary>
        /// <param name="button"></param>
        /// <returns></returns>
        private bool PersistDefaultSettingsForButton(eButtons button)
        {
            // Writes each button's default to the store without touching the in-memory
            // dictionaries, unlike SetDefaultSettingsForButton. MobilityCenter always gets the
            // mobility center command here, with no OS check.
            bool success = false;
            switch (button)
            {
                case eButtons.SecurityButton:
                    success = PersistWindowKeyForButton(button, WINDOWS_LOCK_KEY);
                    break;
                case eButtons.MobilityCenter:
                    success = PersistFileProgramForButton(button, COMMAND_VALUE_MOBILITY_CENTER,
                                                          WORKINGDIR_VALUE_MOBILITY_CENTER,
                                                          PARAMETER_VALUE_MOBILITY_CENTER);
                    break;
                case eButtons.InfoButton:
                    success = PersistFileProgramForButton(button, COMMAND_VALUE_LAUNCH_CENTER,
                                                          WORKINGDIR_VALUE_LAUNCH_CENTER,
                                                          PARAMETER_VALUE_LAUNCH_CENTER);
                    break;
                case eButtons.EcoButton:
                    success = PersistProfileIndexForButton(button, ECO_PROFIL_INDEX);
                    break;
                case eButtons.WirelessButton:
                    success = PersistFileProgramForButton(button, COMMAND_VALUE_WIRELESS_SELECTOR,
                                                          WORKINGDIR_VALUE_WIRELESS_SELECTOR,
                                                          PARAMETER_VALUE_WIRELESS_SELECTOR);
                    break;
            }
            return success;
        }

        /// <summary>
        /// Stores profiles for the Eco and Wireless-Button in the Database
        /// and activates the proper indexed profile.
        /// </summary>
        /// <param name="button"></param>
        /// <param name="index"></param>
        /// <returns></returns>
        private bool PersistProfileIndexForButton(eButtons button, int index)
        {
            bool overallSuccess = false;
            string profileName = string.Empty;
            string metainfo;

            #region Check index to build profile: PROFILE-1: for Eco

            // Only indexes 0 and 1 pass this check. Any other value returns false before anything
            // is written.
            if (index != ECO_PROFIL_INDEX && index != WIRELESS_PROFIL_INDEX)
            {
                // not yet ready for using additional profiles
                return overallSuccess;
            }

            // Of those, only EcoButton with 0 and WirelessButton with 1 go on. For example,
            // EcoButton with 1 passes the first check, fails both tests here and returns false
            // with nothing written.
            if (button != eButtons.EcoButton || index != ECO_PROFIL_INDEX)
            {
                if (button != eButtons.WirelessButton || index != WIRELESS_PROFIL_INDEX)
                {
                    // prevent wrong user input until user interface is finished!
                    return overallSuccess;
                }
            }

            // build metainfo string
            metainfo = BuildMetaInfo(eButtonMode.ProfileActive, NO_PROFIL, index);

            // handle different buttons
            switch (button)
            {
                // The button's own profile is rewritten with mode ProfileActive and status false,
                // which leaves it inactive. The group profile activated in the next step is the
                // one switched on. For Eco the metainfo is "m,-1,0", where m is the integer value
                // of ProfileActive.
                case eButtons.EcoButton:
                    profileName = BTN4_PROFILE_NAME;
                    overallSuccess = SetProfileStandardAttributes(BTN4_PROFILE_NAME, GetDeviceByButton(button),
                                                                  false,
                                                                  eButtonMode.ProfileActive, metainfo);
                    break;
                case eButtons.InfoButton:
                    profileName = BTN3_PROFILE_NAME;
                    overallSuccess = SetProfileStandardAttributes(BTN3_PROFILE_NAME, GetDeviceByButton(button),
                                                                  false,
                                                                  eButtonMode.ProfileActive, metainfo);
                    break;
                case eButtons.MobilityCenter:
                    profileName = BTN2_PROFILE_NAME;
                    overallSuccess = SetProfileStandardAttributes(BTN2_PROFILE_NAME, GetDeviceByButton(button),
                                                                  false,
                                                                  eButtonMode.ProfileActive, metainfo);
                    break;
                case eButtons.SecurityButton:
                    profileName = BTN1_PROFILE_NAME;
                    overallSuccess = SetProfileStandardAttributes(BTN1_PROFILE_NAME, GetDeviceByButton(button),
                                                                  false,
                                                                  eButtonMode.ProfileActive, metainfo);
                    break;
                case eButtons.WirelessButton:
                    profileName = BTN5_PROFILE_NAME;
                    overallSuccess = SetProfileStandardAttributes(BTN5_PROFILE_NAME, GetDeviceByButton(button),
                                                                  false,
                                                                  eButtonMode.ProfileActive, metainfo);
                    break;
            }
            // A failure in the first part returns at once, leaving the group profile and the
            // metainfo attribute unchanged.
            if (overallSuccess == false)
            {
                LogManager.Error(this, "Part-1 of persist a profile for a button failed!");
                return overallSuccess;
            }
            LogManager.Debug(this, "Part-1 of persist a profile for a button passed!");
            #endregion

            #region PROFILE-2: for Eco

            switch (index)
            {
                // For Eco, the energy-saving "A" profile is rebound to Button4 and then activated.
                // The activation is skipped when the rebinding fails.
                case ECO_PROFIL_INDEX:
                    overallSuccess = _comAdapterOfSet.setAttributesOfEventProfile(PSU_PROFILE_NAME_OFF,
                                                                         new string[] { DEVICE_ATTRIBUT },
                                                                         new string[]
                                                                             {GetDeviceByButton(button)});
                    if (overallSuccess)
                        overallSuccess = SetProfileActiveState(PSU_PROFILE_NAME_OFF, true);
                    break;
                // For Wireless, the wireless "A" profile is rebound to Button5 and then activated.
                // The activation is likewise skipped if the rebinding fails.
                case WIRELESS_PROFIL_INDEX:
                    overallSuccess = _comAdapterOfSet.setAttributesOfEventProfile(WIRELESS_PROFILE_NAME_OFF,
                                                                    new string[] { DEVICE_ATTRIBUT },
                                                                    new string[]
                                                                        { GetDeviceByButton(button) });
                    if (overallSuccess)
                        overallSuccess = SetProfileActiveState(WIRELESS_PROFILE_NAME_OFF, true);
                    break;
            }


            if (overallSuccess == false)
            {
                LogManager.Error(this, "Part-2 of persist a profile for a button failed!");
                return overallSuccess;
            }
            #endregion

            #region PROFILE-3 for all: save metainfo

            // SetProfileStandardAttributes already put the metainfo into Info, and here it is
            // written again through a single-attribute call. The result of this write becomes the
            // method's result.
            overallSuccess = SaveMetaInfo(button, profileName, metainfo);
            if (overallSuccess)
                LogManager.Debug(this, "Part-2 of persist a profile for a button passed!");
            else
                LogManager.Error(this, "Part-2 of persist a profile for a button failed!");

            #endregion

            return overallSuccess;
        }

        /// <summary>
        /// Stores the file program settings that are user defined inside the
        /// associated profile in the database.
        /// </summary>
        /// <param name="button"></param>
        /// <param name="path">filename</param>
        /// <returns></returns>
        private bool PersistFileProgramForButton(eButtons button, string path, string workingdirectory,
                                                 string parameter)
        {
            bool overallSuccess = false;

            bool attributesWritten;
            bool propertiesWritten;
            bool groupProfilesDeactivated;
            bool profileActivated;

            // Profile and device come from the fixed button mapping. The metainfo is "m,-1,-1",
            // where m is the integer value of UserProgramActive.
            string profile = GetProfileByButton(button);
            string device = GetDeviceByButton(button);
            string metainfo = BuildMetaInfo(eButtonMode.UserProgramActive, NO_PROFIL, NO_PROFIL);

            // The profile is first written inactive, then given its program properties, and only
            // then activated. This way it is switched on after its command is in place.
            attributesWritten = SetProfileStandardAttributes(profile, device, false, eButtonMode.UserProgramActive, metainfo);
            if (attributesWritten == false)
                LogManager.Error(this, "Writing attributes of profile: " + profile + " failed!");
            else
                LogManager.Debug(this, "Writing attribute of profile: " + profile + " sucessfull!");

            // The argument order changes here to command, parameter, working directory, which is
            // the order SetProfileStandardProperties expects.
            propertiesWritten = SetProfileStandardProperties(profile, path, parameter, workingdirectory);
            if (propertiesWritten == false)
                LogManager.Error(this, "Writing properties of profile: " + profile + " failed!");
            else
                LogManager.Debug(this, "Writing properties of profile: " + profile + " sucessfull!");

            //Automatically set profile for ECO to inactive to prevent current of ECO profile state from re-triggerning
            if (button == eButtons.EcoButton)
            {
                // For Eco, both group profiles are switched off. Because && stops at the first
                // failure, B stays unchanged when A cannot be deactivated.
                groupProfilesDeactivated = SetProfileActiveState(PSU_PROFILE_NAME_OFF, false)
                        && SetProfileActiveState(PSU_PROFILE_NAME_ON, false);
                if (groupProfilesDeactivated == false)
                    LogManager.Error(this, "Setting eco profile to inactive failed!");
                else
                    LogManager.Info(this, "Setting eco profile to inactive sucessfull!");
            }
            else if (button == eButtons.WirelessButton)
            {
                groupProfilesDeactivated = SetProfileActiveState(WIRELESS_PROFILE_NAME_OFF, false)
                        && SetProfileActiveState(WIRELESS_PROFILE_NAME_ON, false);
                if (groupProfilesDeactivated == false)
                    LogManager.Error(this, "Setting wireless profile to inactive failed!");
                else
                    LogManager.Info(this, "Setting wireless profile to inactive sucessfull!");
            }
            else
                groupProfilesDeactivated = true;

            // Activation is attempted even when earlier steps failed.
            profileActivated = SetProfileActiveState(profile, true);
            if (profileActivated == false)
                LogManager.Error(this, "Activating profile: " + profile + " failed!");
            else
                LogManager.Debug(this, "Activating profile: " + profile + " sucessfull!");

            // Returns true only when all four steps succeeded. Each step ran regardless, so a
            // false result can leave the profile partly written. For example, if the properties
            // write failed but activation succeeded, the profile is active with its previous
            // properties.
            overallSuccess = (attributesWritten == false || propertiesWritten == false || groupProfilesDeactivated == false) ? false : profileActivated;
            return overallSuccess;
        }

        /// <summary>
        /// Persists the window key in the Database and inform complete architecture
        /// about his action via activation of the proper profile.
        /// </summary>
        /// <param name="button"></param>
        /// <returns></returns>
        private bool PersistWindowKeyForButton(eButtons button, int key)
        {
            bool overallSuccess = false;

            bool attributesWritten;
            bool propertiesWritten;
            bool groupProfilesDeactivated;
            bool profileActivated;

            // -1 is rejected before any attribute or property is written.
            if (key == WINDOWS_NOKEY)
            {
                return false;
            }

            string profile = GetProfileByButton(button);
            string device = GetDeviceByButton(button);
            // The key fills the middle slot. For example, the lock key gives "m,0,-1", where m is
            // the integer value of WindowKeyActive.
            string metainfo = BuildMetaInfo(eButtonMode.WindowKeyActive, key, NO_PROFIL);
            string command;
            string parameter;
            string workingdirectory;
            switch (key)
            {
                case WINDOWS_LOCK_KEY:
                    command = COMMAND_VALUE_LOCK_WORKSTATION;
                    parameter = PARAMETER_VALUE_LOCK_WORKSTATION;
                    workingdirectory = WORKINGDIR_VALUE_LOCK_WORKSTATION;
                    break;
                case WINDOWS_EXECUTE_KEY:

                    // _localpath ends with a backslash, so appending the script name gives a path
                    // inside the assembly's folder. That folder also becomes the working
                    // directory.
                    if (_localpath != String.Empty)
                    {
                        LogManager.Debug(this, "Using local running path of app for building command 'execute'");
                        command = _localpath + COMMAND_VALUE_EXECUTE;
                        parameter = PARAMETER_VALUE_EXECUTE;
                        workingdirectory = _localpath;
                    }
                    else
                    {
                        LogManager.Debug(this, "Using constants for building command 'execute'");
                        command = COMMAND_VALUE_EXECUTE;
                        parameter = PARAMETER_VALUE_EXECUTE;
                        workingdirectory = WORKINGDIR_VALUE_EXECUTE;
                    }
                    break;
                case WINDOWS_SHOWDESKTOP_KEY:

                    if (_localpath != String.Empty)
                    {
                        LogManager.Debug(this, "Using local running path of app for building command 'show desktop'");
                        command = _localpath + COMMAND_VALUE_SHOW_DESKTOP;
                        parameter = PARAMETER_VALUE_SHOW_DESKTOP;
                        workingdirectory = _localpath;
                    }
                    else
                    {
                        LogManager.Debug(this, "Using constants for building command 'show desktop'");
                        command = COMMAND_VALUE_SHOW_DESKTOP;
                        parameter = PARAMETER_VALUE_SHOW_DESKTOP;
                        workingdirectory = WORKINGDIR_VALUE_SHOW_DESKTOP;
                    }
                    break;
                case WINDOWS_STARTEXPLORER_KEY:
                    command = COMMAND_VALUE_START_EXPLORER;
                    parameter = PARAMETER_VALUE_START_EXPLORER;
                    workingdirectory = WORKINGDIR_VALUE_START_EXPLORER;
                    break;
                // An unknown key is logged, but the profile is still written below with an empty
                // command, parameter and working directory, and its metainfo records that key.
                default:
                    command = string.Empty;
                    parameter = string.Empty;
                    workingdirectory = string.Empty;
                    LogManager.Error(this, "Unknown window key!");
                    break;
            }

            // From here the steps match PersistFileProgramForButton: write the attributes as
            // inactive, write the properties, switch the group profiles off for Eco and Wireless,
            // then activate.
            attributesWritten = SetProfileStandardAttributes(profile, device, false, eButtonMode.WindowKeyActive, metainfo);
            if (attributesWritten == false)
                LogManager.Error(this, "Writing attributes of profile: " + profile + " failed!");
            else
                LogManager.Debug(this, "Writing attribute of profile: " + profile + " sucessfull!");

            propertiesWritten = SetProfileStandardProperties(profile, command, parameter, workingdirectory);
            if (propertiesWritten == false)
                LogManager.Error(this, "Writing properties of profile: " + profile + " failed!");
            else
                LogManager.Debug(this, "Writing properties of profile: " + profile + " sucessfull!");

            //Automatically set profile for ECO to inactive to prevent current of ECO profile state from re-triggerning
            if (button == eButtons.EcoButton)
            {
                // As in the program path, && skips deactivating B when deactivating A fails.
                groupProfilesDeactivated = SetProfileActiveState(PSU_PROFILE_NAME_OFF, false)
                        && SetProfileActiveState(PSU_PROFILE_NAME_ON, false);
                if (groupProfilesDeactivated == false)
                    LogManager.Error(this, "Setting eco profile to inactive failed!");
                else
                    LogManager.Info(this, "Setting eco profile to inactive sucessfull!");
            }
            else if (button == eButtons.WirelessButton)
            {
                groupProfilesDeactivated = SetProfileActiveState(WIRELESS_PROFILE_NAME_OFF, false)
                        && SetProfileActiveState(WIRELESS_PROFILE_NAME_ON, false);
                if (groupProfilesDeactivated == false)
                    LogManager.Error(this, "Setting wireless profile to inactive failed!");
                else
                    LogManager.Info(this, "Setting wireless profile to inactive sucessfull!");
            }
            else
                groupProfilesDeactivated = true;

            profileActivated = SetProfileActiveState(profile, true);
            if (profileActivated == false)
                LogManager.Error(this, "Activating profile: " + profile + " failed!");
            else
                LogManager.Debug(this, "Activating profile: " + profile + " sucessfull!");

            // Returns true only when the attribute write, the property write and the group
            // deactivation all succeeded, plus the final activation.
            overallSuccess = (attributesWritten == false || propertiesWritten == false || groupProfilesDeactivated == false) ? false : profileActivated;
            return overallSuccess;
        }

        /// <summary>
        /// Activates or deactivates an profile
        /// </summary>
        /// <param name="nameOfProfile"></param>
        /// <param name="stateOfProfile">true == profile active, false == profile inactive</param>
        /// <returns></returns>
        private bool SetProfileActiveState(string nameOfProfile, bool stateOfProfile)
        {
            bool success = false;
            // Only the IsActive attribute is written. The device, action type and properties of
            // the profile stay as they are.
            if (stateOfProfile)
                success = _comAdapterOfSet.setAttributesOfEventProfile(nameOfProfile,
                                                          new string[] { ISACTIVE_ATTRIBUT },
                                                          new string[] { ISACTIVE_VALUE_YES });
            else
                success = _comAdapterOfSet.setAttributesOfEventProfile(nameOfProfile,
                                                          new string[] { ISACTIVE_ATTRIBUT },
                                                          new string[] { ISACTIVE_VALUE_NO });
            return success;
        }

        /// <summary>
        /// Return the profile that is associated with the given button.
        /// </summary>
        /// <param name="button"></param>
        /// <returns></returns>
        private string GetProfileByButton(eButtons button)
        {
            string profile;

            // The mapping is fixed: SecurityButton to profile 1, MobilityCenter to 2, InfoButton
            // to 3, EcoButton to 4, WirelessButton to 5. An unknown button is logged and yields an
            // empty string, which callers pass on to the adapter as a profile name.
            switch (button)
            {
                case eButtons.SecurityButton:
                    profile = BTN1_PROFILE_NAME;
                    break;
                case eButtons.MobilityCenter:
                    profile = BTN2_PROFILE_NAME;
                    break;
                case eButtons.InfoButton:
                    profile = BTN3_PROFILE_NAME;
                    break;
                case eButtons.EcoButton:
                    profile = BTN4_PROFILE_NAME;
                    break;
                case eButtons.WirelessButton:
                    profile = BTN5_PROFILE_NAME;
                    break;
                default:
                    profile = string.Empty;
                    LogManager.Error(this, "Unknown button!");
                    break;
            }
            return profile;
        }

        /// <summary>
        /// Returns the name of the device that is associated with the given button.
        /// </summary>
        /// <param name="button"></param>
        /// <returns></returns>
        private string GetDeviceByButton(eButtons button)
        {
            string name;

            // This follows the same fixed mapping as GetProfileByButton, but returns Button1 to
            // Button5, and also yields an empty string for an unknown button.
            switch (button)
            {
                case eButtons.SecurityButton:
                    name = BTN1_DEVICE;
                    break;
                case eButtons.MobilityCenter:
                    name = BTN2_DEVICE;
                    break;
                case eButtons.InfoButton:
                    name = BTN3_DEVICE;
                    break;
                case eButtons.EcoButton:
                    name = BTN4_DEVICE;
                    break;
                case eButtons.WirelessButton:
                    name = BTN5_DEVICE;
                    break;
                default:
                    name = string.Empty;
                    LogManager.Error(this, "Unknown button!");
                    break;
            }
            return name;
        }

        /// <summary>
        /// Sets the standard attribute for all shipped profiles.
        /// </summary>
        /// <param name="nameOfProfile"></param>
        /// <param name="nameOfDevice"></param>
        /// <param name="status"></param>
        /// <param name="mode"></param>
        /// <param name="metainfo"></param>
        /// <returns></returns>
        private bool SetProfileStandardAttributes(string nameOfProfile, string nameOfDevice, bool status,
                                                  eButtonMode mode, string metainfo)
        {
            bool success;
            string isactive;

            // Every caller in this class passes false. Activation is done afterwards through
            // SetProfileActiveState, once the rest of the profile is written.
            if (status)
                isactive = ISACTIVE_VALUE_YES;
            else
                isactive = ISACTIVE_VALUE_NO;

            // The name and value arrays are parallel, so the value at each position belongs to the
            // attribute at the same position. Reordering one array without the other writes values
            // to the wrong attributes.
            success = _comAdapterOfSet.setAttributesOfEventProfile(nameOfProfile,
                                                    new string[]
                                                        {
                                                            DEVICE_ATTRIBUT, EVENT_ATTRIBUT, ACTIONTYPE_ATTRIBUT,
                                                            INFO_ATTRIBUT, ISACTIVE_ATTRIBUT
                                                        },
                                                    new string[]
                                                        {
                                                            nameOfDevice, EVENT_VALUE_PRESSED, ACTIONTYPE_VALUE_EXE,
                                                            metainfo, isactive
                                                        });

            if (success == false)
                LogManager.Error(this, "Writing attributes of profile: " + nameOfProfile + " failed!");
            else
                LogManager.Debug(this, "Writing attribute of profile: " + nameOfProfile + " sucessfull!");

            return success;
        }

        /// <summary>
        /// Sets the standard properties for all shipped profiles
        /// </summary>
        /// <param name="nameOfProfile"></param>
        /// <param name="valueOfCommand"></param>
        /// <param name="valueOfParameter"></param>
        /// <param name="valueOfWorkingDir"></param>
        /// <returns></returns>
        private bool SetProfileStandardProperties(string nameOfProfile, string valueOfCommand, string valueOfParameter, string valueOfWorkingDir)
        {
            bool success;

                // All three values are stored under the SHELLEXECUTE device in one call. The value
                // order command, parameter, working directory must match COMMAND, PARAMETER,
                // WORKING_DIR.
                success = _comAdapterOfSet.setPropertiesOfEventProfile(nameOfProfile,
                                                    new string[] { SHELLEXECUTE_DEVICE, SHELLEXECUTE_DEVICE, SHELLEXECUTE_DEVICE },
                                                    new string[] { COMMAND_NAME, PARAMETER_NAME, WORKINGDIR_NAME},
                                                    new string[] { valueOfCommand, valueOfParameter, valueOfWorkingDir });
            if (success == false)
                LogManager.Error(this, "Writing properties of profile: " + nameOfProfile + " failed!");
            else
                LogManager.Debug(this, "Writing properties of profile: " + nameOfProfile + " sucessfull!");

            return success;
        }

        /// <summary>
        /// Returns the profile from the given device and given profile
        /// </summary>
        /// <param name="nameOfProfile"></param>
        /// <param name="nameOfDevice"></param>
        /// <returns></returns>
        private string GetProfileByNameAndDevice(string nameOfProfile, string nameOfDevice)
        {
            string profile = string.Empty;
            return profile;
        }

        /// <summary>
        /// Loads the profile index from the metadata string from the properties of profile.
        /// </summary>
        /// <param name="button"></param>
        /// <returns></returns>
        private int InitializeButtonProfile(eButtons button)
        {
            int profile = NO_PROFIL;
            string[] metadata;

            string profileName = GetProfileByButton(button);
            metadata = LoadMetaInfo(button, profileName);

            // A missing or malformed metainfo gives -1. int.Parse throws FormatException if the
            // third part is not an integer, and that exception would propagate out of the
            // constructor.
            if (metadata.Length != 3)
            {
                LogManager.Warn(this, "Structure of metainfo not correct, we use default for this button!");
                profile = NO_PROFIL;
            }
            else
            {
                LogManager.Debug(this, "Structure of metainfo is correct, we use the extracted mode for this button.");
                profile = int.Parse(metadata[METAINFO_PROFILE_INDEX]);
            }
            return profile;
        }

        /// <summary>
        /// Loads the profile mode from the metadata string from the properties of profile.
        /// </summary>
        /// <param name="button"></param>
        /// <returns></returns>
        private eButtonMode InitializeButtonMode(eButtons button)
        {
            eButtonMode mode;
            string[] metadata;

            string profileName = GetProfileByButton(button);
            metadata = LoadMetaInfo(button, profileName);

            // Without three parts the button falls back to DefaultActive. Otherwise the first part
            // is parsed and cast to eButtonMode; the cast accepts any integer, including values
            // with no named member.
            if (metadata.Length != 3)
            {
                LogManager.Warn(this, "Structure of metainfo not correct, we use default for this button!");
                mode = eButtonMode.DefaultActive;
            }
            else
            {
                LogManager.Debug(this, "Structure of metainfo is correct, we use the extracted mode for this button.");
                mode = (eButtonMode)int.Parse(metadata[METAINFO_MODE_INDEX]);
            }
            return mode;
        }

        /// <summary>
        /// Loads the window key from the metadata string from the properties of profile.
        /// </summary>
        /// <param name="button"></param>
        /// <returns></returns>
        private int InitializeButtonKey(eButtons button)
        {
            int key = NO_PROFIL;
            string[] metadata;

            string profileName = GetProfileByButton(button);
            metadata = LoadMetaInfo(button, profileName);

            // Reads the second part, the window key. It defaults to -1, so GetWindowKeyForButton
            // reports -1 for a button that never had a key stored.
            if (metadata.Length != 3)
            {
                LogManager.Warn(this, "Structure of metainfo not correct, we use default for this button!");
                key = NO_PROFIL;
            }
            else
            {
                LogManager.Debug(this, "Structure of metainfo is correct, we use the extracted mode for this button.");
                key = int.Parse(metadata[METAINFO_KEY_INDEX]);
            }
            return key;
        }

        /// <summary>
        /// Loads the properties of user defined file programs
        /// for this button and stores them.
        /// </summary>
        /// <param name="button"></param>
        private void InitializeButtonFileProgram(eButtons button)
        {
            string[] metadata;
            string profileName = GetProfileByButton(button);
            metadata = LoadMetaInfo(button, profileName);

            // Buttons without readable metainfo get no fileprogram entry. GetFileProgramForButton
            // then returns empty defaults for them.
            if (metadata.Length != 3)
            {
                LogManager.Warn(this, "Structure of metainfo not correct!");
                return;
            }

            LogManager.Debug(this, "Structure of metainfo is correct, we use the extracted mode for this button.");
            eButtonMode mode = (eButtonMode)int.Parse(metadata[METAINFO_MODE_INDEX]);

            // The metainfo string holds no path, so a program-mode button's command, working
            // directory and parameter are read back from its SHELLEXECUTE properties.
            if (mode == eButtonMode.UserProgramActive)
            {
                LogManager.Debug(this, "Button is in file program mode.");
                string path = _comAdapterOfSet.getPropertyValueByPropertyNameOfEventProfile(profileName, SHELLEXECUTE_DEVICE,
                                                                         COMMAND_NAME);
                string workingdirectory = _comAdapterOfSet.getPropertyValueByPropertyNameOfEventProfile(profileName, SHELLEXECUTE_DEVICE,
                                                                         WORKINGDIR_NAME);
                string parameter = _comAdapterOfSet.getPropertyValueByPropertyNameOfEventProfile(profileName, SHELLEXECUTE_DEVICE,
                                                                         PARAMETER_NAME);
                Dictionary<string, string> programSettings = new Dictionary<string, string>();
                programSettings.Add("path", path);
                programSettings.Add("workingdirectory", workingdirectory);
                programSettings.Add("parameter", parameter);
                if (fileprogram.ContainsKey(button))
                {
                    fileprogram[button] = programSettings;
                }
                else
                {
                    fileprogram.Add(button, programSettings);
                }
                return;
            }


            LogManager.Debug(this, "Button is not in file program mode.");
        }



        /// <summary>
        /// Builds the metainfo string for associated configuration for a button.
        /// </summary>
        /// <param name="mode"></param>
        /// <param name="key"></param>
        /// <param name="profile"></param>
        /// <returns></returns>
        private string BuildMetaInfo(eButtonMode mode, int key, int profile)
        {
            string metainfo;

            // For example, mode m, key 3 and profile -1 give "m,3,-1". Integer text contains no
            // commas, so LoadMetaInfo splits this string into exactly three parts.
            metainfo = ((int)mode).ToString() + "," + key.ToString() + "," + profile.ToString();
            LogManager.Debug(this, "Metainfo build: <" + metainfo.Trim() + ">");
            return metainfo.Trim();
        }

        /// <summary>
        /// Loads the metainfo string and returns its content.
        /// The metainfo string stores the user selection for this associated button.
        /// </summary>
        /// <param name="button"></param>
        /// <param name="profile"></param>
        /// <returns></returns>
        private string[] LoadMetaInfo(eButtons button, string profile)
        {
            string[] metadata = {};
            // The Info attribute is read fresh from the adapter on every call. Nothing is cached.
            string metainfo = _comAdapterOfSet.getAttributeValueByAttributeNameOfEventProfile(profile, INFO_ATTRIBUT);

            string[] parts = metainfo.Split(',');

            // Anything other than exactly three comma-separated parts yields an empty array. For
            // example, an empty Info splits into one part. Callers detect this through Length != 3
            // and fall back to their defaults.
            if (parts.Length != 3)
            {
                LogManager.Warn(this, "Structure of metainfo not correct!");
            }
            else
            {
                LogManager.Debug(this, "Structure of metainfo is correct for this button.");
                metadata = parts;
            }
            return metadata;
        }

        /// <summary>
        /// Stores the metainfo string containing all user settings for a button.
        /// </summary>
        /// <param name="button"></param>
        /// <param name="profile"></param>
        /// <param name="metainfo"></param>
        /// <returns></returns>
        private bool SaveMetaInfo(eButtons button, string profile, string metainfo)
        {
            bool success = false;

            // Only the Info attribute is written. The mode, key and profile slots are whatever
            // string the caller built with BuildMetaInfo.
            success = _comAdapterOfSet.setAttributeValueByAttributeNameOfEventProfile(profile, INFO_ATTRIBUT, metainfo);
            if (success)
                LogManager.Debug(this, "Saved metainfo successfully.");
            else
                LogManager.Error(this, "Error on saving metainfo!");

            return success;
        }

        #endregion

        #region System

        /// <summary>
        /// Evaluates the OS type of host OS
        /// </summary>
        /// <returns></returns>
        public eOperationSystem GetOperationSystemVersion()
        {
            // Win32Windows with minor 10 maps to Windows98 and minor 90 to WindowsMe. Win32NT maps
            // 4.x to NT4, 5.0, 5.1 and 5.2 to 2000, XP and Server2003, and 6.0 and 6.1 to Vista
            // and Windows 7. Any other combination stays Unknown; for example, 6.2 matches major 6
            // but none of its minor cases.
            System.OperatingSystem OS = System.Environment.OSVersion;
            eOperationSystem OperationSystem = eOperationSystem.Unknown;
            if (OS.Platform == System.PlatformID.Win32Windows)
                switch (OS.Version.Minor)
                {
                    case 10:
                        OperationSystem = eOperationSystem.Windows98;
                        break;
                    case 90:
                        OperationSystem = eOperationSystem.WindowsMe;
                        break;
                }
            if (OS.Platform == System.PlatformID.Win32NT)
                switch (OS.Version.Major)
                {
                    case 4:
                        OperationSystem = eOperationSystem.WindowsNT4;
                        break;
                    case 5:
                        switch (OS.Version.Minor)
                        {
                            case 0:
                                OperationSystem = eOperationSystem.Windows2000;
                                break;
                            case 1:
                                OperationSystem = eOperationSystem.WindowsXP;
                                break;
                            case 2:
                                OperationSystem = eOperationSystem.WindowsServer2003;
                                break;
                        }
                        break;
                    case 6:
                        switch (OS.Version.Minor)
                        {
                            case 0:
                                OperationSystem = eOperationSystem.WindowsVista;
                                break;
                            case 1:
                                OperationSystem = eOperationSystem.Windows7;
                                break;
                        }
                        break;
                }
            return OperationSystem;
        }

        #endregion
    }
}
