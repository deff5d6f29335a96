/*
 * Lists the devices of one COMAdapter device class and relays their events; this set has no
 * settings to read or write. GetDeviceList reads caption and status per device.
 * setEventChannelState registers or unregisters the adapter's events and sets
 * EventChannelOpenedState, which comAdapter_COMAdapterGeneralEvent checks before raising SetEvent.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using de.mirinia.quaberen.mobile.silverline2.presentation.Diagnostics;
using de.mirinia.quaberen.mobile.silverline2.presentation.exceptions;
using de.mirinia.quaberen.mobile.silverline2.presentation.gui.com_adapter;

namespace de.mirinia.quaberen.mobile.silverline2.presentation.gui.process_layer {
    public class SystemSet : ISet, ISystemSet, IEventChannel {

        #region Constants
        private const String CAPTION_PROPERTY = "Caption";
        private const String STATUS_PROPERTY = "Status";
        #endregion
        /// <summary>
        /// All device queries and event registrations go through this shared adapter, using the
        /// class name below.
        /// </summary>
        private COMAdapter _comAdapterOfSet = null;
        private String _classOfSet = null;

        public delegate void SetEventHandler(object sender, ProcessLayerEventArgs processLayerEvent);
        /// <summary>
        /// Raised only while the event channel flag is true.
        /// </summary>
        public event SetEventHandler SetEvent;

        // This flag is set to true when the event channel is opened
        private Boolean EventChannelOpenedState = false;

        public SystemSet(COMAdapter comAdapterOfSet, String classOfSet) {
            _comAdapterOfSet = comAdapterOfSet;
            _classOfSet = classOfSet;
        }

        /// <summary>
        /// Implemented explicitly, so getSetName and getSetMethods can be called only through an
        /// ISet reference, unlike the public GetDeviceList.
        /// </summary>
        String ISet.getSetName() {
            return "SystemSet";
        }

        /// <summary>
        /// Always returns an empty array.
        /// </summary>
        String[] ISet.getSetMethods() {
            String[] methodsOfSet = new String[] {};
            return methodsOfSet;
        }

        /// <summary>
        /// One DeviceSet per device of the class, in the adapter's order, each built from two
        /// property reads.
        /// </summary>
        public DeviceSet[] GetDeviceList() {
            // Maybe there will be up to a hightly unlikely number of 32 devices. This assumption might be false!
            DeviceSet[] deviceList = new DeviceSet[32];
            String caption, status;

            String[] allDevicesOfClass = _comAdapterOfSet.getAllDevicesOfClass(_classOfSet);
            for (Int32 i = 0; i < allDevicesOfClass.Length; i++) {
                caption = _comAdapterOfSet.getPropertyValueByName(allDevicesOfClass[i], CAPTION_PROPERTY);
                status = _comAdapterOfSet.getPropertyValueByName(allDevicesOfClass[i], STATUS_PROPERTY);
                deviceList[i] = new DeviceSet(allDevicesOfClass[i], status, caption, _classOfSet);
            }
            // Shrinks the array to the device count; with no devices the result is empty, not
            // null.
            Array.Resize(ref deviceList, allDevicesOfClass.Length);
            return deviceList;
        }

        #region Event Channel  
        /// <summary>
        /// Returns true for an open that registered at least one event without failure and for any
        /// close; opening an open channel returns false without changes.
        /// </summary>
        public bool setEventChannelState(Boolean eventChannelOpened)
        {
            Boolean wasSuccessful = false;
            String[] allDevicesOfClass;
            String[] allEventsOfDevice;

            if (eventChannelOpened == true)
            {
                if (EventChannelOpenedState == false)
                {
                    // open event channels
                    allDevicesOfClass = _comAdapterOfSet.getAllDevicesOfClass(_classOfSet);
                    // Only the last registration's result survives, so with no devices or events
                    // the method returns false and the flag stays closed.
                    for (Int32 i = 0; i < allDevicesOfClass.Length; i++)
                    {
                        allEventsOfDevice = _comAdapterOfSet.getAllEventsOfDevice(allDevicesOfClass[i]);
                        for (Int32 j = 0; j < allEventsOfDevice.Length; j++)
                        {
                            wasSuccessful = _comAdapterOfSet.getRegisteredForEventOfDevice(allDevicesOfClass[i], allEventsOfDevice[j]);
                            if (wasSuccessful == false)
                            {
                                wasSuccessful = _comAdapterOfSet.getUnregisteredForAllEventsOfAllDevices();
                                wasSuccessful = false;
                                // After a failed registration the unregister result is discarded
                                // and false is returned.
                                return false;
                            }
                        }
                    }
                    // declare event Handler, once however often the channel is opened
                    _comAdapterOfSet.COMAdapterGeneralEvent -= new COMAdapter.COMAdapterGeneralEventHandler(comAdapter_COMAdapterGeneralEvent);
                    // Removing an absent handler does nothing, so the handler ends up attached
                    // once however often this runs.
                    _comAdapterOfSet.COMAdapterGeneralEvent += new COMAdapter.COMAdapterGeneralEventHandler(comAdapter_COMAdapterGeneralEvent);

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
                    // Opening again while open is reported as failure.
                    wasSuccessful = false;
                }
            }
            else if (eventChannelOpened == false)
            {
                // Unregisters each cookie the adapter returns; the handler stays attached and is
                // silenced by the flag.
                Int32[] allEventCookies = _comAdapterOfSet.getAllEventCookies();
                for (Int32 i = 0; i < allEventCookies.Length; i++)
                {
                    wasSuccessful = _comAdapterOfSet.getUnregisteredForEventOfDeviceByEventCookie(allEventCookies[i]);
                }
                EventChannelOpenedState = false;
                // Overrides every unregister result, so closing always reports success.
                wasSuccessful = true;
            }
            return wasSuccessful;
        }

        /// <summary>
        /// Setting this only changes the flag, not any registration, but it gates event relaying in
        /// the handler.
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
            // Events are dropped while the flag is false, including after a close.
            if (EventChannelOpenedState == true)
            {
                // This is no blu-ray test, test for illegal creation of event.
                if (String.IsNullOrEmpty(nameOfDevice) || String.IsNullOrEmpty(nameOfEvent))
                {
                    // An event without a device or event name is logged at error level and not
                    // raised.
                    LogManager.Error(this, "Received an illegal event from the COM-adapter!");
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
                // Logged after SetEvent returns, including the raw value and the cookie, which is
                // not passed upward.
                LogManager.Debug(this, "System Event; Device: " + nameOfDevice
                                      + " Event: " + nameOfEvent
                                      + " Value: " + valueOfEvent
                                      + " Cookie: " + cookieOfEvent);
            }
        }
        #endregion
    }
}
