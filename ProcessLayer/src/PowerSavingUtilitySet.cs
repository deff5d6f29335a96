/*
 * Keeps a pair of Button4 event profiles, "Button 4 pressed A" and "Button 4 pressed B", and
 * exposes the devices they control as a cached DeviceSet list. The constructor first makes sure
 * both profiles exist, recreating the pair if either is missing, then builds the list from live
 * device properties and the values saved in profile A. SetUserSettingsForPSU writes the list's GUI
 * states back into profile A, optionally into profile B, optionally switches the devices at once,
 * and can flip the profiles' IsActive flags. setEventChannelState registers for device events and
 * forwards them through SetEvent while the channel is open.
 */
#region

using System;
using de.mirinia.quaberen.mobile.silverline2.presentation.Diagnostics;
using de.mirinia.quaberen.mobile.silverline2.presentation.gui.com_adapter;

#endregion

namespace de.mirinia.quaberen.mobile.silverline2.presentation.gui.process_layer
{
    /// <summary>
    /// Implements the set power_saving_utility (PSU).
    /// </summary>
    public class PowerSavingUtilitySet : ISet, IPowerSavingUtilitySet, IEventChannel
    {
        //functionality constants

        //for arrays & strings
        private const int MAX_ARRAY_SIZE = 64;
        /// <summary>
        /// Profile A (the _OFF name) holds the user's per-device choices. Profile B (the _ON name)
        /// holds full brightness and enabled states for the same devices, and is only rewritten
        /// when UpdateOnProfile is true.
        /// </summary>
        private const string PSU_PROFILE_NAME_ON = "Button 4 pressed B";
        private const string PSU_PROFILE_NAME_OFF = "Button 4 pressed A";
        /// <summary>
        /// Written as the Group attribute of both profiles when the pair is created.
        /// </summary>
        private const string PSU_GROUP = "ENERGY_SAVING";
        /// <summary>
        /// The general Button 4 profile, distinct from A and B; only its Info attribute is read, to
        /// decide whether IsActive flags get swapped after switching.
        /// </summary>
        private const string BTN4_PROFILE_NAME = "Button 4 pressed";
        private const string BTN5_PROFILE_NAME = "Button 5 pressed";
        /// <summary>
        /// Positions inside the comma-separated Info value of the Button 4 profile;
        /// IsConfiguredForProfileSwitching reads the token at the mode index.
        /// </summary>
        private const int METAINFO_MODE_INDEX = 0, METAINFO_KEY_INDEX = 1, METAINFO_PROFILE_INDEX = 2;

        private const string INFO_ATTRIBUT = "Info";
        /// <summary>
        /// Compared with values read back from profiles, so an empty Info or brightness value
        /// counts as unset.
        /// </summary>
        private const string INFO_VALUE_EMPTY = "";

        private const string LAN_DEVICE = "LAN 1";
        private const string MODEM_DEVICE = "Modem 1";
        private const string FIREWIRE_DEVICE = "Fire Wire 1";
        private const string WEBCAM_DEVICE = "WebCam 1";
        private const string PCCARD_DEVICE = "PCMCIA Slot 1";
        private const string CDDVD_DEVICE = "DriveBay 1";
        private const string MONITOR_DEVICE = "Monitor 1";
        /// <summary>
        /// Device ids are compared by exact string, and that decides which property a device uses:
        /// Monitor 1 uses Brightness, Monitor 2 uses Connected, and every other device uses Status.
        /// </summary>
        private const string MONITOR_DEVICE1 = "Monitor 1";
        private const string MONITOR_DEVICE2 = "Monitor 2";
        private const string WLAN_DEVICE = "WLAN 1";
        private const string BLUETOOTH_DEVICE = "Bluetooth 1";
        private const string UMTS_DEVICE = "UMTS 1";

        //default for switchdevices
        private const eDeviceState DEFAULT_DEVICE_VALUE_DEFAULT = eDeviceState.eNoAction;

        private const eDeviceState LAN_DEVICE_VALUE_DEFAULT = eDeviceState.eNoAction;
        private const eDeviceState MODEM_DEVICE_VALUE_DEFAULT = eDeviceState.eNoAction;
        private const eDeviceState FIREWIRE_DEVICE_VALUE_DEFAULT = eDeviceState.eNoAction;
        private const eDeviceState WEBCAM_DEVICE_VALUE_DEFAULT = eDeviceState.eNoAction;
        private const eDeviceState PCCARD_DEVICE_VALUE_DEFAULT = eDeviceState.eNoAction;
        private const eDeviceState CDDVD_DEVICE_VALUE_DEFAULT = eDeviceState.eNoAction;
        private const eDeviceState WLAN_DEVICE_VALUE_DEFAULT = eDeviceState.eNoAction;
        private const eDeviceState BLUETOOTH_DEVICE_VALUE_DEFAULT = eDeviceState.eNoAction;
        private const eDeviceState UMTS_DEVICE_VALUE_DEFAULT = eDeviceState.eNoAction;

        /// <summary>
        /// Stored directly as Monitor 1's StatusGUI by SetDefaultSettingsForPSU, so when written to
        /// a profile it becomes a brightness of this enum's integer value minus one.
        /// </summary>
        private const ePSU_MonitorState MONITOR1_DEVICE_VALUE_DEFAULT = ePSU_MonitorState.e1_8;
        private const eDeviceState MONITOR2_DEVICE_VALUE_DEFAULT = eDeviceState.eNoAction;

        //for devicesets
        private const string STATUS_PROPERTY = "Status";

        /// <summary>
        /// The only two values this class writes into Status or Connected. When read back from
        /// profile A they map to eOff and eOn; any other saved value maps to eNoAction.
        /// </summary>
        private const string STATUS_VALUE_DISABLED = "DisabledInAp";
        private const string STATUS_VALUE_ENABLED = "EnabledInAp";
        private const string STATUS_VALUE_NOTPRESENT = "NotPresent";
        private const string STATUS_VALUE_TOGGLE = "TOGGLE";
        private const string STATUS_VALUE_DISABLED_IN_SWITCH = "DisabledInSwitch";
        /// <summary>
        /// Live Status values that leave SwitchDevicesNowAvailable untouched in
        /// InitializeDeviceList. IsDeviceDisabled also treats NotPresent as disabled.
        /// </summary>
        private const string STATUS_VALUE_DISABLED_IN_BIOS = "DisabledInBios";
        private const string STATUS_VALUE_NOACTION = "NoAction";

        private const string BRIGHTNESS_PROPERTY = "Brightness";
        /// <summary>
        /// Brightness is kept as text. BRIGHTNESS_VALUE_MAX is what profile creation writes for
        /// Monitor 1, and what profile B receives when UpdateOnProfile is set.
        /// </summary>
        private const string BRIGHTNESS_VALUE_MIN = "0";
        private const string BRIGHTNESS_VALUE_MAX = "7";
        private const string CAPTION_PROPERTY = "Caption";

        private const string CONNECTED_PROPERTY = "Connected";
                
        //for strings
        private const string CLASS_WIRELESS = "WIRELESS";

        private const string CLASS_DRIVEBAY = "DRIVE_BAY";
        private const string CLASS_WIRED = "WIRED";
        private const string CLASS_PCMCIA = "PCMCIA_SLOT";
        private const string CLASS_IMAGING = "IMAGING_DEVICE";
        private const string CLASS_MONITOR = "MONITOR";

        private const string BTN1_DEVICE = "Button1";
        private const string BTN2_DEVICE = "Button2";
        private const string BTN3_DEVICE = "Button3";
        private const string BTN4_DEVICE = "Button4";
        private const string BTN5_DEVICE = "Button5";
        private const string SHELLEXECUTE_DEVICE = "SHELLEXECUTE";

        private const string DEVICE_ATTRIBUT = "Device";

        private const string EVENT_ATTRIBUT = "Event";
        private const string EVENT_VALUE_PRESSED = "pressed";

        private const string GROUP_ATTRIBUT = "Group";
        private const string GROUP_VALUE_EMPTY = "";
        private const string GROUP_VALUE_WIRELESS = "WIRELESS";
        private const string GROUP_VALUE_PSU = "ENERGY_SAVING";

        private const string ACTIONTYPE_ATTRIBUT = "ActionType";
        /// <summary>
        /// Both profiles are created with this action type and the pressed event of Button4.
        /// </summary>
        private const string ACTIONTYPE_VALUE_SET = "SET";
        private const string ACTIONTYPE_VALUE_EXE = "EXE";

        /// <summary>
        /// GetProfileActiveState treats only the exact value NO as inactive. SetProfileActiveState
        /// writes YES or NO.
        /// </summary>
        private const string ISACTIVE_ATTRIBUT = "IsActive";
        private const string ISACTIVE_VALUE_YES = "YES";
        private const string ISACTIVE_VALUE_NO = "NO";

        /// <summary>
        /// YES in profile A makes InitializeDeviceList set AskUserBeforeSwitchingDevices. The pair
        /// is created with YES on A and NO on B.
        /// </summary>
        private const string CONFIRMATION_DIALOG_ATTRIBUT = "ConfirmationDialog";
        private const string CONFIRMATION_DIALOG_VALUE_NO = "NO";
        private const string CONFIRMATION_DIALOG_VALUE_YES = "YES";

        /// <summary>
        /// Profile A is created with index 1 and profile B with index 2.
        /// </summary>
        private const string TOGGLE_GROUP_INDEX_ATTRIBUT = "ToggleGroupIndex";

        private const string TOGGLE_GROUP_INDEX_VALUE1 = "1";
        private const string TOGGLE_GROUP_INDEX_VALUE2 = "2";
        private const string TOGGLE_GROUP_INDEX_VALUE3 = "3";
        private const string TOGGLE_GROUP_INDEX_VALUE4 = "4";
        private const string TOGGLE_GROUP_INDEX_VALUE5 = "5";

        /// <summary>
        /// Every device and profile read or write in this class goes through this adapter.
        /// </summary>
        private COMAdapter _comAdapterOfSet;
        /// <summary>
        /// Used as the device class for event registration, and stored in every DeviceSet as its
        /// class, even though the list itself spans six fixed classes.
        /// </summary>
        private string _classOfSet;
        /// <summary>
        /// Cached device list, rebuilt by InitializeDeviceList and trimmed to its exact count.
        /// GetDeviceList hands out this same array, so changes made by callers show up here.
        /// </summary>
        private DeviceSet[] deviceSets;

        /// <summary>
        /// When true, SetUserSettingsForPSU also applies the states to the live devices after
        /// writing the profiles.
        /// </summary>
        private bool _switchDevicesNow;
        /// <summary>
        /// InitializeDeviceList only ever sets this to true, never back to false; it becomes true
        /// as soon as any listed device reports a live state that is neither DisabledInBios nor
        /// DisabledInSwitch.
        /// </summary>
        public bool SwitchDevicesNowAvailable
        {
            get { return _switchDevicesNowAvailable; }
            set { _switchDevicesNowAvailable = value; }
        }

        /// <summary>
        /// When true, SetUserSettingsForPSU also writes profile B, using the same devices it wrote
        /// to profile A but with full brightness and enabled states.
        /// </summary>
        public bool UpdateOnProfile
        {
            get { return _updateOnProfile; }
            set { _updateOnProfile = value; }
        }

        private bool _switchDevicesNowAvailable;
        private bool _askUserBeforeSwitchingDevices;
        private bool _updateOnProfile;

        #region S E T

        /// <summary>
        /// Reset to false by SetDefaultSettingsForPSU, so restoring defaults only rewrites the
        /// profiles and switches no device.
        /// </summary>
        public bool SwitchDevicesNow
        {
            get { return _switchDevicesNow; }
            set { _switchDevicesNow = value; }
        }

        /// <summary>
        /// Loaded from profile A's ConfirmationDialog attribute by InitializeDeviceList.
        /// SetUserSettingsForPSU writes it back into that attribute as YES or NO.
        /// </summary>
        public bool AskUserBeforeSwitchingDevices
        {
            get { return _askUserBeforeSwitchingDevices; }
            set { _askUserBeforeSwitchingDevices = value; }
        }
        #endregion

        #region CONSTRUCTOR
        /// <summary>
        /// All flags start false. InitializeDeviceList can then raise SwitchDevicesNowAvailable and
        /// set AskUserBeforeSwitchingDevices from profile A.
        /// </summary>
        public PowerSavingUtilitySet(COMAdapter comAdapterOfSet, string classOfSet)
        {
            _comAdapterOfSet = comAdapterOfSet;
            _classOfSet = classOfSet;
            _askUserBeforeSwitchingDevices = false;
            _switchDevicesNow = false;
            _updateOnProfile = false;
            _switchDevicesNowAvailable = false;

            // The profiles must be in place first, because InitializeDeviceList reads saved states
            // and the ConfirmationDialog flag from profile A. If initialization fails, the failure
            // is only logged and the list is still built.
            if (!InitializePowerSavingUtilityProfiles())
            {
                LogManager.Error(this, "Initialization of psu profiles failed!");
            }
            else
            {
                LogManager.Debug(this, "Sucessfully initialized the psu profiles.");
            }
            InitializeDeviceList();
       
        }
        #endregion

        #region D E V I c E   L i S T
        /// <summary>
        /// Returns the field itself, not a copy, so editing StatusGUI on an element changes the
        /// cached list that SetDefaultSettingsForPSU also uses.
        /// </summary>
        public DeviceSet[] GetDeviceList()
        {
            return deviceSets;
        }

        /// <summary>
        /// For every device of the six classes, this reads the caption and the current live value
        /// of the device's property, then the value saved in profile A. It converts the saved value
        /// into the integer StatusGUI the GUI works with. It also refreshes
        /// AskUserBeforeSwitchingDevices from profile A.
        /// </summary>
        public void InitializeDeviceList()
        {
            // Fixed capacity: together the six classes may hold at most MAX_ARRAY_SIZE devices. A
            // larger total would make the assignment to deviceSets throw IndexOutOfRangeException.
            deviceSets = new DeviceSet[MAX_ARRAY_SIZE];
            string[] devices;
            string caption, status, savedStateValue;
            int statusGUI, pos = 0;

            // The list keeps this class order, and within each class the order the adapter returns
            // the devices in. CreateProfilePowerSavingUtilityPair walks the classes in the same
            // order.
            string[] classes = {CLASS_WIRELESS, CLASS_WIRED, CLASS_PCMCIA, CLASS_DRIVEBAY, CLASS_IMAGING, CLASS_MONITOR};

            foreach (string deviceClass in classes)
            {
                devices = _comAdapterOfSet.getAllDevicesOfClass(deviceClass);

                for (int i = 0; i < devices.Length; i++)
                {
                    caption = _comAdapterOfSet.getPropertyValueByName(devices[i], CAPTION_PROPERTY);

                    // The live value goes into DeviceSet.Status. For Monitor 1 it is a brightness
                    // level rather than an AP state string.
                    if (devices[i] == MONITOR_DEVICE1)
                        status = _comAdapterOfSet.getPropertyValueByName(devices[i], BRIGHTNESS_PROPERTY);
                    else if (devices[i] == MONITOR_DEVICE2)
                        status = _comAdapterOfSet.getPropertyValueByName(devices[i], CONNECTED_PROPERTY);
                    else
                        status = _comAdapterOfSet.getPropertyValueByName(devices[i], STATUS_PROPERTY);

                    // Monitor values such as a brightness level also pass this test, so the
                    // presence of Monitor 1 or Monitor 2 is enough to set the flag.
                    if (status != STATUS_VALUE_DISABLED_IN_BIOS && status != STATUS_VALUE_DISABLED_IN_SWITCH)
                    {
                        _switchDevicesNowAvailable = true;
                    }

                    // The saved state comes from profile A, which holds the user's choices, so the
                    // list shows what is configured rather than what is live.
                    if (devices[i] == MONITOR_DEVICE1)
                        savedStateValue =
                            _comAdapterOfSet.getPropertyValueByPropertyNameOfEventProfile(PSU_PROFILE_NAME_OFF,
                                                                                          devices[i],
                                                                                          BRIGHTNESS_PROPERTY);
                    else if (devices[i] == MONITOR_DEVICE2)
                        savedStateValue =
                            _comAdapterOfSet.getPropertyValueByPropertyNameOfEventProfile(PSU_PROFILE_NAME_OFF,
                                                                                          devices[i], CONNECTED_PROPERTY);
                    else
                        savedStateValue =
                            _comAdapterOfSet.getPropertyValueByPropertyNameOfEventProfile(PSU_PROFILE_NAME_OFF,
                                                                                          devices[i], STATUS_PROPERTY);

                    if (devices[i] == MONITOR_DEVICE1)
                    {
                        // Brightness is shifted up by one for the GUI. A saved "3" gives StatusGUI
                        // 4, and an empty value gives 1. SetUserSettingsForPSU subtracts the one
                        // again. A non-empty value that is not an integer makes Int32.Parse throw
                        // FormatException.
                        if (savedStateValue != INFO_VALUE_EMPTY)
                            statusGUI = Int32.Parse(savedStateValue) + 1;
                        else
                            statusGUI = 1;
                    }
                    else
                    {
                        // For Monitor 2 this reads the saved Connected value, and for all other
                        // devices the saved Status value. Only the two AP strings map to on or
                        // off; anything else, including an empty value for a device missing from
                        // the profile, becomes eNoAction.
                        switch (savedStateValue)
                        {
                            case STATUS_VALUE_DISABLED:
                                statusGUI = (int)eDeviceState.eOff;
                                break;
                            case STATUS_VALUE_ENABLED:
                                statusGUI = (int)eDeviceState.eOn;
                                break;
                            case STATUS_VALUE_NOACTION:
                                statusGUI = (int)eDeviceState.eNoAction;
                                break;
                            default:
                                statusGUI = (int)eDeviceState.eNoAction;
                                break;
                        }
                    }
                    // pos counts across all classes, so each device lands at the next free slot
                    // whatever its class.
                    deviceSets[pos++] = new DeviceSet(devices[i], status, caption, _classOfSet, statusGUI);
                }
            }
            // Trims the unused tail, so the list length equals the number of devices found, which
            // is zero if no class has any.
            Array.Resize(ref deviceSets, pos);

            //get value of user setting popup user settings dialog
            if (
                _comAdapterOfSet.getAttributeValueByAttributeNameOfEventProfile(PSU_PROFILE_NAME_OFF,
                                                                                CONFIRMATION_DIALOG_ATTRIBUT) ==
                CONFIRMATION_DIALOG_VALUE_YES)
            {
                // Only the exact string YES turns confirmation on; any other value, including
                // empty, leaves it off.
                _askUserBeforeSwitchingDevices = true;
            }
            else
            {
                _askUserBeforeSwitchingDevices = false;
            }
        }

        #endregion

        #region E V E n T s & E V E n T C H A N n E L

        #region G E N E R A L    E V E N T    H A N D L I N G
        /// <summary>
        /// Subscribers receive the device name, the event name and the event value as a string.
        /// </summary>
        public delegate void SetEventHandler(
            object sender, ProcessLayerEventArgs processLayerEvent);

        /// <summary>
        /// Raised from comAdapter_COMAdapterGeneralEvent for every valid adapter event while the
        /// channel is open.
        /// </summary>
        public event SetEventHandler SetEvent;

        #endregion

        /// <summary>
        /// Explicit interface implementation backed by the private field below. A write through
        /// this property changes the state without registering or unregistering anything.
        /// </summary>
        bool IEventChannel.EventChannelOpenedState
        {
            get { return EventChannelOpenedState; }
            set { EventChannelOpenedState = value; }
        }

        private bool EventChannelOpenedState;

        /// <summary>
        /// Opening registers for every event of every device of _classOfSet and then attaches the
        /// adapter handler. Closing unregisters by cookie. The return value reports whether the
        /// requested transition happened.
        /// </summary>
        public bool setEventChannelState(bool eventChannelOpened)
        {
            bool result = false;

            if (eventChannelOpened)
            {
                if (!EventChannelOpenedState)
                {
                    //event registration
                    string[] devices = _comAdapterOfSet.getAllDevicesOfClass(_classOfSet);
                    // Registration covers only the devices of the class passed to the constructor,
                    // not the six classes in the device list.
                    for (int i = 0; i < devices.Length; i++)
                    {
                        string[] events = _comAdapterOfSet.getAllEventsOfDevice(devices[i]);
                        for (int j = 0; j < events.Length; j++)
                        {
                            // result holds the outcome of the last registration attempt. If the
                            // class has no devices or its devices have no events, result stays
                            // false and the channel below is not marked open, although the handler
                            // is still attached.
                            result = _comAdapterOfSet.getRegisteredForEventOfDevice(devices[i], events[j]);
                            if (result == false)
                            {
                                // When a single registration fails, every registration is dropped
                                // and the registration ends; the channel stays closed.
                                result = _comAdapterOfSet.getUnregisteredForAllEventsOfAllDevices();
                                result = false;
                                return false;
                            }
                        }
                    }

                    // The handler is removed before it is attached, so it is attached once however
                    // often the channel is opened. Events are only forwarded while
                    // EventChannelOpenedState is true.
                    _comAdapterOfSet.COMAdapterGeneralEvent -=
                        new COMAdapter.COMAdapterGeneralEventHandler(comAdapter_COMAdapterGeneralEvent);
                    _comAdapterOfSet.COMAdapterGeneralEvent +=
                        new COMAdapter.COMAdapterGeneralEventHandler(comAdapter_COMAdapterGeneralEvent);

                    if (result)
                    {
                        EventChannelOpenedState = true;
                    }
                    else
                    {
                        EventChannelOpenedState = false;
                    }
                }
                else
                {
                    // Opening an already open channel changes nothing and reports false.
                    result = false;
                }
            }
            else
            {
                // Every cookie the adapter knows is unregistered, not only those of this class.
                // The per-cookie outcome is overwritten each time, and closing reports true
                // regardless.
                int[] cookies = _comAdapterOfSet.getAllEventCookies();
                for (int i = 0; i < cookies.Length; i++)
                {
                    result = _comAdapterOfSet.getUnregisteredForEventOfDeviceByEventCookie(cookies[i]);
                }

                EventChannelOpenedState = false;
                result = true;
            }

            return result;
        }

        /// <summary>
        /// Runs on adapter events. Nothing is forwarded while EventChannelOpenedState is false, so
        /// the handler can stay attached after closing.
        /// </summary>
        private void comAdapter_COMAdapterGeneralEvent(string nameOfDevice, string nameOfEvent,
                                                       object valueOfEvent, int cookieOfEvent)
        {
            if (EventChannelOpenedState == true)
            {
                    // An event without a device name or an event name is logged and dropped.
                    if (String.IsNullOrEmpty(nameOfDevice) || String.IsNullOrEmpty(nameOfEvent))
                    {
                        LogManager.Warn(this,
                                        "Received an illegal event from the COM-adapter that will not be bubbled as an psu event!");
                    }
                    else
                    {
                        // A null value is passed on as an empty string. Any other value is cast to
                        // string, so a non-string value would throw InvalidCastException here.
                        if (valueOfEvent == null)
                            SetEvent(this, new ProcessLayerEventArgs(nameOfDevice, nameOfEvent, string.Empty));
                        else
                            SetEvent(this,
                                     new ProcessLayerEventArgs(nameOfDevice, nameOfEvent, (string) valueOfEvent));

                        LogManager.Debug(this,
                                         "PSU Event; Device: " + nameOfDevice + " Event: " + nameOfEvent + " Value: " +
                                         valueOfEvent +
                                         " Cookie: " + cookieOfEvent.ToString());
                    }
            }
        }
        #endregion

        #region M E T H O D S
        //the name of the set
        public string getSetName()
        {
            // Fixed name of this set.
            return "PowerSavingUtilitySet";
        }

        //the method names the set provides
        public string[] getSetMethods()
        {
            // This set reports an empty method list.
            string[] setMethods = new string[0];
            return setMethods;
        }

        //restore default ap states
        public bool SetDefaultSettingsForPSU()
        {
            // Resets every cached entry to its default GUI state: Monitor 1 to the monitor
            // default, and Monitor 2 and all other devices to eNoAction. It turns confirmation on
            // and switching-now off, then writes everything through SetUserSettingsForPSU. If the
            // ConfirmationDialog write fails, false is returned; the cached entries are reset all
            // the same, but nothing else is written.
            bool result = false;
            DeviceSet[] deviceSets;

            // The same array as the cached field, so the reset below changes what GetDeviceList
            // returns afterwards.
            deviceSets = GetDeviceList();

            for (int i = 0; i < deviceSets.Length; i++)
            {
                if (deviceSets[i].Id == MONITOR_DEVICE1)
                    deviceSets[i].StatusGUI = (int)MONITOR1_DEVICE_VALUE_DEFAULT;
                else if (deviceSets[i].Id == MONITOR_DEVICE2)
                    deviceSets[i].StatusGUI = (int)MONITOR2_DEVICE_VALUE_DEFAULT;
                else
                    deviceSets[i].StatusGUI = (int)DEFAULT_DEVICE_VALUE_DEFAULT;
            }

            result = _comAdapterOfSet.setAttributeValueByAttributeNameOfEventProfile(PSU_PROFILE_NAME_OFF,
                                                                                     CONFIRMATION_DIALOG_ATTRIBUT,
                                                                                     CONFIRMATION_DIALOG_VALUE_YES);
            if (result == true)
            {
                _askUserBeforeSwitchingDevices = true;
                _switchDevicesNow = false;
                // Because _switchDevicesNow was just cleared, this call only rewrites the profiles
                // and the ConfirmationDialog attribute; no device is switched.
                result = SetUserSettingsForPSU(deviceSets);
            }
            else
            {
                LogManager.Error(this, "Error on switching confirmation dialog attribut!");
            }
            return result;
        }

        //set the user settings
        public bool SetUserSettingsForPSU(DeviceSet[] deviceSets)
        {
            // Writes the given GUI states into profile A and, if UpdateOnProfile is set, into
            // profile B. It then sets profile A's ConfirmationDialog, and if SwitchDevicesNow is
            // set it switches the devices live and may swap the profiles' IsActive flags. Profile
            // write failures are logged and make the result false, but the remaining profile
            // writes are still attempted.
            bool result = true;

            // Three parallel arrays: entry k of each describes one device, property and value,
            // filled together at pos. They hold at most MAX_ARRAY_SIZE entries.
            string[] devicesPSU = new string[MAX_ARRAY_SIZE];
            string[] properties = new string[MAX_ARRAY_SIZE];
            string[] values = new string[MAX_ARRAY_SIZE];

            int pos = 0;
            for (int i = 0; i < deviceSets.Length; i++)
            {
                if (deviceSets[i].Id == MONITOR_DEVICE1)
                {
                    devicesPSU[pos] = deviceSets[i].Id;
                    properties[pos] = BRIGHTNESS_PROPERTY;
                    // Monitor 1 is always written, since it has no NoAction state. StatusGUI 5
                    // becomes brightness "4", the reverse of the +1 in InitializeDeviceList.
                    values[pos++] = (deviceSets[i].StatusGUI - 1).ToString();
                }
                else if (deviceSets[i].Id == MONITOR_DEVICE2)
                {
                    // Only eOn and eOff produce an entry. eNoAction and unknown values leave the
                    // device out of the profile write.
                    switch (deviceSets[i].StatusGUI)
                    {
                        case (int)eDeviceState.eNoAction:
                            break;
                        case (int)eDeviceState.eOn:
                            devicesPSU[pos] = deviceSets[i].Id;
                            properties[pos] = CONNECTED_PROPERTY;
                            values[pos++] = STATUS_VALUE_ENABLED;
                            break;
                        case (int)eDeviceState.eOff:
                            devicesPSU[pos] = deviceSets[i].Id;
                            properties[pos] = CONNECTED_PROPERTY;
                            values[pos++] = STATUS_VALUE_DISABLED;
                            break;
                        default:
                            break;
                    }
                }
                else
                {
                    switch (deviceSets[i].StatusGUI)
                    {
                        case (int)eDeviceState.eNoAction:
                            break;
                        case (int)eDeviceState.eOn:
                            devicesPSU[pos] = deviceSets[i].Id;
                            properties[pos] = STATUS_PROPERTY;
                            values[pos++] = STATUS_VALUE_ENABLED;
                            break;
                        case (int)eDeviceState.eOff:
                            devicesPSU[pos] = deviceSets[i].Id;
                            properties[pos] = STATUS_PROPERTY;
                            values[pos++] = STATUS_VALUE_DISABLED;
                            break;
                        default:
                            break;
                    }
                }
            }

            // Trimmed so that only devices with an action are sent. With nothing to change, the
            // arrays are empty.
            Array.Resize(ref devicesPSU, pos);
            Array.Resize(ref properties, pos);
            Array.Resize(ref values, pos);

            if (!_comAdapterOfSet.setPropertiesOfEventProfile(PSU_PROFILE_NAME_OFF, devicesPSU, properties, values))
            {
                LogManager.Error(this, "Setting profile: Button 4 pressed A properties failed!");
                result = false;
            }

            // Profile B gets the same device list as profile A, but with full brightness and
            // enabled states. The arrays are overwritten in place, which only works because
            // profile A has already been written.
            if (_updateOnProfile == true)
            {
                for (int i = 0; i < devicesPSU.Length; i++)
                {
                    if (devicesPSU[i] == MONITOR_DEVICE1)
                    {
                        values[i] = BRIGHTNESS_VALUE_MAX;
                        properties[i] = BRIGHTNESS_PROPERTY;
                    }
                    else if (devicesPSU[i] == MONITOR_DEVICE2)
                    {
                        values[i] = STATUS_VALUE_ENABLED;
                        properties[i] = CONNECTED_PROPERTY;
                    }
                    else
                    {
                        values[i] = STATUS_VALUE_ENABLED;
                        properties[i] = STATUS_PROPERTY;
                    }
                }

                if (!_comAdapterOfSet.setPropertiesOfEventProfile(PSU_PROFILE_NAME_ON, devicesPSU, properties, values))
                {
                    LogManager.Error(this, "Setting profile: Button 4 pressed B properties failed!");
                    result = false;
                }
            }
            
            // The ConfirmationDialog write happens only if both profile writes succeeded. The
            // helper returns false if profile A has no such attribute.
            if (result == true)
            {
                if (_askUserBeforeSwitchingDevices == true)
                {
                    result = SetAttributeValueByAttributeNameOfEventProfile(PSU_PROFILE_NAME_OFF,
                                                                            CONFIRMATION_DIALOG_ATTRIBUT,
                                                                            CONFIRMATION_DIALOG_VALUE_YES);
                }
                else
                {
                    result = SetAttributeValueByAttributeNameOfEventProfile(PSU_PROFILE_NAME_OFF,
                                                                            CONFIRMATION_DIALOG_ATTRIBUT,
                                                                            CONFIRMATION_DIALOG_VALUE_NO);
                }
            }

            // Devices are switched in list order. The first failure stops the loop, so later
            // devices keep their current state.
            if (result && _switchDevicesNow)
            {
                for (int i = 0; i < deviceSets.Length; i++)
                {
                    bool setResult = false;

                    // Monitor 1 is always set, to StatusGUI minus one, for example 1 becomes "0".
                    if (deviceSets[i].Id == MONITOR_DEVICE1)
                    {
                        setResult = _comAdapterOfSet.setPropertyValueByName(deviceSets[i].Id, BRIGHTNESS_PROPERTY,
                                                                            (deviceSets[i].StatusGUI - 1).ToString());
                    }
                    else
                    {
                        if (deviceSets[i].Id == MONITOR_DEVICE2)
                        {
                            // A StatusGUI outside the three known states leaves setResult false,
                            // which counts as a failure and ends the loop.
                            switch (deviceSets[i].StatusGUI)
                            {
                                case (int)eDeviceState.eOn:
                                    setResult = _comAdapterOfSet.setPropertyValueByName(deviceSets[i].Id, CONNECTED_PROPERTY, STATUS_VALUE_ENABLED);
                                    break;
                                case (int)eDeviceState.eOff:
                                    setResult = _comAdapterOfSet.setPropertyValueByName(deviceSets[i].Id, CONNECTED_PROPERTY, STATUS_VALUE_DISABLED);
                                    break;
                                case (int)eDeviceState.eNoAction:
                                    setResult = true;
                                    break;
                                default:
                                    break;
                            }
                        }
                        else
                        {
                            switch (deviceSets[i].StatusGUI)
                            {
                                case (int)eDeviceState.eNoAction:
                                    setResult = true;
                                    break;
                                case (int)eDeviceState.eOn:
                                    // A disabled or absent device is only logged; the switch is
                                    // still attempted, and its result decides whether the loop
                                    // goes on.
                                    if (IsDeviceDisabled(deviceSets[i].Id))
                                    {
                                        LogManager.Warn(this, "Device is disabled in switch or bios.");
                                    }
                                    setResult = _comAdapterOfSet.setPropertyValueByName(deviceSets[i].Id,
                                                                                        STATUS_PROPERTY,
                                                                                        STATUS_VALUE_ENABLED);
                                    break;
                                case (int)eDeviceState.eOff:
                                    if (IsDeviceDisabled(deviceSets[i].Id))
                                    {
                                        LogManager.Warn(this, "Device is disabled in switch or bios.");
                                    }
                                    setResult = _comAdapterOfSet.setPropertyValueByName(deviceSets[i].Id,
                                                                                        STATUS_PROPERTY,
                                                                                        STATUS_VALUE_DISABLED);
                                    break;
                                default:
                                    break;
                            }
                        }
                    }

                    // NoAction devices count as successes without any adapter call.
                    if (!setResult)
                    {
                        LogManager.Warn(this, "The device: " + deviceSets[i].Id + " could not be switched!");
                        result = false;
                        break;
                    }
                    else
                    {
                        LogManager.Debug(this, "The device: " + deviceSets[i].Id + " has been switched!");

                        // After a successful switch, Status is re-read from the device, so the
                        // cached entry shows the live value rather than the requested one.
                        if (deviceSets[i].Id == MONITOR_DEVICE1)
                        {
                            deviceSets[i].Status =
                                _comAdapterOfSet.getPropertyValueByName(deviceSets[i].Id, BRIGHTNESS_PROPERTY);
                        }
                        else if (deviceSets[i].Id == MONITOR_DEVICE2)
                        {
                            deviceSets[i].Status =
                                _comAdapterOfSet.getPropertyValueByName(deviceSets[i].Id, CONNECTED_PROPERTY);
                        }
                        else
                        {
                            deviceSets[i].Status =
                                _comAdapterOfSet.getPropertyValueByName(deviceSets[i].Id, STATUS_PROPERTY);
                        }
                    }
                }

                // Runs after the loop even if the loop stopped on a failure. The outcome of this
                // block is only logged and never changes the returned result.
                if (IsConfiguredForProfileSwitching())
                {
                    LogManager.Debug(this, "Button is configured for profile switching.");

                    // If profile B is already marked active, both flags are left unchanged.
                    if (GetProfileActiveState(PSU_PROFILE_NAME_ON))
                    {
                        LogManager.Debug(this,
                                         "Currently we are running in eco-mode and will not make any changes in the profiles");
                    }
                    else
                    {
                        LogManager.Debug(this, "Currently we are running in normal-mode");

                        // Deactivates A and activates B. Both calls are made even if the first
                        // fails.
                        bool resultOff = SetProfileActiveState(PSU_PROFILE_NAME_OFF, false);
                        bool resultOn = SetProfileActiveState(PSU_PROFILE_NAME_ON, true);

                        if ((resultOff == false) || (resultOn == false))
                        {
                            LogManager.Error(this, "PSU profiles could not be switched!");
                        }
                        else
                        {
                            LogManager.Debug(this, "PSU profiles have been switched.");
                        }
                    }
                }
                else
                {
                    LogManager.Debug(this,
                                     "Wireless profile has not been activated, button is not configured for profile switching!");
                }

            }

            // True only if every attempted profile write, the ConfirmationDialog write and, when
            // requested, every live switch succeeded.
            return result;
        }

        //initialize power_saving_utility profiles
        private bool InitializePowerSavingUtilityProfiles()
        {
            // Nothing happens when both profiles exist. When either is missing, whichever one is
            // present is deleted and a fresh pair is created. Creation is attempted even if a
            // deletion failed, and any failure makes the result false.
            bool result = true;

            string[] profiles = _comAdapterOfSet.getAllEventProfiles();

            // For example, if only profile B exists, B is deleted and then both A and B are
            // created with default values.
            if (!Array.Exists(profiles, HasProfilePowerSavingUtilityOn) ||
                !Array.Exists(profiles, HasProfilePowerSavingUtilityOff))
            {
                if (Array.Exists(profiles, HasProfilePowerSavingUtilityOn))
                {
                    if (!_comAdapterOfSet.deleteEventProfileByName(PSU_PROFILE_NAME_ON))
                    {
                        LogManager.Error(this, "Deletion of an incomplete psu profile pair failed!");
                        result = false;
                    }
                    else
                    {
                        LogManager.Debug(this, "Sucessfully deleted an incomplete psu profile pair!");
                    }
                }
                if (Array.Exists(profiles, HasProfilePowerSavingUtilityOff))
                {
                    if (!_comAdapterOfSet.deleteEventProfileByName(PSU_PROFILE_NAME_OFF))
                    {
                        LogManager.Error(this, "Deletion of an incomplete psu profile pair failed!");
                        result = false;
                    }
                    else
                    {
                        LogManager.Debug(this, "Sucessfully deleted an incomplete psu profile pair!");
                    }
                }
                if (!CreateProfilePowerSavingUtilityPair())
                {
                    LogManager.Error(this, "Creation of a default psu profile pair failed!");
                    result = false;
                }
                else
                {
                    LogManager.Debug(this, "Sucessfully created a default psu profile pair.");
                }

            }
            return result;
        }

        /// <summary>
        /// Exact, case-sensitive match against the profile B name; used as a predicate for
        /// Array.Exists.
        /// </summary>
        private bool HasProfilePowerSavingUtilityOn(string profile)
        {
            if (profile == PSU_PROFILE_NAME_ON)
                return true;
            else
                return false;
        }

        /// <summary>
        /// Exact, case-sensitive match against the profile A name.
        /// </summary>
        private bool HasProfilePowerSavingUtilityOff(string profile)
        {
            if (profile == PSU_PROFILE_NAME_OFF)
                return true;
            else
                return false;
        }

        //create profiles
        private bool CreateProfilePowerSavingUtilityPair()
        {
            // Creates profiles A and B with the same device properties, full brightness and
            // enabled states. They differ only in ConfirmationDialog (YES on A, NO on B) and
            // ToggleGroupIndex (1 and 2), and both start with IsActive NO. Each step runs even if
            // an earlier one failed.
            int i;

            // Shared by both profiles; the combined device count of all six classes must stay
            // within MAX_ARRAY_SIZE.
            string[] devices = new string[MAX_ARRAY_SIZE];
            string[] properties = new string[MAX_ARRAY_SIZE];
            string[] values = new string[MAX_ARRAY_SIZE];

            bool offProfileCreated, offAttributesSet, offPropertiesSet, onProfileCreated, onAttributesSet, onPropertiesSet;

            //-- PSU Profile Basic Config OFF--
            offProfileCreated = _comAdapterOfSet.createEventProfile(PSU_PROFILE_NAME_OFF, BTN4_DEVICE, EVENT_VALUE_PRESSED,
                                                          ACTIONTYPE_VALUE_SET);
            if (!offProfileCreated)
            {
                LogManager.Error(this, "Creating profile: Button 4 pressed A failed!");
            }
            else
            {
                LogManager.Debug(this, "Creating profile: Button 4 pressed A sucessfull!");
            }

            offAttributesSet = _comAdapterOfSet.setAttributesOfEventProfile(PSU_PROFILE_NAME_OFF,
                                                                   new string[]
                                                                       {
                                                                           CONFIRMATION_DIALOG_ATTRIBUT,
                                                                           GROUP_ATTRIBUT,
                                                                           ISACTIVE_ATTRIBUT,
                                                                           TOGGLE_GROUP_INDEX_ATTRIBUT
                                                                       },
                                                                   new string[]
                                                                       {
                                                                           CONFIRMATION_DIALOG_VALUE_YES,
                                                                           PSU_GROUP,
                                                                           ISACTIVE_VALUE_NO,
                                                                           TOGGLE_GROUP_INDEX_VALUE1
                                                                       }
                );
            if (!offAttributesSet)
            {
                LogManager.Error(this, "Setting attributes of profile: Button 4 pressed A failed!");
            }
            else
            {
                LogManager.Debug(this, "Setting attributes of profile: Button 4 pressed A sucessfull!");
            }

            string[] classes = {CLASS_WIRELESS, CLASS_WIRED, CLASS_PCMCIA, CLASS_DRIVEBAY, CLASS_IMAGING, CLASS_MONITOR};
            string[] arrayDevices;
            int pos = 0, copyOffset = 0;

            for (int classIndex = 0; classIndex < classes.Length; classIndex++)
            {
                arrayDevices = _comAdapterOfSet.getAllDevicesOfClass(classes[classIndex]);

                for (i = 0; i < arrayDevices.Length; i++)
                {
                    // Same property choice per device id as in InitializeDeviceList, so the values
                    // written here are the ones read back later.
                    if (arrayDevices[i] == MONITOR_DEVICE1)
                    {
                        properties[pos] = BRIGHTNESS_PROPERTY;
                        values[pos] = BRIGHTNESS_VALUE_MAX;
                    }
                    else if (arrayDevices[i] == MONITOR_DEVICE2)
                    {
                        properties[pos] = CONNECTED_PROPERTY;
                        values[pos] = STATUS_VALUE_ENABLED;
                    }
                    else
                    {
                        properties[pos] = STATUS_PROPERTY;
                        values[pos] = STATUS_VALUE_ENABLED;
                    }
                    pos++;
                }

                // Device ids are copied in whole class blocks at copyOffset, while properties and
                // values are filled one by one at pos. Setting copyOffset to pos after each class keeps
                // all three arrays on the same index, so entry k of devices, properties and values
                // always describe the same device.
                Array.Copy(arrayDevices, 0, devices, copyOffset, arrayDevices.Length);
                copyOffset = pos;
            }

            // Example: two WIRELESS devices fill slots 0 and 1 and set copyOffset to 2; three
            // WIRED devices then fill slots 2 to 4 in all three arrays. Trimming to pos leaves
            // exactly the collected entries.
            Array.Resize(ref devices, pos);
            Array.Resize(ref properties, pos);
            Array.Resize(ref values, pos);

            // Profile A is filled before profile B is created, but a failure here does not stop B
            // from being created.
            offPropertiesSet = _comAdapterOfSet.setPropertiesOfEventProfile(PSU_PROFILE_NAME_OFF, devices, properties, values);
            if (!offPropertiesSet)
            {
                LogManager.Error(this, "Setting properties of profile: Button 4 pressed A failed!");
            }
            else
            {
                LogManager.Debug(this, "Setting properties of profile: Button 4 pressed A sucessfull!");
            }

            //-- PSU Profile Basic Config ON --
            onProfileCreated = _comAdapterOfSet.createEventProfile(PSU_PROFILE_NAME_ON, BTN4_DEVICE, EVENT_VALUE_PRESSED,
                                                          ACTIONTYPE_VALUE_SET);
            if (!onProfileCreated)
            {
                LogManager.Error(this, "Creating profile: Button 4 pressed B failed!");
            }
            else
            {
                LogManager.Debug(this, "Creating profile: Button 4 pressed B sucessfull!");
            }

            // B gets the same four attribute names, with confirmation off and toggle group index
            // 2.
            onAttributesSet = _comAdapterOfSet.setAttributesOfEventProfile(PSU_PROFILE_NAME_ON,
                                                                   new string[]
                                                                       {
                                                                           CONFIRMATION_DIALOG_ATTRIBUT,
                                                                           GROUP_ATTRIBUT,
                                                                           ISACTIVE_ATTRIBUT,
                                                                           TOGGLE_GROUP_INDEX_ATTRIBUT
                                                                       },
                                                                   new string[]
                                                                       {
                                                                           CONFIRMATION_DIALOG_VALUE_NO,
                                                                           PSU_GROUP,
                                                                           ISACTIVE_VALUE_NO,
                                                                           TOGGLE_GROUP_INDEX_VALUE2
                                                                       }
                );
            if (!onAttributesSet)
            {
                LogManager.Error(this, "Setting attributes of profile: Button 4 pressed B failed!");
            }
            else
            {
                LogManager.Debug(this, "Setting attributes of profile: Button 4 pressed B sucessfull!");
            }

            // The same arrays as for profile A, so both profiles start with identical device
            // settings.
            onPropertiesSet = _comAdapterOfSet.setPropertiesOfEventProfile(PSU_PROFILE_NAME_ON, devices, properties, values);
            if (!onPropertiesSet)
            {
                LogManager.Error(this, "Setting properties of profile: Button 4 pressed B failed!");
            }
            else
            {
                LogManager.Debug(this, "Setting properties of profile: Button 4 pressed B sucessfull!");
            }

            // True only if all six steps succeeded; any single failed step makes the pair count as
            // not created.
            bool result = (!offProfileCreated || !offAttributesSet || !offPropertiesSet || !onProfileCreated || !onAttributesSet) ? false : onPropertiesSet;

            return result;
        }

        //Set Attribute in profile
        private bool SetAttributeValueByAttributeNameOfEventProfile(string profile, string attribute, string value)
        {
            // Reads all attribute names and values, replaces the value of the first matching name,
            // and writes the whole set back. This relies on the two arrays lining up by index. If
            // the name is missing, nothing is written and false is returned.
            bool result = false;

            string[] attributesOfEventProfile = _comAdapterOfSet.getAllAttributeNamesOfEventProfile(profile);
            string[] valuesOfEventProfile = _comAdapterOfSet.getAllAttributeValuesOfEventProfile(profile);

            bool found = false;
            for (int i = 0; i < attributesOfEventProfile.Length; i++)
            {
                if (attributesOfEventProfile[i] == attribute)
                {
                    valuesOfEventProfile[i] = value;
                    found = true;
                    break;
                }
            }

            if (found == true)
            {
                result = _comAdapterOfSet.setAttributesOfEventProfile(profile, attributesOfEventProfile,
                                                                      valuesOfEventProfile);
            }
            return result;
        }

        //set profile
        private bool SetProfileActiveState(string nameOfProfile, bool stateOfProfile)
        {
            // Writes only the IsActive attribute, YES for true and NO for false, and returns the
            // adapter's result.
            bool result = false;

            if (stateOfProfile)
            {
                result = _comAdapterOfSet.setAttributesOfEventProfile(
                    nameOfProfile, new string[] {ISACTIVE_ATTRIBUT}, new string[] {ISACTIVE_VALUE_YES});
            }
            else
            {
                result = _comAdapterOfSet.setAttributesOfEventProfile(
                    nameOfProfile, new string[] {ISACTIVE_ATTRIBUT}, new string[] {ISACTIVE_VALUE_NO});
            }
            return result;
        }

        //get profile
        private bool GetProfileActiveState(string nameOfProfile)
        {
            bool result = false;

            // Any value other than exactly NO, including an empty one, counts as active.
            if (_comAdapterOfSet.getAttributeValueByAttributeNameOfEventProfile(nameOfProfile, ISACTIVE_ATTRIBUT) ==
                ISACTIVE_VALUE_NO)
            {
                result = false;
            }
            else
            {
                result = true;
            }

            return result;
        }

        //find out if device is disabled in switch or bios
        private bool IsDeviceDisabled(string device)
        {
            // Reads the live Status property only, so for the monitors it does not reflect
            // Brightness or Connected.
            bool result = false;

            string status = _comAdapterOfSet.getPropertyValueByName(device, STATUS_PROPERTY);

            // NotPresent is treated as disabled here, although InitializeDeviceList does not check
            // it.
            if ((status == STATUS_VALUE_DISABLED_IN_BIOS || status == STATUS_VALUE_DISABLED_IN_SWITCH
                 || status == STATUS_VALUE_NOTPRESENT))
            {
                result = true;
            }
            else
            {
                result = false;
            }
            return result;
        }

        //ask if the button is configured for profile switching
        private bool IsConfiguredForProfileSwitching()
        {
            // True when the mode token of the Button 4 profile's Info attribute equals
            // eButtonMode.ProfileActive. It decides whether SetUserSettingsForPSU swaps the
            // IsActive flags of profiles A and B.
            bool result;

            string infoAttribute4 =
                _comAdapterOfSet.getAttributeValueByAttributeNameOfEventProfile(BTN4_PROFILE_NAME, INFO_ATTRIBUT);
            // The Info value is a comma-separated list whose first token holds the mode. It is
            // empty while the button profile has never been configured, which means no switching.
            string[] tokens = infoAttribute4.Split(',');
            // Split always returns at least one element, so the mode index exists even for an
            // empty Info. A non-empty mode token that is not an integer makes Int32.Parse throw
            // FormatException.
            if (tokens[METAINFO_MODE_INDEX] != INFO_VALUE_EMPTY && Int32.Parse(tokens[METAINFO_MODE_INDEX]) == (int)eButtonMode.ProfileActive)
                result = true;
            else
                result = false;

            return result;
        }
        #endregion
    }
}
