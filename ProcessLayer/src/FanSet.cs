/*
 * Wraps one COMAdapter device class for the fan tool. It lists the class's devices with caption
 * and status, reads and writes a numeric Level property on the first device, and relays adapter
 * events upward. setEventChannelState opens the channel by registering every event of every device
 * and attaching comAdapter_COMAdapterGeneralEvent, and closes it by unregistering every cookie the
 * adapter reports. EventChannelOpenedState is the shared state: opening and closing set it,
 * IEventChannel exposes it, and the handler checks it before raising SetEvent. CurrentFanValue
 * caches the last level read or successfully written.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using de.mirinia.quaberen.mobile.silverline2.presentation.Diagnostics;
using de.mirinia.quaberen.mobile.silverline2.presentation.exceptions;
using de.mirinia.quaberen.mobile.silverline2.presentation.gui.com_adapter;

namespace de.mirinia.quaberen.mobile.silverline2.presentation.gui.process_layer {
    public class FanSet : ISet, IFanSet, IEventChannel {

        #region Constants
        /// <summary>
        /// Property names read from each device in GetDeviceList and passed to
        /// getPropertyValueByName as given.
        /// </summary>
        private const String CAPTION_PROPERTY = "Caption";
        private const String STATUS_PROPERTY = "Status";
        #endregion
        /// <summary>
        /// Every device query, property write and event registration of this set goes through this
        /// adapter; ProcessLayer hands in the instance it created for itself.
        /// </summary>
        private COMAdapter _comAdapterOfSet = null;
        /// <summary>
        /// Device class passed to getAllDevicesOfClass; every method re-queries the class instead
        /// of caching the device list.
        /// </summary>
        private String _classOfSet = null;
        /// <summary>
        /// Last level known to this instance; starts at 2 and is replaced only by a successful
        /// SetFanSettingValue or by any GetFanSettingValue call.
        /// </summary>
        private Int32 CurrentFanValue;
        
        public delegate void SetEventHandler(object sender, ProcessLayerEventArgs processLayerEvent);
        /// <summary>
        /// Raised by comAdapter_COMAdapterGeneralEvent with this set as sender, and only while
        /// EventChannelOpenedState is true.
        /// </summary>
        public event SetEventHandler SetEvent;

        // This flag is set to true when the event channel is opened
        private Boolean EventChannelOpenedState = false;

        /// <summary>
        /// Only stores the adapter and class; the device is first contacted by a later method call.
        /// </summary>
        public FanSet(COMAdapter comAdapterOfSet, String classOfSet) {
            _comAdapterOfSet = comAdapterOfSet;
            _classOfSet = classOfSet;
            CurrentFanValue = 2;
        }

        public String getSetName() {
            return "FanSet";
        }

        /// <summary>
        /// The fan set exposes no named set methods, so the returned array is always empty.
        /// </summary>
        public String[] getSetMethods() {
            String[] methodsOfSet = new String[] {};
            return methodsOfSet;
        }

        /// <summary>
        /// Builds one DeviceSet per device in the order getAllDevicesOfClass returns them, with two
        /// property reads per device for caption and status.
        /// </summary>
        public DeviceSet[] GetDeviceList() {
            // Maybe there will be up to a hightly unlikely number of 32 fans. This assumption might be false!
            DeviceSet[] deviceList = new DeviceSet[32];
            String caption, status;

            // With no devices the loop is skipped and the resize below yields an empty array, not
            // null.
            String[] allDevicesOfFanClass = _comAdapterOfSet.getAllDevicesOfClass(_classOfSet);
            for (Int32 i = 0; i < allDevicesOfFanClass.Length; i++) {
                caption = _comAdapterOfSet.getPropertyValueByName(allDevicesOfFanClass[i], CAPTION_PROPERTY);
                status = _comAdapterOfSet.getPropertyValueByName(allDevicesOfFanClass[i], STATUS_PROPERTY);
                deviceList[i] = new DeviceSet(allDevicesOfFanClass[i], status, caption, _classOfSet);
            }
            // Trims the array to the device count, e.g. 3 devices give a 3-element array with no
            // trailing nulls.
            Array.Resize(ref deviceList, allDevicesOfFanClass.Length);
            return deviceList;
        }

        #region Event Channel  
        /// <summary>
        /// Returns true when an open registered at least one event without failure, and on any
        /// close; opening while the flag is already true returns false and changes nothing.
        /// </summary>
        public bool setEventChannelState(Boolean eventChannelOpened)
        {
            Boolean wasSuccessful = false;
            String[] allDevicesOfFanClass;
            String[] allEventsOfDevice;

            if (eventChannelOpened == true)
            {
                if (EventChannelOpenedState == false)
                {
                    // open event channels
                    allDevicesOfFanClass = _comAdapterOfSet.getAllDevicesOfClass(_classOfSet);
                    // wasSuccessful ends as the result of the last registration, so with no
                    // devices or no events it stays false.
                    for (Int32 i = 0; i < allDevicesOfFanClass.Length; i++)
                    {
                        allEventsOfDevice = _comAdapterOfSet.getAllEventsOfDevice(allDevicesOfFanClass[i]);
                        for (Int32 j = 0; j < allEventsOfDevice.Length; j++)
                        {
                            // A single failed registration unregisters everything and ends the
                            // registration; the channel stays closed.
                            wasSuccessful = _comAdapterOfSet.getRegisteredForEventOfDevice(allDevicesOfFanClass[i], allEventsOfDevice[j]);
                            if (wasSuccessful == false)
                            {
                                wasSuccessful = _comAdapterOfSet.getUnregisteredForAllEventsOfAllDevices();
                                // The unregister result is discarded; the caller only learns that
                                // opening failed.
                                wasSuccessful = false;
                                return false;
                            }
                        }
                    }
                    // declare event Handler, once however often the channel is opened
                    _comAdapterOfSet.COMAdapterGeneralEvent -= new COMAdapter.COMAdapterGeneralEventHandler(comAdapter_COMAdapterGeneralEvent);
                    // Removing a handler that is not attached does nothing, so the first open
                    // attaches it once and later opens do not add a second copy.
                    _comAdapterOfSet.COMAdapterGeneralEvent += new COMAdapter.COMAdapterGeneralEventHandler(comAdapter_COMAdapterGeneralEvent);

                    // With zero registrations the handler is attached but the flag stays false, so
                    // incoming events are ignored.
                    if (wasSuccessful == true)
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
                    // Opening an already open channel is reported as failure without registering
                    // anything again.
                    wasSuccessful = false;
                }
            }
            else if (eventChannelOpened == false)
            {
                // Closing unregisters each cookie the adapter returns; the handler stays attached
                // and is silenced by the flag instead.
                Int32[] allEventCookies = _comAdapterOfSet.getAllEventCookies();
                for (Int32 i = 0; i < allEventCookies.Length; i++)
                {
                    // Each result overwrites the previous one and is then replaced by true, so
                    // individual unregister failures are not reported.
                    wasSuccessful = _comAdapterOfSet.getUnregisteredForEventOfDeviceByEventCookie(allEventCookies[i]);
                }
                EventChannelOpenedState = false;
                wasSuccessful = true;
            }
            return wasSuccessful;
        }

        /// <summary>
        /// Explicit interface property over the same field; setting it only flips the flag, with no
        /// registration or unregistration, yet it decides whether the handler relays events.
        /// </summary>
        bool IEventChannel.EventChannelOpenedState
        {
            get
            {
                return EventChannelOpenedState;
            }
            set
            {
                EventChannelOpenedState = value;
            }
        }


        /// <summary>
        /// This method is called whenever a event is recognized by the event channel
        /// </summary>
        /// <param name="nameOfDevice"></param>
        /// <param name="nameOfEvent"></param>
        /// <param name="valueOfEvent"></param>
        /// <param name="cookieOfEvent"></param>
        void comAdapter_COMAdapterGeneralEvent(String nameOfDevice,
                                               String nameOfEvent,
                                               Object valueOfEvent,
                                               Int32 cookieOfEvent)
        {
            // Events arriving while the flag is false are dropped silently, which covers the time
            // after a close because the handler is not detached.
            if (EventChannelOpenedState == true)
            {
                // This is no blu-ray test, test for illegal creation of event.
                if (String.IsNullOrEmpty(nameOfDevice) || String.IsNullOrEmpty(nameOfEvent))
                {
                    // An event with a missing device or event name is logged and not raised.
                    LogManager.Warn(this, "Received an illegal event from the COM-adapter that will not be bubbled as a fan event!");
                    return;
                }
                // transformation of data
                if (valueOfEvent == null)
                {
                    // bubling the event to upper layers
                    SetEvent(this, new ProcessLayerEventArgs(nameOfDevice, nameOfEvent, String.Empty));
                }
                else
                {
                    // bubling the event to upper layers
                    SetEvent(this, new ProcessLayerEventArgs(nameOfDevice, nameOfEvent, (String)valueOfEvent));
                }
                // Logged after SetEvent returns, including the original value object and the
                // cookie, which is not passed upward.
                LogManager.Debug(this, "Fan Event; Device: " + nameOfDevice
                                      + " Event: " + nameOfEvent
                                      + " Value: " + valueOfEvent
                                      + " Cookie: " + cookieOfEvent);
            }
        }
        #endregion

        #region set methods (not available for Fan)
        [Obsolete("not needed, because view changed")]
        public Boolean SetDefaultSettingsForFan()
        {
            return true;
        }
        #endregion

        /// <summary>
        /// Accepts levels 0 to 4 inclusive; outside that range nothing is read or written and false
        /// is returned. Example: 3 is written as the string "3" to Level of the first device.
        /// </summary>
        public Boolean SetFanSettingValue(Int32 value)
        {
            Boolean wasSuccessful = false;
            const String FAN_SETTING_ATTRIBUTE = "Level";

            // only allowed range
            if (value >= 0 && value <= 4)
            {
                String[] allDevicesOfFanClass = _comAdapterOfSet.getAllDevicesOfClass(_classOfSet);
                String currentLevel = allDevicesOfFanClass.Length > 0 ? _comAdapterOfSet.getPropertyValueByName(allDevicesOfFanClass[0], FAN_SETTING_ATTRIBUTE) : String.Empty;
                // With no devices only a warning is logged here, wasSuccessful stays false, and
                // the error branch below logs as well.
                if (allDevicesOfFanClass.Length == 0)
                {
                    LogManager.Warn(this, "No fan devices found; fan value cannot be set!");
                }
                else if (allDevicesOfFanClass.Length > 1)
                {
                    // With several devices only the first in the adapter's order is written.
                    LogManager.Warn(this, "More than one fan devices found; fan value will be set for the first fan!");
                    wasSuccessful = _comAdapterOfSet.setPropertyValueByName(allDevicesOfFanClass[0],
                                                                            FAN_SETTING_ATTRIBUTE,
                                                                            value.ToString());
                }
                else
                {
                    LogManager.Info(this, "Exactly one fan device found; fan value will be set for this device!");
                    wasSuccessful = _comAdapterOfSet.setPropertyValueByName(allDevicesOfFanClass[0],
                                                                            FAN_SETTING_ATTRIBUTE,
                                                                            value.ToString());
                }
                // CurrentFanValue changes only on a successful write, so a failed write keeps the
                // previous cached level.
                if (wasSuccessful)
                {
                    CurrentFanValue = value;
                    LogManager.Info(this, "Fan level: " + value + " successfully set in device!");
                }
                else
                {
                    LogManager.Error(this, "Fan level could not be set in device!");
                }
            }
            return wasSuccessful;
        }

        /// <summary>
        /// Reads Level from the first device on every call and refreshes CurrentFanValue; an empty
        /// string counts as 0, otherwise the text is parsed, e.g. "4" gives 4.
        /// </summary>
        public Int32 GetFanSettingValue()
        {
            const String FAN_SETTING_ATTRIBUTE = "Level";

            String[] allDevicesOfFanClass = _comAdapterOfSet.getAllDevicesOfClass(_classOfSet);
            String level = _comAdapterOfSet.getPropertyValueByName(allDevicesOfFanClass[0], FAN_SETTING_ATTRIBUTE);
            // If current Fan level could not be read in, set Fan level to 0 by default
            if (level == String.Empty)
            {
                CurrentFanValue = 0;
                LogManager.Error(this, "Fan level could not be read, assuming 0!");
            }
            else
            {
                CurrentFanValue = int.Parse(level);
                LogManager.Debug(this, "Fan level is: " + level);
            }
            return CurrentFanValue;
        }
    }
}
