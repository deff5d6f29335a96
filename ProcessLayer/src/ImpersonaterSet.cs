/*
 * Connects a COMAdapter to the process layer in two ways: it lists the devices of one device class
 * with their caption and status, and it passes selected COM device events on as SetEvent
 * notifications. Callers open the event channel with setEventChannelState(true), which registers a
 * fixed set of events across four device classes and then subscribes to the adapter's general
 * event; setEventChannelState(false) unregisters by cookie. The private EventChannelOpenedState
 * flag is the shared state: it blocks a second registration and decides in
 * comAdapter_COMAdapterGeneralEvent whether events are forwarded or dropped. The class given to
 * the constructor affects only GetDeviceList.
 */
using System;
using System.Collections.Generic;
using de.mirinia.quaberen.mobile.silverline2.presentation.gui.com_adapter;
using de.mirinia.quaberen.mobile.silverline2.presentation.Diagnostics;
using System.Runtime.CompilerServices;

namespace de.mirinia.quaberen.mobile.silverline2.presentation.gui.process_layer
{
    /// <summary>
    /// Implements ISet with a fixed name and an empty method list, and IEventChannel through the
    /// explicit EventChannelOpenedState property.
    /// </summary>
    public class ImpersonaterSet : ISet, IEventChannel
    {
        // local statics
        private const string CAPTION_PROPERTY = "Caption";
        private const string STATUS_PROPERTY = "Status";

        // device statics
        private const string LAN_DEVICE = "LAN 1";
        private const string MODEM_DEVICE = "Modem 1";
        private const string FIREWIRE_DEVICE = "Fire Wire 1";
        private const string WEBCAM_DEVICE = "WebCam 1";
        private const string PCCARD_DEVICE = "PCMCIA Slot 1";
        private const string CDDVD_DEVICE = "DriveBay 1";
        private const string MONITOR_DEVICE = "Monitor 1";
        private const string MONITOR_DEVICE1 = "Monitor 1";
        private const string MONITOR_DEVICE2 = "Monitor 2";
        private const string WLAN_DEVICE = "WLAN 1";
        private const string BLUETOOTH_DEVICE = "Bluetooth 1";
        private const string UMTS_DEVICE = "UMTS 1";

        // COM device list class statics
        private const string CLASS_WIRELESS = "WIRELESS";
        private const string CLASS_DRIVEBAY = "DRIVE_BAY";
        private const string CLASS_WIRED = "WIRED";
        private const string CLASS_PCMCIA = "PCMCIA_SLOT";
        private const string CLASS_IMAGING = "IMAGING_DEVICE";
        private const string CLASS_MONITOR = "MONITOR";
        private const string CLASS_SHOCKSENSOR = "SHOCK_SENSOR";
        private const string CLASS_POINTINGDEVICE = "POINTING_DEVICE";
        private const string CLASS_SYSTEM = "SYSTEM";

        // event statics
        private const string EVENT_FREEFALL_DETECTED = "FreeFallDetected";
        private const string EVENT_HARDDISC_PARKED = "HarddiscParked";
        private const string EVENT_HARDDISC_RECOVERED = "HarddiscRecovered";
        private const string EVENT_DEVICES_MODESWITCH_FAILED = "DevicesModeswitchFailed";
        private const string EVENT_DEVICES_SWITCHED_TO_ENERGY_SAVING_MODE = "DevicesSwitchedToEnergySavingMode";
        private const string EVENT_SWITCHED_TO_ENERGY_SAVING_MODE = "SwitchedToEnergySavingMode";
        private const string EVENT_SWITCHED_ON = "SwitchedOn";
        private const string EVENT_SWITCHED_OFF = "SwitchedOff";

        // local members
        private COMAdapter _comAdapterOfSet;
        /// <summary>
        /// Passed to getAllDevicesOfClass in GetDeviceList and stamped onto every returned
        /// DeviceSet; event registration ignores it and uses its own fixed classes.
        /// </summary>
        private string _classOfSet;

        #region Interface implementation of ISet
        /// <summary>
        /// The name is a literal and does not depend on _classOfSet, so every instance reports the
        /// same name.
        /// </summary>
        string ISet.getSetName()
        {
            return "ImpersonatorSet";
        }
        #endregion

        #region Interface implementation of ISet
        /// <summary>
        /// Returns a new empty array on each call, so this set advertises no callable methods.
        /// </summary>
        string[] ISet.getSetMethods()
        {
            string[] setMethods = new string[0];
            return setMethods;
        }
        #endregion

        /// <summary>
        /// processLayerEvent carries the device name, the event name and the event value as a
        /// string.
        /// </summary>
        public delegate void SetEventHandler(object sender, ProcessLayerEventArgs processLayerEvent);
        /// <summary>
        /// Raised from comAdapter_COMAdapterGeneralEvent once for each accepted COM event while the
        /// channel is open.
        /// </summary>
        public event SetEventHandler SetEvent;

        /// <summary>
        /// Only stores its arguments; no COM call is made until GetDeviceList or
        /// setEventChannelState runs.
        /// </summary>
        public ImpersonaterSet(COMAdapter comAdapterOfSet, string classOfSet)
        {
            LogManager.Debug(this, "Entering ctor of ImpersonaterSet with classOfSet: " + classOfSet);

            _comAdapterOfSet = comAdapterOfSet;
            _classOfSet = classOfSet;

            LogManager.Debug(this, "Leaving ctor of ImpersonaterSet ...");
        }

        /// <summary>
        /// Asks the adapter once for the device names of _classOfSet and then twice per device for
        /// Caption and Status, so n devices cost 2n+1 adapter calls. Entries are written into a
        /// 32-slot buffer that Array.Resize then trims to the device count, so 3 devices give a
        /// 3-element array and no devices give an empty one; the order follows the adapter's list.
        /// </summary>
        public DeviceSet[] GetDeviceList()
        {
            DeviceSet[] deviceList = new DeviceSet[32];

            // get all devives of the given class of set
            string[] devicesOfClass = _comAdapterOfSet.getAllDevicesOfClass(_classOfSet);

            string deviceCaption;
            string deviceState;

            // assign all devices of the class of set to the device list
            for (int i = 0; i < devicesOfClass.Length; i++)
            {
                deviceCaption = _comAdapterOfSet.getPropertyValueByName(devicesOfClass[i], CAPTION_PROPERTY);
                deviceState = _comAdapterOfSet.getPropertyValueByName(devicesOfClass[i], STATUS_PROPERTY);

                // DeviceSet takes the state before the caption, which is why the two values appear
                // in this order.
                deviceList[i] = new DeviceSet(devicesOfClass[i], deviceState, deviceCaption, _classOfSet);
            }

            // resize the array
            Array.Resize<DeviceSet>(ref deviceList, devicesOfClass.Length);

            return deviceList;
        }

        #region EventChannelStates
        /// <summary>
        /// Forwards to the private field of the same name, so setting it through IEventChannel
        /// changes the flag without registering or unregistering any COM event.
        /// </summary>
        bool IEventChannel.EventChannelOpenedState
        {
            get { return this.EventChannelOpenedState; }
            set { this.EventChannelOpenedState = value; }
        }

        /// <summary>
        /// Set to true by a successful open and reset by a close or by an open that ends without a
        /// successful registration; the event handler reads it to decide whether to forward.
        /// </summary>
        private bool EventChannelOpenedState;

        /// <summary>
        /// Opening goes through the classes in the order shock sensor, pointing device, imaging
        /// device, system, registering each listed event that each device reports and stopping at
        /// the first failure. The result is true for an open that set the flag and for any close;
        /// an open on an already open channel returns false without any COM call.
        /// </summary>
        public bool setEventChannelState(bool eventChannelOpened)
        {
            // Holds the result of the most recent registration attempt, which is what decides the
            // outcome after all four loops.
            bool successFullCOMRegistration = false;

            if (eventChannelOpened)
            {
                // set EventChannelOpenedState only if not already done
                if (!this.EventChannelOpenedState)
                {
                    // get all devices of class of set
                    string[] deviceNames = _comAdapterOfSet.getAllDevicesOfClass(CLASS_SHOCKSENSOR);

                    // get all events of each device
                    for (int i = 0; i < deviceNames.Length; i++)
                    {
                        string[] availableEvents = _comAdapterOfSet.getAllEventsOfDevice(deviceNames[i]);
                        for (int j = 0; j < availableEvents.Length; j++)
                        {
                            // only if valid and handled events found
                            if (availableEvents[j] == EVENT_FREEFALL_DETECTED ||
                                availableEvents[j] == EVENT_HARDDISC_PARKED ||
                                availableEvents[j] == EVENT_HARDDISC_RECOVERED)
                            {
                                // On a failed registration all events of all devices are dropped
                                // and the registration ends; later devices and classes are not
                                // registered.
                                successFullCOMRegistration = _comAdapterOfSet.getRegisteredForEventOfDevice(deviceNames[i],
                                                                                                            availableEvents[j]);
                                if (!successFullCOMRegistration)
                                {
                                    // The cleanup result is overwritten on the next line, so a
                                    // failed registration yields false whatever
                                    // getUnregisteredForAllEventsOfAllDevices returned.
                                    successFullCOMRegistration = _comAdapterOfSet.getUnregisteredForAllEventsOfAllDevices();
                                    successFullCOMRegistration = false;
                                    LogManager.Warn(this, "Event registration on device: " + deviceNames[i] + ", event: " + availableEvents[j] + " failed!");
                                    return false;
                                }
                                else
                                {
                                    LogManager.Debug(this, "Event registration on device: " + deviceNames[i] + ", event: " + availableEvents[j] + " sucessfull!");
                                }
                            }
                        }
                    }

                    // get all devices of class of set
                    deviceNames = _comAdapterOfSet.getAllDevicesOfClass(CLASS_POINTINGDEVICE);

                    // get all events of each device
                    for (int i = 0; i < deviceNames.Length; i++)
                    {
                        // Pointing devices, and the imaging devices below, accept the same three
                        // power events: switched to energy saving, switched off and switched on.
                        string[] availableEvents = _comAdapterOfSet.getAllEventsOfDevice(deviceNames[i]);
                        for (int j = 0; j < availableEvents.Length; j++)
                        {
                            // only if valid and handled events found
                            if (availableEvents[j] == EVENT_SWITCHED_TO_ENERGY_SAVING_MODE ||
                                availableEvents[j] == EVENT_SWITCHED_OFF ||
                                availableEvents[j] == EVENT_SWITCHED_ON)
                            {
                                successFullCOMRegistration = _comAdapterOfSet.getRegisteredForEventOfDevice(deviceNames[i],
                                                                                                            availableEvents[j]);
                                if (!successFullCOMRegistration)
                                {
                                    successFullCOMRegistration = _comAdapterOfSet.getUnregisteredForAllEventsOfAllDevices();
                                    successFullCOMRegistration = false;
                                    LogManager.Warn(this, "Event registration on device: " + deviceNames[i] + ", event: " + availableEvents[j] + " failed!");
                                    return false;
                                }
                                else
                                {
                                    LogManager.Debug(this, "Event registration on device: " + deviceNames[i] + ", event: " + availableEvents[j] + " sucessfull!");
                                }
                            }
                        }
                    }

                    // get all devices of class of set
                    deviceNames = _comAdapterOfSet.getAllDevicesOfClass(CLASS_IMAGING);

                    // get all events of each device
                    for (int i = 0; i < deviceNames.Length; i++)
                    {
                        string[] availableEvents = _comAdapterOfSet.getAllEventsOfDevice(deviceNames[i]);
                        for (int j = 0; j < availableEvents.Length; j++)
                        {
                            // only if valid and handled events found
                            if (availableEvents[j] == EVENT_SWITCHED_TO_ENERGY_SAVING_MODE ||
                                availableEvents[j] == EVENT_SWITCHED_OFF ||
                                availableEvents[j] == EVENT_SWITCHED_ON)
                            {
                                successFullCOMRegistration = _comAdapterOfSet.getRegisteredForEventOfDevice(deviceNames[i],
                                                                                                            availableEvents[j]);
                                if (!successFullCOMRegistration)
                                {
                                    successFullCOMRegistration = _comAdapterOfSet.getUnregisteredForAllEventsOfAllDevices();
                                    successFullCOMRegistration = false;
                                    LogManager.Warn(this, "Event registration on device: " + deviceNames[i] + ", event: " + availableEvents[j] + " failed!");
                                    return false;
                                }
                                else
                                {
                                    LogManager.Debug(this, "Event registration on device: " + deviceNames[i] + ", event: " + availableEvents[j] + " sucessfull!");
                                }
                            }
                        }
                    }

                    // get all devices of class of set
                    deviceNames = _comAdapterOfSet.getAllDevicesOfClass(CLASS_SYSTEM);

                    // get all events of each device
                    for (int i = 0; i < deviceNames.Length; i++)
                    {
                        // System devices are registered only for the mode-switch-failed and
                        // devices-switched-to-energy-saving events.
                        string[] availableEvents = _comAdapterOfSet.getAllEventsOfDevice(deviceNames[i]);
                        for (int j = 0; j < availableEvents.Length; j++)
                        {
                            // only if valid and handled events found
                            if (availableEvents[j] == EVENT_DEVICES_MODESWITCH_FAILED ||
                                availableEvents[j] == EVENT_DEVICES_SWITCHED_TO_ENERGY_SAVING_MODE)
                            {
                                successFullCOMRegistration = _comAdapterOfSet.getRegisteredForEventOfDevice(deviceNames[i],
                                                                                                            availableEvents[j]);
                                if (!successFullCOMRegistration)
                                {
                                    successFullCOMRegistration = _comAdapterOfSet.getUnregisteredForAllEventsOfAllDevices();
                                    successFullCOMRegistration = false;
                                    LogManager.Warn(this, "Event registration on device: " + deviceNames[i] + ", event: " + availableEvents[j] + " failed!");
                                    return false;
                                }
                                else
                                {
                                    LogManager.Debug(this, "Event registration on device: " + deviceNames[i] + ", event: " + availableEvents[j] + " sucessfull!");
                                }
                            }
                        }
                    }

                    // The handler is removed before it is added, and closing never removes it, so
                    // reopening after a close or a failed open keeps one handler.
                    _comAdapterOfSet.COMAdapterGeneralEvent -= new COMAdapter.COMAdapterGeneralEventHandler(comAdapter_COMAdapterGeneralEvent);
                    // Every failed registration returns before this point, so the handler is only
                    // attached after the loops run without a failure.
                    _comAdapterOfSet.COMAdapterGeneralEvent += new COMAdapter.COMAdapterGeneralEventHandler(comAdapter_COMAdapterGeneralEvent);

                    // Worked case: if a shock sensor registers two events and no other class
                    // reports a listed event, the flag is true from the last success and the
                    // channel opens; if no device in any class reports a listed event, it is still
                    // false from its initialisation, so the flag stays false even though the
                    // handler was attached.
                    if (successFullCOMRegistration)
                    {
                        EventChannelOpenedState = true;
                        LogManager.Debug(this, "All event channels have been opened.");
                    }
                    else
                    {
                        LogManager.Warn(this, "At least one device could not be registered for events!");

                        EventChannelOpenedState = false;
                    }
                }
                else
                {
                    // An open request on an open channel leaves the registrations untouched and
                    // reports false, the same value a failed open gives.
                    successFullCOMRegistration = false;
                }
            }
            else
            {
                // Each call's result overwrites the previous one and is then replaced by true
                // below, so a close reports true whatever the individual unregistrations returned.
                int[] eventCookies = _comAdapterOfSet.getAllEventCookies();
                for (int i = 0; i < eventCookies.Length; i++)
                {
                    successFullCOMRegistration = _comAdapterOfSet.getUnregisteredForEventOfDeviceByEventCookie(eventCookies[i]);
                }

                // The adapter handler stays subscribed after a close; clearing this flag is what
                // makes comAdapter_COMAdapterGeneralEvent ignore later events.
                EventChannelOpenedState = false;

                successFullCOMRegistration = true;
            }

            return successFullCOMRegistration;
        }

        /// <summary>
        /// Once subscribed, it receives every general event of the adapter, whatever the device
        /// class. Events with a null or empty device or event name are logged and dropped, and the
        /// cookie is used only in the debug log.
        /// </summary>
        private void comAdapter_COMAdapterGeneralEvent(string nameOfDevice, string nameOfEvent, object valueOfEvent, int cookieOfEvent)
        {
            if (EventChannelOpenedState)
            {
                if (String.IsNullOrEmpty(nameOfDevice)
                    || String.IsNullOrEmpty(nameOfEvent))
                {
                    LogManager.Warn(this, "Received an illegal event from the COM-adapter that will not be bubbled as an impersonater event!");
                    return;
                }
                else
                {
                    // A null value is forwarded as String.Empty; any other value must be a string,
                    // because the cast throws InvalidCastException otherwise. SetEvent is invoked
                    // without a null check, so it needs a subscriber by the time events arrive.
                    if (valueOfEvent == null)
                        SetEvent(this, new ProcessLayerEventArgs(nameOfDevice, nameOfEvent, String.Empty));
                    else
                        SetEvent(this, new ProcessLayerEventArgs(nameOfDevice, nameOfEvent, (string)valueOfEvent));

                    // Logged after SetEvent returns, so an exception thrown by a subscriber skips
                    // this line.
                    LogManager.Debug(this, "Impersonater Event; Device: " + nameOfDevice + " Event: " + nameOfEvent + " Value: " + valueOfEvent + " Cookie: " + cookieOfEvent);
                }
            }
        }
        #endregion
    }
}
