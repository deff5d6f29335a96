/*
 * Holds one device's id, raw status, caption, device class and GUI choice for display and editing.
 * Both constructors copy their arguments and set IsMonitor by comparing the id with "Monitor 1".
 * The short constructor defaults the GUI choice to no action, while the long one stores the
 * caller's value. Every property is a plain get/set with no checks.
 */
namespace de.mirinia.quaberen.mobile.silverline2.presentation.gui.process_layer {
    /// <summary>
    /// One device row for the GUI. StatusGUI holds 0 for disable, 1 for enable and 2 for no action;
    /// Status holds the raw device status string.
    /// </summary>
    public class DeviceSet {
        #region Constants
        // WLAN
        private const string STATUS_PROPERTY = "Status";
        /// <summary>
        /// These are the same status strings that WirelessSet compares against the Status property
        /// it reads from the adapter.
        /// </summary>
        private const string STATUS_VALUE_DISABLED = "DisabledInAp";
        private const string STATUS_VALUE_ENABLED = "EnabledInAp";
        private const string STATUS_VALUE_NOTPRESENT = "NotPresent";
        private const string STATUS_VALUE_TOGGLE = "TOGGLE";
        private const string STATUS_VALUE_DISABLED_IN_SWITCH = "DisabledInSwitch";
        private const string STATUS_VALUE_DISABLED_IN_BIOS = "DisabledInBios";
        private const string STATUS_VALUE_NOACTION = "NoAction";

        //Device classes
        private const string CLASS_WIRELESS = "WIRELESS";
        private const string CLASS_DRIVEBAY = "DRIVE_BAY";
        private const string CLASS_WIRED = "WIRED";
        private const string CLASS_PCMCIA = "PCMCIA_SLOT";
        private const string CLASS_IMAGING = "IMAGING_DEVICE";
        private const string CLASS_MONITOR = "MONITOR";
        /// <summary>
        /// The constructors compare the id with this value by exact, case-sensitive string
        /// equality.
        /// </summary>
        private const string MONITOR_DEVICE1 = "Monitor 1";
        private const string MONITOR_DEVICE2 = "Monitor 2";
        #endregion

        #region attributes
        private string _id;
        private string _status;
        private string _caption;
        private string _deviceClass;
        /// <summary>
        /// Stored as an int, so callers cast eDeviceState values to int when they read or write it.
        /// </summary>
        private int _statusGUI;
        private bool _isMonitor;
        #endregion

        #region properties
        /// <summary>
        /// IsMonitor is set from the id only at construction, so changing Id later through its
        /// setter leaves it as it was.
        /// </summary>
        public bool IsMonitor {
            get { return _isMonitor; }
            set { _isMonitor = value; }
        }

        /// <summary>
        /// WirelessSet reads this value when it builds the wireless profile entries, and it resets
        /// it to 2 when it restores the defaults.
        /// </summary>
        public int StatusGUI {
            get { return _statusGUI; }
            set { _statusGUI = value; }
        }
        public string Id {
            get { return _id; }
            set { _id = value; }
        }
        /// <summary>
        /// After WirelessSet saves settings, it replaces this value with the live status from the
        /// adapter.
        /// </summary>
        public string Status {
            get { return _status; }
            set { _status = value; }
        }
        public string Caption {
            get { return _caption; }
            set { _caption = value; }
        }
        public string DeviceClass {
            get { return _deviceClass; }
            set { _deviceClass = value; }
        }
        #endregion

        public DeviceSet(string id, string status, string caption, string deviceclass) {
            _id = id;
            _status = status;
            _caption = caption;
            _deviceClass = deviceclass;
            // Without an explicit choice the device defaults to 2, no action.
            _statusGUI = (int)eDeviceState.eNoAction;
            // Only "Monitor 1" counts as a monitor; "Monitor 2" does not.
            if (_id == MONITOR_DEVICE1) {
                _isMonitor = true;
            }
            else {
                _isMonitor = false;
            }
        }

        /// <summary>
        /// Takes the GUI choice as given; the value is not checked against the range 0 to 2.
        /// </summary>
        public DeviceSet(string id, string status, string caption, string deviceclass, int statusGUI) {
            _id = id;
            _status = status;
            _caption = caption;
            _deviceClass = deviceclass;
            _statusGUI = statusGUI;
            if (_id == MONITOR_DEVICE1) {
                _isMonitor = true;
            }
            else {
                _isMonitor = false;
            }
        }
    }
}
