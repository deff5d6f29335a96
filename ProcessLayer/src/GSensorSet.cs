/*
 * Exposes one COMAdapter device class as a sensitivity setting with levels 0 to 3.
 * SetGSensorSettingValue sets the first device's ProtectionEnabled to NO for level 0 and YES
 * otherwise, then writes the level to Sensitivity. GetGSensorSettingValue reads Sensitivity back
 * and can pass it through the map. Device listing and the event channel work as in the other sets:
 * setEventChannelState registers every event of every device and toggles EventChannelOpenedState,
 * and comAdapter_COMAdapterGeneralEvent relays events as SetEvent only while that flag is true.
 * CurrentGSensorValue holds the last value read or written.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using de.mirinia.quaberen.mobile.silverline2.presentation.Diagnostics;
using de.mirinia.quaberen.mobile.silverline2.presentation.exceptions;
using de.mirinia.quaberen.mobile.silverline2.presentation.gui.com_adapter;

namespace de.mirinia.quaberen.mobile.silverline2.presentation.gui.process_layer {
    public class GSensorSet : ISet, IGSensorSet, IEventChannel {

        #region Constants
            /// <summary>
            /// Device property names used by GetDeviceList and the setting methods.
            /// </summary>
            private const String CAPTION_PROPERTY = "Caption";
            private const String STATUS_PROPERTY = "Status";
            private const String SENSITIVITY_PROPERTY = "Sensitivity";
            private const String PROTECTION_ENABLED_PROPERTY = "ProtectionEnabled";
            private const String PROTECTION_ENABLED_DEFAULT_PROPERTY = "ProtectionEnabled_Default";
            /// <summary>
            /// The two strings written to ProtectionEnabled by SetGSensorSettingValue.
            /// </summary>
            private const String PROTECTION_ENABLED_VALUE_ENABLED = "YES";
            private const String PROTECTION_ENABLED_VALUE_DISABLED = "NO";

            // sensitivity constants
            private const Int32 SENSITIVITY_LEVEL_OFF = 0;
            /// <summary>
            /// Concrete levels written to and read from Sensitivity; level 0 also switches
            /// protection off.
            /// </summary>
            private const Int32 SENSITIVITY_LEVEL_1 = 1;
            private const Int32 SENSITIVITY_LEVEL_2 = 2;
            private const Int32 SENSITIVITY_LEVEL_3 = 3;

            /// <summary>
            /// Each mapped value equals its concrete level, so mapping in either direction is the
            /// identity for 0 to 3; only out-of-range reads change, as the public getter folds them
            /// to 3.
            /// </summary>
            private const Int32 SENSITIVITY_MAP_OFF = 0;
            private const Int32 SENSITIVITY_MAP_1 = 1;
            private const Int32 SENSITIVITY_MAP_2 = 2;
            private const Int32 SENSITIVITY_MAP_3 = 3;
        #endregion

        private COMAdapter _comAdapterOfSet = null;
        private String _classOfSet = null;
        /// <summary>
        /// Updated by successful writes and by every read; the public getter stores its returned
        /// value here, mapped or not.
        /// </summary>
        private Int32 CurrentGSensorValue;
        public delegate void SetEventHandler(object sender, ProcessLayerEventArgs processLayerEvent);
        /// <summary>
        /// Raised by comAdapter_COMAdapterGeneralEvent only while EventChannelOpenedState is true.
        /// </summary>
        public event SetEventHandler SetEvent;

        // This flag is set to true when the event channel is opened
        private Boolean EventChannelOpenedState = false;

        /// <summary>
        /// No starting level is assigned, so CurrentGSensorValue is 0 until the first write or
        /// read.
        /// </summary>
        public GSensorSet(COMAdapter comAdapterOfSet, String classOfSet) {
            _comAdapterOfSet = comAdapterOfSet;
            _classOfSet = classOfSet;
        }

        public String getSetName() {
            return "GSensorSet";
        }

        /// <summary>
        /// No named set methods are exposed; the returned array is always empty.
        /// </summary>
        public String[] getSetMethods() {
            String[] methodsOfSet = new String[] {};
            return methodsOfSet;
        }

        /// <summary>
        /// One DeviceSet per device of the class, each built from two property reads for caption
        /// and status.
        /// </summary>
        public DeviceSet[] GetDeviceList() {
            // Maybe there will be up to a hightly unlikely number of 32 gsensor devices. This assumption might be false!
            DeviceSet[] deviceList = new DeviceSet[32];
            String caption, status;

            String[] allDevicesOfGSensorClass = _comAdapterOfSet.getAllDevicesOfClass(_classOfSet);
            for (Int32 i = 0; i < allDevicesOfGSensorClass.Length; i++) {
                caption = _comAdapterOfSet.getPropertyValueByName(allDevicesOfGSensorClass[i], CAPTION_PROPERTY);
                status = _comAdapterOfSet.getPropertyValueByName(allDevicesOfGSensorClass[i], STATUS_PROPERTY);
                deviceList[i] = new DeviceSet(allDevicesOfGSensorClass[i], status, caption, _classOfSet);
            }
            // Shrinks the array to the device count; with no devices the result is an empty array.
            Array.Resize(ref deviceList, allDevicesOfGSensorClass.Length);
            return deviceList;
        }

        #region Event Channel  
        /// <summary>
        /// Returns true for an open that registered at least one event without failure and for any
        /// close; opening an open channel returns false and does nothing.
        /// </summary>
        public bool setEventChannelState(Boolean eventChannelOpened)
        {
            Boolean wasSuccessful = false;
            String[] allDevicesOfGSensorClass;
            String[] allEventsOfDevice;

            if (eventChannelOpened == true)
            {
                if (EventChannelOpenedState == false)
                {
                    // open event channels
                    allDevicesOfGSensorClass = _comAdapterOfSet.getAllDevicesOfClass(_classOfSet);
                    // wasSuccessful keeps only the last registration's result, so with no devices
                    // or no events it stays false.
                    for (Int32 i = 0; i < allDevicesOfGSensorClass.Length; i++)
                    {
                        allEventsOfDevice = _comAdapterOfSet.getAllEventsOfDevice(allDevicesOfGSensorClass[i]);
                        for (Int32 j = 0; j < allEventsOfDevice.Length; j++)
                        {
                            wasSuccessful = _comAdapterOfSet.getRegisteredForEventOfDevice(allDevicesOfGSensorClass[i], allEventsOfDevice[j]);
                            if (wasSuccessful == false)
                            {
                                wasSuccessful = _comAdapterOfSet.getUnregisteredForAllEventsOfAllDevices();
                                // The unregister result is discarded; the caller sees only false.
                                wasSuccessful = false;
                                return false;
                            }
                        }
                    }
                    // declare event Handler, once however often the channel is opened
                    _comAdapterOfSet.COMAdapterGeneralEvent -= new COMAdapter.COMAdapterGeneralEventHandler(comAdapter_COMAdapterGeneralEvent);
                    // Removing a handler that is not attached does nothing, so it ends up attached
                    // exactly once after any number of opens.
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
                    // An already open channel is reported as failure without registering again.
                    wasSuccessful = false;
                }
            }
            else if (eventChannelOpened == false)
            {
                // Unregisters every cookie the adapter returns; the handler is not detached, the
                // flag alone silences it.
                Int32[] allEventCookies = _comAdapterOfSet.getAllEventCookies();
                for (Int32 i = 0; i < allEventCookies.Length; i++)
                {
                    // Individual results are overwritten and replaced by true below, so a failed
                    // unregister is not reported.
                    wasSuccessful = _comAdapterOfSet.getUnregisteredForEventOfDeviceByEventCookie(allEventCookies[i]);
                }
                EventChannelOpenedState = false;
                wasSuccessful = true;
            }
            return wasSuccessful;

        }
        /// <summary>
        /// Setting this only flips the flag without touching registrations, yet it decides whether
        /// the handler relays events.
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
            // Events arriving while the flag is false are dropped, including those after a close.
            if (EventChannelOpenedState == true)
            {
                // This is no blu-ray test, test for illegal creation of event.
                if (String.IsNullOrEmpty(nameOfDevice) || String.IsNullOrEmpty(nameOfEvent))
                {
                    // An event without a device or event name is logged and not raised.
                    LogManager.Warn(this, "Received an illegal event from the COM-adapter that will not be bubbled as an gsensor event!");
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
                // Logged after SetEvent returns, with the raw value and the cookie that is not
                // passed upward.
                LogManager.Debug(this, "GSensor Event; Device: " + nameOfDevice
                                      + " Event: " + nameOfEvent
                                      + " Value: " + valueOfEvent
                                      + " Cookie: " + cookieOfEvent);
            }
        }
        #endregion

        #region set methods 
        /// <summary>
        /// Writes concrete level 2 unmapped, so protection is switched on and Sensitivity set to
        /// "2"; returns the result of that write.
        /// </summary>
        public Boolean SetDefaultSettingsForGSensor()
        {
            // Default value to sensitivity (=2)
            return this.SetGSensorSettingValue(SENSITIVITY_LEVEL_2, false);
        }
        /// <summary>
        /// Sets the given sensitivity
        /// If the given mappedValue flag is set to true, the given value is interpreted as a mapped value
        /// Otherwise it is interpreted as a concrete value and must be in the concrete range
        /// </summary>
        /// <param name="value"></param>
        /// <param name="mappedValue"></param>
        /// <returns></returns>
        public Boolean SetGSensorSettingValue(Int32 value, Boolean mappedValue)
        {
            // -1 marks rejected input; it is never a valid level, so a -1 skips every device
            // access.
            Int32 concreteValue;
            const String GSENSOR_SETTING_ATTRIBUTE = "Sensitivity";

            Boolean wasSuccessful = false;

            // Mapped input must equal one of the four map constants; concrete input is
            // range-checked 0 to 3. Both accept the same values, e.g. 2 gives 2 either way and 5
            // gives -1.
            if (mappedValue == true)
            {
                if (value == SENSITIVITY_MAP_OFF)
                {
                    concreteValue = SENSITIVITY_LEVEL_OFF;
                }
                else if (value == SENSITIVITY_MAP_1)
                {
                    concreteValue = SENSITIVITY_LEVEL_1;
                }
                else if (value == SENSITIVITY_MAP_2)
                {
                    concreteValue = SENSITIVITY_LEVEL_2;
                }
                else if (value == SENSITIVITY_MAP_3)
                {
                    concreteValue = SENSITIVITY_LEVEL_3;
                }
                else
                {
                    concreteValue = -1;
                }
            }
            else
            {
                if (value >= SENSITIVITY_LEVEL_OFF && value <= SENSITIVITY_LEVEL_3)
                {
                    concreteValue = value;
                }
                else
                {
                    concreteValue = -1;

                }
            }

            // Dont let undefinied values in
            if (concreteValue != -1)
            {
                // Reached only for a level from 0 to 3; rejected input returns false without a
                // device query.
                String[] allDevicesOfGSensorClass = _comAdapterOfSet.getAllDevicesOfClass(_classOfSet);
                String currentSensitivity = allDevicesOfGSensorClass.Length > 0 ? _comAdapterOfSet.getPropertyValueByName(allDevicesOfGSensorClass[0], GSENSOR_SETTING_ATTRIBUTE) : String.Empty;
                // With no devices only a warning is logged, wasSuccessful stays false, and the
                // error at the end is logged too.
                if (allDevicesOfGSensorClass.Length == 0)
                {
                    LogManager.Warn(this, "No gsensor devices found; gsensor value cannot be set!");
                }
                else if (allDevicesOfGSensorClass.Length >= 1)
                {
                    // Only the first device is written, even when there are several.
                    LogManager.Warn(this, "One or more gsensor devices found; gsensor value: " + concreteValue + " will be set for the first gsensor!");
                    // Level 0 writes NO to ProtectionEnabled and still writes "0" to Sensitivity
                    // below; levels 1 to 3 write YES first. Example: level 3 writes YES, then "3".
                    if(concreteValue == SENSITIVITY_LEVEL_OFF)
                    {
                        wasSuccessful = _comAdapterOfSet.setPropertyValueByName(allDevicesOfGSensorClass[0], PROTECTION_ENABLED_PROPERTY, PROTECTION_ENABLED_VALUE_DISABLED);
                        if (wasSuccessful == false)
                        {
                            LogManager.Error(this, "Gsensor could not be switched off!");
                        }
                        else
                        {
                            LogManager.Debug(this, "Gsensor has been switched off.");
                        }
                    }
                    else
                    {
                        wasSuccessful = _comAdapterOfSet.setPropertyValueByName(allDevicesOfGSensorClass[0], PROTECTION_ENABLED_PROPERTY, PROTECTION_ENABLED_VALUE_ENABLED);
                        if (wasSuccessful == false)
                        {
                            LogManager.Error(this, "Gsensor could not be switched on!");
                        }
                        else
                        {
                            LogManager.Debug(this, "Gsensor has been switched on.");
                        }
                    }
                    // This result replaces the protection write's result, so the return value
                    // reflects only the Sensitivity write; a failed protection write is only
                    // logged.
                    wasSuccessful = _comAdapterOfSet.setPropertyValueByName(allDevicesOfGSensorClass[0], GSENSOR_SETTING_ATTRIBUTE, concreteValue.ToString());
                    if (wasSuccessful == false)
                    {
                        LogManager.Error(this, "Gsensor could not be switched to sensitivity: "+concreteValue.ToString());
                    }
                    else
                    {
                        LogManager.Debug(this, "Gsensor has been switched to sensitivity: "+concreteValue.ToString());
                    }
                        
                }
                // The cache is updated only on success and holds the concrete level.
                if (wasSuccessful)
                {
                    CurrentGSensorValue = concreteValue;
                    LogManager.Info(this, "Gsensor sensitivity: " + concreteValue + " successfully set in device!");
                }
                else
                {
                    LogManager.Error(this, "Gsensor sensitivity could not be set in device!");
                }
            }
            return wasSuccessful;
        }
        #endregion

        #region get methods
        /// <summary>
        /// Returns the current logical gsensor value, given by this Process Layer instance and does read if necessairy
        /// </summary>
        /// <param name="mappedValue"></param>
        /// <returns></returns>
        public Int32 GetGSensorSettingValue(Boolean mappedValue)
        {
            // -1 is overwritten on every path below, so it is never returned.
            Int32 mapResult = -1;
            // Always reads the device; the cached CurrentGSensorValue is not consulted.
            Int32 concreteResult = GetGSensorSettingValue();

            if (mappedValue == false) // that means concrete value needed
            {
                mapResult = concreteResult;
            }
            else // mapping needed
            {

                // For integers each band holds one value, so 0, 1, 2 and 3 map to themselves;
                // anything else, negative or above 3, maps to 3. Example: a read of "7" gives 7
                // unmapped and 3 mapped.
                if (concreteResult == SENSITIVITY_LEVEL_OFF)
                {

                    mapResult = SENSITIVITY_MAP_OFF;
                }
                else if (concreteResult > SENSITIVITY_LEVEL_OFF && concreteResult <= SENSITIVITY_LEVEL_1)
                {
                    mapResult = SENSITIVITY_MAP_1;
                }
                else if (concreteResult > SENSITIVITY_LEVEL_1 && concreteResult <= SENSITIVITY_LEVEL_2)
                {
                    mapResult = SENSITIVITY_MAP_2;
                }
                else if (concreteResult > SENSITIVITY_LEVEL_2 && concreteResult <= SENSITIVITY_LEVEL_3)
                {
                    mapResult = SENSITIVITY_MAP_3;
                }
                else
                {
                    mapResult = SENSITIVITY_MAP_3;
                }
            }
            if (mappedValue == true)
            {
                LogManager.Debug(this, "Reading value (mapped): " + mapResult + " from gsensor sucessfull!");
            }
            else
            {
                LogManager.Debug(this, "Reading value (unmapped): " + mapResult + " from gsensor sucessfull!");
            }
            // Overwrites the concrete value just stored by the private reader with the value being
            // returned.
            CurrentGSensorValue = mapResult;
            return mapResult;
        }

        /// <summary>
        /// Returns the current logical gsensor value, given by this Process Layer instance and does read if necessairy
        /// </summary>
        /// <returns></returns>
        private Int32 GetGSensorSettingValue()
        {
            const String GSENSOR_SETTING_ATTRIBUTE = "Sensitivity";

            // With no devices the read below yields an empty string, so the result is 0, as for an
            // unreadable value.
            String[] allDevicesOfGSensorClass = _comAdapterOfSet.getAllDevicesOfClass(_classOfSet);
            String sensitivity = allDevicesOfGSensorClass.Length > 0 ? _comAdapterOfSet.getPropertyValueByName(allDevicesOfGSensorClass[0], GSENSOR_SETTING_ATTRIBUTE) : String.Empty;

            if (sensitivity == String.Empty)
            {
                // An empty read is reported as level 0, the same value as switched off.
                CurrentGSensorValue = SENSITIVITY_LEVEL_OFF;
                LogManager.Error(this, "GSensor sensitivity could not be read, assuming 0!");
            }
            else
            {
                // Non-empty text is parsed as an integer without a range check, e.g. "2" gives 2.
                CurrentGSensorValue = int.Parse(sensitivity);
                LogManager.Debug(this, "GSensor sensitivity is: " + sensitivity);
            }
            return CurrentGSensorValue;
        }
        #endregion
    }
}
