using de.mirinia.quaberen.mobile.silverline2.presentation.gui.com_adapter;

namespace de.mirinia.quaberen.mobile.silverline2.presentation.gui.process_layer
{
    public class GeneralSet : ISet, IGeneralSet, IEventChannel
    {
        private COMAdapter _comAdapterOfSet;
        private string _classOfSet;

        public delegate void SetEventHandler(object sender, ProcessLayerEventArgs processLayerEvent);
        public event SetEventHandler SetEvent;
        private bool EventChannelOpenedState = false;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="comAdapterOfSet">Reference to the corresponding COMAdapter</param>
        /// <param name="classOfSet">From which class the set is instatiated for logging purposes</param>
        public GeneralSet(COMAdapter comAdapterOfSet, string classOfSet)
        {
            this._comAdapterOfSet = comAdapterOfSet;
            this._classOfSet = classOfSet;
        }


        public string getSetName()
        {
            return "GeneralSet";
        }

        public string[] getSetMethods()
        {
            // This set offers no callable methods and no devices, so both lists are empty arrays
            // rather than null.
            string[] setMethods = new string[0];
            return setMethods;
        }

        public DeviceSet[] GetDeviceList()
        {
            DeviceSet[] listOfDevices = new DeviceSet[0];
            return listOfDevices;            
        }

        /// <summary>
        /// Explicit implementation, so the flag can only be read or set through an IEventChannel
        /// reference, and setting it bypasses registering at the COM-Adapter.
        /// </summary>
        bool IEventChannel.EventChannelOpenedState
        {
            get
            {
                return this.EventChannelOpenedState;
            }
            set
            {
                this.EventChannelOpenedState = value;
            }
        }
        

        /// <summary>
        /// Method for opening or closing the event channel for that class.
        /// </summary>
        /// <param name="eventChannelOpened">true if event channel should be opened, false if it should be closed</param>
        /// <returns>true if successful, false if not</returns>
        public bool setEventChannelState(bool eventChannelOpened)
        {            
            bool eventChannelState = false;

            if (eventChannelOpened)
            {
                // open event channel

                if (EventChannelOpenedState != true)
                {
                    // first register at COM-Adapter
                    eventChannelState = _comAdapterOfSet.getRegisterdForAllEventsOfAllDevices();
                    // Add this process layer-class to the event list of the COM-Adapter
                    this._comAdapterOfSet.COMAdapterGeneralEvent += new COMAdapter.COMAdapterGeneralEventHandler(comAdapter_COMAdapterGeneralEvent);
                    // Set only after registering and hooking the handler, so a repeated open
                    // request takes the else branch and never attaches the handler twice.
                    EventChannelOpenedState = true;
                }
                else
                {
                    // Opening an already open channel reports false, even though the channel stays
                    // open and usable.
                    eventChannelState = false;
                }
            }
            else
            {
                // close event channel
                eventChannelState = _comAdapterOfSet.getUnregisteredForAllEventsOfAllDevices();
                // Removing a handler that was never attached does nothing, so closing an already
                // closed channel is harmless.
                this._comAdapterOfSet.COMAdapterGeneralEvent -= new COMAdapter.COMAdapterGeneralEventHandler(comAdapter_COMAdapterGeneralEvent);
                EventChannelOpenedState = false;
            }
            return eventChannelState;
        }


        /// <summary>
        /// This method is the comAdapter-EventHandler and is responsible to translate COM-Adapter events into process layer events to pass them to the GeneralSet-EventHandler
        /// </summary>
        /// <param name="nameOfDevice">name of the device, from which the COM-Adapter has received an event</param>
        /// <param name="nameOfEvent">name of the event</param>
        /// <param name="valueOfEvent">value of the event</param>
        /// <param name="cookieOfEvent">cookie of the event</param>
        private void comAdapter_COMAdapterGeneralEvent(string nameOfDevice, string nameOfEvent, object valueOfEvent, int cookieOfEvent)
        {
            // Events that reach this handler while the channel is flagged closed are dropped
            // without logging.
            if (EventChannelOpenedState)
            {
                // check, if a valid name has been passed. If not, log an error
                if (string.IsNullOrEmpty(nameOfDevice) || string.IsNullOrEmpty(nameOfEvent))
                {
                    Diagnostics.LogManager.Error(this, "Received an illegal event from the COM-adapter!");
                    // Invalid events are neither forwarded nor written to the debug log.
                    return;
                }

                // Copying the event to a local first means a subscriber detaching between the null
                // check and the call cannot cause a null reference.
                SetEventHandler handler = SetEvent;
                if (handler != null)
                {
                    // check if passed event value is null (as in case of No_KEY for Keyboard device) 
                    if (valueOfEvent == null)
                    {
                        // forward the event as string type
                        handler(this, new ProcessLayerEventArgs(nameOfDevice, nameOfEvent, string.Empty));
                    }
                    else
                    {
                        // forward the event
                        handler(this, new ProcessLayerEventArgs(nameOfDevice, nameOfEvent, (string)valueOfEvent));
                    }
                }

                // Logged whether or not anyone has subscribed to SetEvent.
                Diagnostics.LogManager.Debug(this, "General Event; " +
                                                   "Device: " + nameOfDevice + " " +
                                                   "Event: " + nameOfEvent + " " +
                                                   "Value: " + valueOfEvent + " " +
                                                   "Cookie: " + cookieOfEvent
                                                   );
            }
        }

    }
}
