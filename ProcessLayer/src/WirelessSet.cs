/*
 * Manages the wireless devices of one device class through a COM adapter and a pair of button-5
 * event profiles: "Button 5 pressed A" holds the off states and "Button 5 pressed B" the on
 * states. The constructor makes sure that pair exists, then builds the cached device list from
 * each device's caption, live Status and the Status stored in the A profile. Callers edit
 * StatusGUI on the array from GetDeviceList and pass it to SetUserSettingsForWireless. That method
 * writes the states into the profiles and the confirmation attribute, then either switches the
 * devices now and flips the profiles' active state, or only refreshes the cached statuses.
 * setEventChannelState registers for every device event, and the adapter's general event is
 * forwarded to SetEvent subscribers while the channel is marked open.
 */
using System;
using System.Runtime.CompilerServices;
using de.mirinia.quaberen.mobile.silverline2.presentation.Diagnostics;
using de.mirinia.quaberen.mobile.silverline2.presentation.gui.com_adapter;

namespace de.mirinia.quaberen.mobile.silverline2.presentation.gui.process_layer {
    public class WirelessSet : ISet, IWirelessSet, IEventChannel {
        #region Constants
        /// <summary>
        /// Capacity of the scratch arrays that are filled up to a counter and then trimmed with
        /// Array.Resize, in SetUserSettingsForWireless and CreateProfileWirelessPair.
        /// </summary>
        private const int MAX_ARRAY_SIZE = 64;
        private const string PSU_PROFILE_NAME_ON = "Button 4 pressed B";
        private const string PSU_PROFILE_NAME_OFF = "Button 4 pressed A";
        private const string PSU_GROUP = "ENERGY_SAVING";
        /// <summary>
        /// The B profile carries the on states and is created with toggle group index 2; the A
        /// profile below carries the off states, the confirmation dialog flag and toggle group
        /// index 1.
        /// </summary>
        private const string WIRELESS_PROFILE_NAME_ON = "Button 5 pressed B";
        private const string WIRELESS_PROFILE_NAME_OFF = "Button 5 pressed A";
        private const string WIRELESS_GROUP = "WIRELESS";
        private const string BTN4_PROFILE_NAME = "Button 4 pressed";
        /// <summary>
        /// Name of the button's own profile, whose Info attribute IsConfiguredForProfileSwitching
        /// reads; it differs from the A/B pair names by the missing suffix.
        /// </summary>
        private const string BTN5_PROFILE_NAME = "Button 5 pressed";
        private const string WLAN_DEVICE = "WLAN 1";
        private const string BLUETOOTH_DEVICE = "Bluetooth 1";
        private const string UMTS_DEVICE = "UMTS 1";
        // WLAN
        private const string STATUS_PROPERTY = "Status";
        /// <summary>
        /// Values of a device's Status property. The two InAp values are the only ones this class
        /// writes. DisabledInBios and DisabledInSwitch mark a device that does not count toward
        /// SwitchDevicesNowAvailable.
        /// </summary>
        private const string STATUS_VALUE_DISABLED = "DisabledInAp";
        private const string STATUS_VALUE_ENABLED = "EnabledInAp";
        private const string STATUS_VALUE_NOTPRESENT = "NotPresent";
        private const string STATUS_VALUE_TOGGLE = "TOGGLE";
        private const string STATUS_VALUE_DISABLED_IN_SWITCH = "DisabledInSwitch";
        private const string STATUS_VALUE_DISABLED_IN_BIOS = "DisabledInBios";
        private const string STATUS_VALUE_NOACTION = "NoAction";
        private const string CAPTION_PROPERTY = "Caption";
        private const eDeviceState WLAN_DEVICE_VALUE_DEFAULT = eDeviceState.eNoAction;
        private const eDeviceState BLUETOOTH_DEVICE_VALUE_DEFAULT = eDeviceState.eNoAction; 
        private const eDeviceState UMTS_DEVICE_VALUE_DEFAULT = eDeviceState.eNoAction;
        private const eDeviceState DEVICE_VALUE_DEFAULT = eDeviceState.eNoAction;
        /// <summary>
        /// Positions of the comma-separated fields in the button profile's Info attribute; only the
        /// mode field is read in this class.
        /// </summary>
        private const int METAINFO_MODE_INDEX = 0;
        private const int METAINFO_KEY_INDEX = 1;
        private const int METAINFO_PROFILE_INDEX = 2;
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
        private const string ACTIONTYPE_ATTRIBUT = "ActionType";
        private const string ACTIONTYPE_VALUE_SET = "SET";
        private const string ACTIONTYPE_VALUE_EXE = "EXE";
        private const string ISACTIVE_ATTRIBUT = "IsActive";
        private const string ISACTIVE_VALUE_YES = "YES";
        private const string ISACTIVE_VALUE_NO = "NO";
        private const string CONFIRMATION_DIALOG_ATTRIBUT = "ConfirmationDialog";
        private const string CONFIRMATION_DIALOG_VALUE_NO = "NO";
        private const string CONFIRMATION_DIALOG_VALUE_YES = "YES";
        private const string TOGGLE_GROUP_INDEX_ATTRIBUT = "ToggleGroupIndex";
        private const string TOGGLE_GROUP_INDEX_VALUE1 = "1";
        private const string TOGGLE_GROUP_INDEX_VALUE2 = "2";
        private const string TOGGLE_GROUP_INDEX_VALUE3 = "3";
        private const string TOGGLE_GROUP_INDEX_VALUE4 = "4";
        private const string TOGGLE_GROUP_INDEX_VALUE5 = "5";
        private const string INFO_ATTRIBUT = "Info";
        private const string INFO_VALUE_EMPTY = "";
        #endregion

        #region attributes
        /// <summary>
        /// The adapter used by every call in this class; _classOfSet picks which devices
        /// getAllDevicesOfClass returns.
        /// </summary>
        private COMAdapter _comAdapterOfSet;
        private string _classOfSet;

        /// <summary>
        /// Built by InitializeDeviceList and returned by reference from GetDeviceList, so StatusGUI
        /// edits made by a caller land in this same array.
        /// </summary>
        private DeviceSet[] deviceSets;
        /// <summary>
        /// When true, SetUserSettingsForWireless applies the GUI states to the devices right away,
        /// and may also swap which profile of the pair is active.
        /// </summary>
        private bool _switchDevicesNow;
        /// <summary>
        /// Mirrors the ConfirmationDialog attribute of the A profile; SetUserSettingsForWireless
        /// writes it back as YES or NO.
        /// </summary>
        private bool _askUserBeforeSwitchingDevices;
        /// <summary>
        /// When true, SetUserSettingsForWireless also rewrites the B profile, setting each listed
        /// device to enabled.
        /// </summary>
        private bool _updateOnProfile;
        /// <summary>
        /// True when at least one device has a Status other than DisabledInBios or
        /// DisabledInSwitch; recomputed from fresh statuses by SetUserSettingsForWireless.
        /// </summary>
        private bool _switchDevicesNowAvailable;
        #endregion

        /// <summary>
        /// Backing delegate for SetEvent, raised only from comAdapter_COMAdapterGeneralEvent.
        /// </summary>
        private WirelessSet.SetEventHandler _setEvent;
        /// <summary>
        /// Guards setEventChannelState against registering twice and gates event forwarding;
        /// exposed through the explicit IEventChannel property below.
        /// </summary>
        private bool EventChannelOpenedState;

        #region properties
        public bool SwitchDevicesNowAvailable {
            get { return _switchDevicesNowAvailable; }
            set { this._switchDevicesNowAvailable = value; }
        }

        public bool UpdateOnProfile {
            get { return _updateOnProfile; }
            set { this._updateOnProfile = value; }
        }

        public bool SwitchDevicesNow {
            get { return _switchDevicesNow; }
            set { this._switchDevicesNow = value; }
        }

        public bool AskUserBeforeSwitchingDevices {
            get { return _askUserBeforeSwitchingDevices; }
            set { this._askUserBeforeSwitchingDevices = value; }
        }
        #endregion

        /// <summary>
        /// Both accessors lock on the instance, so subscribers added or removed from different
        /// threads do not overwrite each other's change to _setEvent.
        /// </summary>
        public event WirelessSet.SetEventHandler SetEvent {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { _setEvent += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { _setEvent -= value; }
        }

        #region Methods
        /// <summary>
        /// The profile pair is checked and created first, because InitializeDeviceList reads the A
        /// profile's Status values and confirmation attribute. A failed profile setup is only
        /// logged, and construction goes on.
        /// </summary>
        public WirelessSet(COMAdapter comAdapterOfSet, string classOfSet) {
            _comAdapterOfSet = comAdapterOfSet;
            _classOfSet = classOfSet;
            _askUserBeforeSwitchingDevices = false;
            _switchDevicesNow = false;
            _updateOnProfile = false;
            _switchDevicesNowAvailable = false;

            if (!InitializeWirelessProfiles()) {
                LogManager.Error(this, "Initialization of wireless profiles failed!");
            }
            else {
                LogManager.Debug(this, "Sucessfully initialized the wireless profiles.");
            }

            InitializeDeviceList();
        }

        ///////////////////////////////////////////////////////////////////////
        // Inherited Methods
        ///////////////////////////////////////////////////////////////////////
        public string getSetName() {
            return "WirelessSet";
        }

        /// <summary>
        /// Exposes no set methods; callers receive an empty array, not null.
        /// </summary>
        public string[] getSetMethods() {
            string[] setMethods = new String[0];
            return setMethods;
        }
        ///////////////////////////////////////////////////////////////////////
        // Other Methods
        ///////////////////////////////////////////////////////////////////////

        public void InitializeDeviceList() {
            // Rebuilds the cached list with room for 32 devices, filled in adapter order and
            // trimmed to the count actually filled. For example, three devices give an array of
            // length 3.
            deviceSets = new DeviceSet[32];
            String status;
            String caption;
            int statusGUI;
            int counter = 0;
            string profileStatus;
            string[] deviceNames = _comAdapterOfSet.getAllDevicesOfClass(_classOfSet);

            for (int i = 0; i < deviceNames.Length; i++) {
                caption = _comAdapterOfSet.getPropertyValueByName(deviceNames[i], CAPTION_PROPERTY);
                status = _comAdapterOfSet.getPropertyValueByName(deviceNames[i], STATUS_PROPERTY);
                // This only ever sets the flag; it is never cleared here, so a true from the
                // constructor's defaults or an earlier call stays true.
                if (status != STATUS_VALUE_DISABLED_IN_BIOS &&
                    status != STATUS_VALUE_DISABLED_IN_SWITCH) {
                        _switchDevicesNowAvailable = true;
                }

                // The GUI state comes from the A profile's stored Status, not from the live device
                // Status read above. EnabledInAp maps to eOn, DisabledInAp maps to eOff, and
                // NoAction, any other value or a missing entry map to eNoAction.
                profileStatus = _comAdapterOfSet.getPropertyValueByPropertyNameOfEventProfile(WIRELESS_PROFILE_NAME_OFF, deviceNames[i], STATUS_PROPERTY);
                switch (profileStatus) {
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
                deviceSets[counter++] = new DeviceSet(deviceNames[i], status, caption, _classOfSet, statusGUI);
            }
            Array.Resize<DeviceSet>(ref deviceSets, counter);
            // Any value other than exactly YES, including an empty or missing attribute, leaves
            // the confirmation flag false.
            if (_comAdapterOfSet.getAttributeValueByAttributeNameOfEventProfile(WIRELESS_PROFILE_NAME_OFF, CONFIRMATION_DIALOG_ATTRIBUT) == CONFIRMATION_DIALOG_VALUE_YES) {
                _askUserBeforeSwitchingDevices = true;
            }
            else {
                _askUserBeforeSwitchingDevices = false;
            }
        }

        /// <summary>
        /// The same array instance is returned every time, so SetDefaultSettingsForWireless sees
        /// any StatusGUI a caller has already changed.
        /// </summary>
        public DeviceSet[] GetDeviceList() {
            return deviceSets;
        }


        bool IEventChannel.EventChannelOpenedState {
	        get {return this.EventChannelOpenedState;}
	        set {this.EventChannelOpenedState = value;}
        }

        /// <summary>
        /// When opening, returns true only if the channel was closed and every event of every
        /// device registered. Returns false if it was already open, if any registration failed, or
        /// if nothing was registered. Closing always returns true.
        /// </summary>
        public bool setEventChannelState(bool eventChannelOpened) {
            bool returnValue = false;
            string[] allDevicesOfClass;
            string[] allEventsOfOneDevice;
            int[] allEventsCookies;
            // Open events
            if (eventChannelOpened) {
                // Skipping registration when already open keeps events from being registered
                // twice; the call then reports false.
                if (!this.EventChannelOpenedState) {
                    // Register for all events of all devices
                    allDevicesOfClass = _comAdapterOfSet.getAllDevicesOfClass(_classOfSet);
                    for (int i = 0; i < allDevicesOfClass.Length; i++) {
                        allEventsOfOneDevice = _comAdapterOfSet.getAllEventsOfDevice(allDevicesOfClass[i]);
                        for (int j = 0; j < allEventsOfOneDevice.Length; j++) {
                            // Each device event is registered one by one; the first failure rolls
                            // back every registration made so far and ends the registration.
                            returnValue = _comAdapterOfSet.getRegisteredForEventOfDevice(allDevicesOfClass[i], allEventsOfOneDevice[j]);
                            // On the first failed registration every registration made so far is
                            // dropped. The result of that cleanup is discarded, and the channel
                            // keeps its closed state because this branch only runs while closed.
                            if (!returnValue) {
                                // Unregister all events that have been registerd so far!
                                returnValue = _comAdapterOfSet.getUnregisteredForAllEventsOfAllDevices();
                                returnValue = false;
                                LogManager.Warn(this, 
                                    "Event registration on device: " + allDevicesOfClass[i] + ", event: " + allEventsOfOneDevice[j] + " failed!");
                                return false;
                            }
                        }
                    }

                    // The handler is removed before it is attached, and close never detaches it,
                    // so repeated open/close cycles keep one handler.
                    _comAdapterOfSet.COMAdapterGeneralEvent -=
                        new COMAdapter.COMAdapterGeneralEventHandler(comAdapter_COMAdapterGeneralEvent);
                    // The handler is removed before it is attached, so it is attached once however
                    // often the channel is opened.
                    _comAdapterOfSet.COMAdapterGeneralEvent += 
                        new COMAdapter.COMAdapterGeneralEventHandler(comAdapter_COMAdapterGeneralEvent);
                    // returnValue holds the last registration result. With no devices, or devices
                    // without events, it keeps its initial false and the channel stays marked
                    // closed even though the handler is attached.
                    if (returnValue) {//all events were registered successfully
                        this.EventChannelOpenedState = true;
                    }
                    else {
                        this.EventChannelOpenedState = false;
                    }
                }// if channel is opened
                else {//Event channels have been already opened
                    returnValue = false;
                }// if channel is opened else
            }
            else {
                // Every known event cookie is unregistered. Each result overwrites the last and
                // none stops the loop, so the channel is marked closed and true is returned
                // whatever the adapter reports.
                allEventsCookies = _comAdapterOfSet.getAllEventCookies();
                for (int i = 0; i < allEventsCookies.Length; i++) {
                    returnValue = _comAdapterOfSet.getUnregisteredForEventOfDeviceByEventCookie(
                        allEventsCookies[i]);
                }
                this.EventChannelOpenedState = false;    
                returnValue = true;
            }
            return returnValue;
        }



        /// <summary>
        /// Stays attached after the channel closes, so the open-state check is what stops
        /// forwarding. Events with an empty device or event name are logged and dropped. A null
        /// value is forwarded as String.Empty, and any other value is cast to string.
        /// </summary>
        private void comAdapter_COMAdapterGeneralEvent(string nameOfDevice, string nameOfEvent, object valueOfEvent, int cookieOfEvent) {
            if (this.EventChannelOpenedState) {
                if ((String.IsNullOrEmpty(nameOfDevice)) || (String.IsNullOrEmpty(nameOfEvent))) {
                    LogManager.Warn(this, "Received an illegal event from the COM-adapter that will not be bubbled as an wireless event!");
                }
                else {
                    if (valueOfEvent == null) {
                        _setEvent(this, new ProcessLayerEventArgs(nameOfDevice, nameOfEvent, String.Empty));
                    }
                    else {
                        _setEvent(this, new ProcessLayerEventArgs(nameOfDevice, nameOfEvent, (String)valueOfEvent));
                    }
                    LogManager.Debug(this, "Wireless Event; Device: " + nameOfDevice + " Event: " + nameOfEvent + " Value: " + valueOfEvent + " Cookie: " + cookieOfEvent);
                }
            }
        }
          
        /// <summary>
        /// Resets every cached device to eNoAction and writes YES into the A profile's
        /// ConfirmationDialog. It then forces ask-first on and switch-now off and runs
        /// SetUserSettingsForWireless on the cached list. With all devices at eNoAction the profile
        /// writes get empty arrays and no device is switched; the statuses are only refreshed. If
        /// the first attribute write fails, the flags stay unchanged and false is returned.
        /// </summary>
        public bool SetDefaultSettingsForWireless() {
            bool hasPassed = false;
            DeviceSet[] cachedDeviceSets = GetDeviceList();
            for (int i = 0; i < cachedDeviceSets.Length; i++) {
                cachedDeviceSets[i].StatusGUI = (int)DEVICE_VALUE_DEFAULT;
            }
            // Switch devices on button press
            hasPassed = _comAdapterOfSet.setAttributeValueByAttributeNameOfEventProfile(WIRELESS_PROFILE_NAME_OFF, CONFIRMATION_DIALOG_ATTRIBUT, CONFIRMATION_DIALOG_VALUE_YES);
            if (hasPassed) {
                _askUserBeforeSwitchingDevices = true;
                _switchDevicesNow = false;
                hasPassed = SetUserSettingsForWireless(cachedDeviceSets);
            }
            else {
                LogManager.Error(this, "Error on switching confirmation dialog attribut!");
            }
            return hasPassed;
        }

        /// <summary>
        /// Runs in stages: it builds the profile arrays, writes the A profile, optionally writes
        /// the B profile, then writes the confirmation attribute. After that it either switches the
        /// devices or refreshes their cached statuses. A failed profile write does not stop the
        /// other profile write, but it skips the confirmation write and the switching or refresh. A
        /// false result can therefore leave the profiles partly updated.
        /// </summary>
        public bool SetUserSettingsForWireless(DeviceSet[] deviceSets) {
            bool hasPassed = true;
            string[] devices = new String[MAX_ARRAY_SIZE];
            string[] properties = new String[MAX_ARRAY_SIZE];
            string[] propertyValues = new String[MAX_ARRAY_SIZE];
            bool deviceSwitched;
            int counter = 0;
            // Cleared up front and set again only from statuses re-read below, so it stays false
            // whenever an earlier stage fails.
            _switchDevicesNowAvailable = false;

            // Create scheme to supply COM-Adapter with new properties and values to the wireless profile
            for (int i = 0; i < deviceSets.Length; i++) {
                // Only devices with an on or off state go into the profile arrays. For example,
                // devices set to eOn, eNoAction and eOff give counter 2, devices [first, third]
                // and values [EnabledInAp, DisabledInAp]; the eNoAction device is left out of the
                // profile write.
                switch (deviceSets[i].StatusGUI) {
                    case (int)eDeviceState.eOn:
                        devices[counter] = deviceSets[i].Id;
                        properties[counter] = STATUS_PROPERTY;
                        propertyValues[counter++] = STATUS_VALUE_ENABLED;
                        break;
                    case (int)eDeviceState.eOff:
                        devices[counter] = deviceSets[i].Id;
                        properties[counter] = STATUS_PROPERTY;
                        propertyValues[counter++] = STATUS_VALUE_DISABLED;
                        break;
                    case (int)eDeviceState.eNoAction:
                        break;
                    default:
                        break;
                }//switch GUI-status
            }// for all devices
            Array.Resize<String>(ref devices, counter);
            Array.Resize<String>(ref properties, counter);
            Array.Resize<String>(ref propertyValues, counter);

            if (!_comAdapterOfSet.setPropertiesOfEventProfile(WIRELESS_PROFILE_NAME_OFF, devices, properties, propertyValues)) {
                LogManager.Error(this, "Setting profile: "+WIRELESS_PROFILE_NAME_OFF+" properties failed!");
                hasPassed = false;
            }

            // propertyValues is reused after the A profile has been written. Every entry becomes
            // EnabledInAp, so [EnabledInAp, DisabledInAp] turns into [EnabledInAp, EnabledInAp],
            // and the B profile gets the same devices and properties as the A profile.
            if (_updateOnProfile) {
                counter = 0;
                while (counter < propertyValues.Length) {
                    propertyValues[counter] = STATUS_VALUE_ENABLED;
                    counter++;
                }
                if (!_comAdapterOfSet.setPropertiesOfEventProfile(WIRELESS_PROFILE_NAME_ON, devices, properties, propertyValues)) {
                    LogManager.Error(this, "Setting profile: " + WIRELESS_PROFILE_NAME_ON + " properties failed!");
                    hasPassed = false;
                }
            }
            

            if (hasPassed) {
                if (_askUserBeforeSwitchingDevices) {
                    // The local helper rewrites the profile's whole attribute set. It returns
                    // false if ConfirmationDialog is not among the profile's attributes, and that
                    // skips the switching or refresh stage.
                    hasPassed = SetAttributeValueByAttributeNameOfEventProfile(WIRELESS_PROFILE_NAME_OFF, CONFIRMATION_DIALOG_ATTRIBUT, CONFIRMATION_DIALOG_VALUE_YES);
                }
                else {
                    hasPassed = SetAttributeValueByAttributeNameOfEventProfile(WIRELESS_PROFILE_NAME_OFF, CONFIRMATION_DIALOG_ATTRIBUT, CONFIRMATION_DIALOG_VALUE_NO);
                }
            }

            // Switch devices if needed 
            if (hasPassed) {
                if (_switchDevicesNow) {
                    // The disabled check below only logs a warning; the switch is still attempted.
                    // A StatusGUI outside the three known states leaves deviceSwitched false and
                    // counts as a failure. The loop stops at the first failing device, so later
                    // devices are neither switched nor refreshed.
                    for (int i = 0; i < deviceSets.Length; i++) {
                        deviceSwitched = false;
                        switch (deviceSets[i].StatusGUI) {
                            case (int)eDeviceState.eOn:
                                // Check if device can be switched, print out warning if not
                                if (IsDeviceDisabled(deviceSets[i].Id)) {
                                    LogManager.Warn(this, "Device is disabled in switch or bios.");
                                }
                                deviceSwitched = _comAdapterOfSet.setPropertyValueByName(deviceSets[i].Id, STATUS_PROPERTY, STATUS_VALUE_ENABLED);
                                break;
                            case (int)eDeviceState.eOff:
                                // Check if device can be switched, print out warning if not
                                if (IsDeviceDisabled(deviceSets[i].Id)) {
                                    LogManager.Warn(this, "Device is disabled in switch or bios.");
                                }
                                deviceSwitched = _comAdapterOfSet.setPropertyValueByName(deviceSets[i].Id, STATUS_PROPERTY, STATUS_VALUE_DISABLED);
                                break;
                            case (int)eDeviceState.eNoAction:
                                deviceSwitched = true;
                                break;
                            default:
                                break;
                        }
                        if (!deviceSwitched) {
                            LogManager.Warn(this, "The device: " + deviceSets[i].Id + " could not be switched!");
                            hasPassed = false;
                            break;
                        }
                        else {
                            LogManager.Debug(this, "The device: " + deviceSets[i].Id + " has been switched!");
                            // The Status is read back after the switch so the cached value shows
                            // what the device reports, not what was requested.
                            deviceSets[i].Status = _comAdapterOfSet.getPropertyValueByName(deviceSets[i].Id, STATUS_PROPERTY);
                            if (deviceSets[i].Status != STATUS_VALUE_DISABLED_IN_BIOS &&
                                deviceSets[i].Status != STATUS_VALUE_DISABLED_IN_SWITCH) {
                                    _switchDevicesNowAvailable = true;
                            }
                        }
                    }

                    // Runs after the loop even when it stopped at a failed device. If the B
                    // profile is already active, nothing changes. Otherwise A is deactivated and B
                    // is activated, and a failure here is only logged and does not change the
                    // result.
                    if (IsConfiguredForProfileSwitching()) {
                        LogManager.Debug(this, "Button is configured for profile switching.");
                        if (GetProfileActiveState(WIRELESS_PROFILE_NAME_ON)) {
                            LogManager.Debug(this, "Currently we are running in wireless-reduced-mode and will not make any changes in the profiles");
                        }
                        else {
                            LogManager.Debug(this, "Currently we are running in normal-mode");
                            bool profileDeactivated = SetProfileActiveState(WIRELESS_PROFILE_NAME_OFF, false);
                            bool profileActivated = SetProfileActiveState(WIRELESS_PROFILE_NAME_ON, true);
                            if (!profileDeactivated || !profileActivated) {
                                LogManager.Error(this, "Wireless profiles could not be switched!");
                            }
                            else {
                                LogManager.Debug(this, "Wireless profiles have been switched.");
                            }
                        }
                    }
                    else {
                        LogManager.Debug(this, "Wireless profile has not been activated, button is not configured for profile switching!");
                    }
                }// if switch devices now
                else {
                    // Without switching, the cached Status and SwitchDevicesNowAvailable are only
                    // refreshed from the live device values.
                    for (int i = 0; i < deviceSets.Length; i++) {
                        deviceSets[i].Status = _comAdapterOfSet.getPropertyValueByName(deviceSets[i].Id, STATUS_PROPERTY);
                        if (deviceSets[i].Status != STATUS_VALUE_DISABLED_IN_BIOS &&
                            deviceSets[i].Status != STATUS_VALUE_DISABLED_IN_SWITCH) {
                                _switchDevicesNowAvailable = true;
                        }
                    }
                }
            }
            return hasPassed;
        }

        // Private methods
        #region Profile Methods
        private bool InitializeWirelessProfiles() {
            // If both profiles exist, nothing is changed. If only one exists, it is deleted and a
            // fresh pair is created. For example, with only A present, A is deleted and both are
            // recreated. A failed deletion is logged, but creation is still attempted, and any
            // failure makes the result false.
            bool hasPassed = true;
            string[] allEventProfiles = _comAdapterOfSet.getAllEventProfiles();
            // Check if both profiles exist, if not create a new pair of profiles:
            if ((!Array.Exists(allEventProfiles, HasProfileWirelessOn)) || 
                (!Array.Exists(allEventProfiles, HasProfileWirelessOff))) {
                    // Delete any event profile if it still exists
                    if (Array.Exists(allEventProfiles, HasProfileWirelessOn)) {
                        if (!_comAdapterOfSet.deleteEventProfileByName(WIRELESS_PROFILE_NAME_ON)) {
                            LogManager.Error(this, "Deletion of an incomplete wireless profile pair failed!");
                            hasPassed = false;
                        }
                        else {
                            LogManager.Debug(this, "Sucessfully deleted an incomplete wireless profile pair!");
                        }
                    }
                    if (Array.Exists(allEventProfiles, HasProfileWirelessOff)) {
                        if (!_comAdapterOfSet.deleteEventProfileByName(WIRELESS_PROFILE_NAME_OFF)) {
                            LogManager.Error(this, "Deletion of an incomplete wireless profile pair failed!");
                            hasPassed = false;
                        }
                        else {
                            LogManager.Debug(this, "Sucessfully deleted an incomplete wireless profile pair!");
                        }
                    }
                    if (!CreateProfileWirelessPair()) {
                        LogManager.Error(this, "Creation of a default wireless profile pair failed!");
                        hasPassed = false;
                    }
                    else {
                        LogManager.Debug(this, "Sucessfully created a default wireless profile pair.");
                    }
            }
            return hasPassed;
        }

        /// <summary>
        /// Predicate for Array.Exists that matches the profile name exactly and with case.
        /// </summary>
        private bool HasProfileWirelessOn(string profile) {
            if (profile == WIRELESS_PROFILE_NAME_ON) {
                return true;
            }
            else {
                return false;
            }
        }

        private bool HasProfileWirelessOff(string profile) {
            if (profile == WIRELESS_PROFILE_NAME_OFF) {
                return true;
            }
            else {
                return false;
            }
        }

        /// <summary>
        /// All six steps run even when an earlier one fails, and each result is stored. True comes
        /// back only when every step passed. Both profiles are created inactive in the WIRELESS
        /// group, with every device set to EnabledInAp. A asks for confirmation with toggle index
        /// 1; B does not, with toggle index 2.
        /// </summary>
        private bool CreateProfileWirelessPair() {
            bool[] hasPassed  = new bool[6];
            int counter;
            string[] allDevicesOfClass;
            string[] properties;
            string[] propertyValues;
            // Try to create a new profile
            hasPassed[0] = _comAdapterOfSet.createEventProfile(WIRELESS_PROFILE_NAME_OFF, BTN5_DEVICE, EVENT_VALUE_PRESSED, ACTIONTYPE_VALUE_SET);
            if (!hasPassed[0]) {
                LogManager.Error(this, "Creating profile: " + WIRELESS_PROFILE_NAME_OFF + " failed!");
            }
            else {
                LogManager.Debug(this, "Creating profile: " + WIRELESS_PROFILE_NAME_OFF + " sucessfull!");
            }
            // Setting attributes of new profile
            hasPassed[1] = _comAdapterOfSet.setAttributesOfEventProfile(
                WIRELESS_PROFILE_NAME_OFF,
                new string[] { CONFIRMATION_DIALOG_ATTRIBUT, GROUP_ATTRIBUT, ISACTIVE_ATTRIBUT, TOGGLE_GROUP_INDEX_ATTRIBUT },    
                new string[] { CONFIRMATION_DIALOG_VALUE_YES, GROUP_VALUE_WIRELESS, ISACTIVE_VALUE_NO, TOGGLE_GROUP_INDEX_VALUE1 });
            if (!hasPassed[1]) {
                LogManager.Error(this, "Setting attributes of profile: " + WIRELESS_PROFILE_NAME_OFF + " failed!");
            }
            else {
                LogManager.Debug(this, "Setting attributes of profile: " + WIRELESS_PROFILE_NAME_OFF + " sucessfull!");
            }

            // Setting properties of new profile
            allDevicesOfClass = _comAdapterOfSet.getAllDevicesOfClass(_classOfSet);
            properties = new string[MAX_ARRAY_SIZE];
            propertyValues = new string[MAX_ARRAY_SIZE];
            for (counter = 0; counter < allDevicesOfClass.Length; counter++) {
                properties[counter] = STATUS_PROPERTY;
                propertyValues[counter] = STATUS_VALUE_ENABLED;
            }
            Array.Resize<string>(ref properties, counter);
            Array.Resize<string>(ref propertyValues, counter);
            hasPassed[2] = _comAdapterOfSet.setPropertiesOfEventProfile(WIRELESS_PROFILE_NAME_OFF, allDevicesOfClass, properties, propertyValues);
            if (!hasPassed[2]) {
                LogManager.Error(this, "Setting properties of profile: " + WIRELESS_PROFILE_NAME_OFF + " failed!");
            }
            else {
                LogManager.Debug(this, "Setting properties of profile: " + WIRELESS_PROFILE_NAME_OFF + " sucessfull!");
            }

            // Create ON profile for profile switching
            hasPassed[3] = _comAdapterOfSet.createEventProfile(WIRELESS_PROFILE_NAME_ON, BTN5_DEVICE, EVENT_VALUE_PRESSED, ACTIONTYPE_VALUE_SET);
            if (!hasPassed[3]) {
                LogManager.Error(this, "Creating profile: " + WIRELESS_PROFILE_NAME_ON + " failed!");
            }
            else {
                LogManager.Debug(this, "Creating profile: " + WIRELESS_PROFILE_NAME_ON + " sucessfull!");
            }
            // Setting attributes of new profile
            hasPassed[4] = _comAdapterOfSet.setAttributesOfEventProfile(
                WIRELESS_PROFILE_NAME_ON,
                new string[] { CONFIRMATION_DIALOG_ATTRIBUT, GROUP_ATTRIBUT, ISACTIVE_ATTRIBUT, TOGGLE_GROUP_INDEX_ATTRIBUT },
                new string[] { CONFIRMATION_DIALOG_VALUE_NO, GROUP_VALUE_WIRELESS, ISACTIVE_VALUE_NO, TOGGLE_GROUP_INDEX_VALUE2 });
            if (!hasPassed[4]) {
                LogManager.Error(this, "Setting attributes of profile: " + WIRELESS_PROFILE_NAME_ON + " failed!");
            }
            else {
                LogManager.Debug(this, "Setting attributes of profile: " + WIRELESS_PROFILE_NAME_ON + " sucessfull!");
            }

            // Setting properties of new profile
            allDevicesOfClass = _comAdapterOfSet.getAllDevicesOfClass(_classOfSet);
            properties = new string[MAX_ARRAY_SIZE];
            propertyValues = new string[MAX_ARRAY_SIZE];
            for (counter = 0; counter < allDevicesOfClass.Length; counter++) {
                properties[counter] = STATUS_PROPERTY;
                // Default ON is set on device enabled
                propertyValues[counter] = STATUS_VALUE_ENABLED;
            }
            Array.Resize<string>(ref properties, counter);
            Array.Resize<string>(ref propertyValues, counter);
            hasPassed[5] = _comAdapterOfSet.setPropertiesOfEventProfile(WIRELESS_PROFILE_NAME_ON, allDevicesOfClass, properties, propertyValues);
            if (!hasPassed[5]) {
                LogManager.Error(this, "Setting properties of profile: " + WIRELESS_PROFILE_NAME_ON + " failed!");
            }
            else {
                LogManager.Debug(this, "Setting properties of profile: " + WIRELESS_PROFILE_NAME_ON + " sucessfull!");
            }

            // Check return values: Did all methods pass?
            for (counter = 0; counter < 6; counter++) {
                if (!hasPassed[counter]) {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Reads the profile's full attribute names and values and replaces the first value whose
        /// name matches. The whole set is written back, so the other attributes keep their values,
        /// as long as the adapter returns names and values in the same order. If the name is not
        /// found, nothing is written and false is returned.
        /// </summary>
        private bool SetAttributeValueByAttributeNameOfEventProfile(string profile, string attribute, string value) {
            string[] allAtributeNames = _comAdapterOfSet.getAllAttributeNamesOfEventProfile(profile);
            string[] allAtributeValues = _comAdapterOfSet.getAllAttributeValuesOfEventProfile(profile);
            bool hasPassed = false;

            // Get new profile attributes
            for (int i = 0; i < allAtributeNames.Length; i++) {
                if (allAtributeNames[i] == attribute) {
                    allAtributeValues[i] = value;
                    hasPassed = true;
                    break;
                }
            }
            // Update event profile attributes only if the attribute has been found
            if (hasPassed == true) {
                hasPassed = _comAdapterOfSet.setAttributesOfEventProfile(profile, allAtributeNames, allAtributeValues);
            }
            return hasPassed;
        }

        /// <summary>
        /// Writes only the IsActive attribute, as YES or NO, through a one-element attribute list.
        /// </summary>
        private bool SetProfileActiveState(string nameOfProfile, bool stateOfProfile) {
            bool hasPassed = false;
            if (stateOfProfile) {
                hasPassed = _comAdapterOfSet.setAttributesOfEventProfile(
                    nameOfProfile,
                    new string[] { ISACTIVE_ATTRIBUT },
                    new string[] { ISACTIVE_VALUE_YES });
            }
            else {
                hasPassed = _comAdapterOfSet.setAttributesOfEventProfile(
                    nameOfProfile,
                    new string[] { ISACTIVE_ATTRIBUT },
                    new string[] { ISACTIVE_VALUE_NO });
            }
            return hasPassed;
        }

        /// <summary>
        /// Only an exact NO counts as inactive; an empty or missing value, or any other text, is
        /// reported as active.
        /// </summary>
        private bool GetProfileActiveState(string nameOfProfile) {
            bool isActive = false;
            if (_comAdapterOfSet.getAttributeValueByAttributeNameOfEventProfile(nameOfProfile, ISACTIVE_ATTRIBUT) == ISACTIVE_VALUE_NO) {
                isActive = false;
            }
            else {
                isActive = true;
            }
            return isActive;
        }
        #endregion profile methods

        /// <summary>
        /// NotPresent counts as disabled here as well, whereas the SwitchDevicesNowAvailable checks
        /// look only at the BIOS and switch values.
        /// </summary>
        private bool IsDeviceDisabled(string device) {
            bool isDisabled = false;
            string status = _comAdapterOfSet.getPropertyValueByName(device, STATUS_PROPERTY);
            if (status == STATUS_VALUE_DISABLED_IN_BIOS ||
                status == STATUS_VALUE_DISABLED_IN_SWITCH ||
                status == STATUS_VALUE_NOTPRESENT) {
                    isDisabled = true;
            }
            else {
                isDisabled = false;
            }
            return isDisabled;
        }

        /// <summary>
        /// This method checks if the button 5 profile is configured for profile switching.
        ///</summary>
        private bool IsConfiguredForProfileSwitching() {
            bool isConfigured;
            // The Info value is read as comma-separated fields with the mode first. It is empty
            // while the button profile has never been configured, which means no switching.
            string metaInfo = _comAdapterOfSet.getAttributeValueByAttributeNameOfEventProfile(BTN5_PROFILE_NAME, INFO_ATTRIBUT);
            // Splitting an empty string gives one empty field, so index 0 always exists. The empty
            // check then short-circuits before Int32.Parse. A non-empty first field is parsed and
            // compared with the ProfileActive button mode.
            string[] metaInfoFields = metaInfo.Split(',');
            if (metaInfoFields[METAINFO_MODE_INDEX] != INFO_VALUE_EMPTY && Int32.Parse(metaInfoFields[METAINFO_MODE_INDEX]) == (int)eButtonMode.ProfileActive) {
                isConfigured = true;
            }
            else {
                isConfigured = false;
            }
            return isConfigured;
        }
        #endregion methods

        /// <summary>
        /// Signature of SetEvent: the sender is this WirelessSet, and the arguments carry the
        /// device name, the event name and the value as a string, empty when the adapter sent none.
        /// </summary>
        public delegate void SetEventHandler(object sender, ProcessLayerEventArgs processLayerEvent);


    } // class
} // namespace
