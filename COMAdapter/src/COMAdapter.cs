/*
 * Wraps a device-manager COM server behind string-based methods for listing devices, classes,
 * properties, actions and events, reading and writing property values, registering event sinks and
 * managing event profiles. Nearly every public call follows one path: call devManager with ref
 * object arguments, catch any exception, pass the returned code and exception to
 * refreshCOMAdapterStatus, and only on eSuccess unbox the returned object arrays and convert them
 * to strings. Server exceptions are therefore recorded in ComAdapterStatus, ComAdapterDeviceStatus
 * and ComAdapterException instead of being thrown to the caller. Each constructor calls
 * registerCOMAdapter and then initializeCOMAdapter, which checks the interface version and only
 * then creates eventCookies, the store for cookies returned by event-sink registration. Events
 * passed to comAdapter_Fire are forwarded unchanged to COMAdapterGeneralEvent.
 */
using System;
using System.Collections.Generic;


namespace de.mirinia.quaberen.mobile.silverline2.presentation.gui.com_adapter
{
    public partial class COMAdapter
    {
        /// <summary>
        /// The COM object that every wrapper method calls; each method casts the integer it returns
        /// straight to E_MOBILE_DEVICE_STATUS and reads its results from the ref arguments.
        /// </summary>
        private BlMDevMg.CBlMDevMgObjClass devManager;

        /// <summary>
        /// Signature of COMAdapterGeneralEvent; it matches comAdapter_Fire's parameters, so device,
        /// event name, value and cookie are handed on exactly as they arrived.
        /// </summary>
        public delegate void COMAdapterGeneralEventHandler (String nameOfDevice,
                                                            String nameOfEvent,
                                                            Object valueOfEvent,
                                                            Int32 cookieOfEvent);

        public const String EVENT_PRESSED = "pressed";
        public const String EVENT_HELD_DOWN = "held down";
        public const String EVENT_RELEASED = "released";

        /// <summary>
        /// Summary of the latest wrapper call, written only by refreshCOMAdapterStatus: eSuccess
        /// for a returned eSuccess, eMethodHasThrownException when the call threw, and
        /// eMethodHasNoSuccess when it returned any other code without throwing.
        /// </summary>
        public enum E_COM_ADAPTER_STATUS : int
        {
            eSuccess = 0,
            eMethodHasThrownException = 1,
            eMethodHasNoSuccess = 2
        }

        /// <summary>
        /// Set type that getPropertyValueSetTypeByName produces by casting the server's UInt32
        /// straight to this enum, so a server value other than 0, 1 or 2 gives an unnamed enum
        /// value rather than an error.
        /// </summary>
        public enum E_COM_PROP_VALUESET_TYPE : int
        {
            eUnknown = 0,
            eRange = 1,
            eList = 2
        }

        public enum E_COM_ACTION_TYPE : int
        {
             eEXE = 0,
             eSET = 1
        }

        /// <summary>
        /// Chosen by getPropertyTypeByName from the runtime type of the property's current boxed
        /// value; setPropertyValueByName uses it to decide how to convert the text before writing.
        /// eObject also stands for a failed lookup or an absent property.
        /// </summary>
        public enum E_COM_PROP_TYPE : int
        {
            eString = 0,
            eInt = 1,
            eLong = 2,
            eObject = 3
        }

        /// <summary>
        /// Access mode that getPropertyAccessByName obtains by a direct UInt32 cast, so these
        /// numbers must match the server's codes.
        /// </summary>
        public enum E_COM_PROP_ACCESS_TYPE : int
        {
            eUnknown = 0,
            eReadOnly = 1,
            eReadWrite = 2
        }

        /// <summary>
        /// Server return codes. Each devManager result is cast straight from its integer to this
        /// enum, so an unlisted code still casts and reaches the default branch of
        /// refreshCOMAdapterStatus. eNoActionDoneOnDevice is the starting value of every wrapper's
        /// ret, so it is what the status shows when a call threw before returning.
        /// </summary>
        public enum E_MOBILE_DEVICE_STATUS : int
        {
            eSuccess = 0,
            eGeneralError = 1,
            eNotImplemented = 2,
            eInvalidParameter = 3,
            eUnknownClient = 4,
            eRegistrationItemMissing = 5,
            eUnknownDevice = 6,
            eUnknownProperty = 7,
            eUnknownEvent = 8,
            eUnknownProfile = 9,
            eInvalidAccessToken = 10,
            eProfileAlreadyExists = 11,
            eProfileDoesNotExist = 12,
            eValueOutOfRange = 13,
            eUnknownDeviceClass = 14,
            eProgramDoesNotExist = 15,
            eInvalidParameterDataType = 16,
            eFailedToSwitchDeviceMode = 17,
            eInvalidAttributeValue = 18,
            eInternalError = 4096,
            eEventAlreadyRegistered = 4097,
            eEventNotRegistered = 4098,
            eMemoryAllocationError = 4099,
            eQueueConnectionError = 4100,
            eNoActionDoneOnDevice = 99
        }

        /// <summary>
        /// Interface versions accepted by isInterfaceVersionValid; a server reporting any other
        /// number makes initializeCOMAdapter throw and so fails construction.
        /// </summary>
        uint[] validInterfaceVersion = { 100, 101, 102, 103 };

        /// <summary>
        /// Defaults used by the constructors that take fewer arguments; the name is this type's
        /// full name, namespace included.
        /// </summary>
        String validComAdapterName = typeof(COMAdapter).ToString();
        String validComAdapterLanguage = "ENU";
        String validComAdapterComClass = "internal";

        int timeoutForRegisteringCOMAdapter = 60;
        int sleepingTimeForRegisteringCOMAdapter = 2;

        /// <summary>
        /// Starts as true; registerTimer_Elapsed sets it to true again when its timer fires.
        /// </summary>
        Boolean timeoutForRegisteringCOMAdapterHasReached = true;

		/// <summary>
		/// Registers under the default name, language and COM class, then checks the interface
		/// version; a mismatch throws GeneralException out of the constructor, so no object is
		/// produced.
		/// </summary>
		public COMAdapter()
		{
            this.registerCOMAdapter(this.validComAdapterName,
                                    this.validComAdapterLanguage,
                                    this.validComAdapterComClass);
            this.initializeCOMAdapter();
        }

        /// <summary>
        /// Same as the default constructor but with the caller's language; name and COM class keep
        /// their defaults.
        /// </summary>
        public COMAdapter(String language)
		{
            this.registerCOMAdapter(this.validComAdapterName,
                                    language,
                                    this.validComAdapterComClass);
            this.initializeCOMAdapter();
		}

        /// <summary>
        /// Caller supplies name and language; only the COM class falls back to its default.
        /// </summary>
        public COMAdapter(String name,
                          String language)
        {
            this.registerCOMAdapter(name,
                                    language,
                                    this.validComAdapterComClass);
            this.initializeCOMAdapter();
        }

        /// <summary>
        /// All three registration values come from the caller; nothing is defaulted.
        /// </summary>
        public COMAdapter(String name,
                          String language,
                          String comclass)
		{
            this.registerCOMAdapter(name,
                                    language,
                                    comclass);
            this.initializeCOMAdapter();
		}

        /// <summary>
        /// Outcome of the most recent wrapper call. Callers may overwrite it through the setter,
        /// and the next wrapper call replaces it again.
        /// </summary>
        public E_COM_ADAPTER_STATUS ComAdapterStatus
        {
            get
            {
                return this.comAdapterStatus;
            }
            set
            {
                this.comAdapterStatus = value;
            }
        }

        private E_COM_ADAPTER_STATUS comAdapterStatus = E_COM_ADAPTER_STATUS.eSuccess;

        /// <summary>
        /// Raw server code of the latest call. It starts as eNoActionDoneOnDevice and keeps that
        /// value after a call that threw before returning.
        /// </summary>
        public E_MOBILE_DEVICE_STATUS ComAdapterDeviceStatus
        {
            get
            {
                return this.comAdapterDeviceStatus;
            }
            set
            {
                this.comAdapterDeviceStatus = value;
            }
        }

        private E_MOBILE_DEVICE_STATUS comAdapterDeviceStatus = E_MOBILE_DEVICE_STATUS.eNoActionDoneOnDevice;

        /// <summary>
        /// Last exception passed to refreshCOMAdapterStatus. A later call that does not throw
        /// leaves it as it was, so check ComAdapterStatus for eMethodHasThrownException before
        /// trusting it.
        /// </summary>
        public Exception ComAdapterException
        {
            get
            {
                return this.comAdapterException;
            }
            set
            {
                this.comAdapterException = value;
            }
        }

        private Exception comAdapterException = null;

        /// <summary>
        /// Maps "device,event" keys to cookie strings from EventSinkRegister. NameValueCollection
        /// keeps several values per key, so registering the same pair twice stores both cookies,
        /// and its default constructor compares keys without regard to case. It stays null until
        /// initializeCOMAdapter runs.
        /// </summary>
        private System.Collections.Specialized.NameValueCollection eventCookies;

        /// <summary>
        /// Raised by comAdapter_Fire with its four arguments unchanged.
        /// </summary>
        public event COMAdapterGeneralEventHandler COMAdapterGeneralEvent;

        /// <summary>
        /// Timer callback; it only sets the timeout flag and does nothing to the timer itself.
        /// </summary>
        private void registerTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        { 
            // set flag for informing that the timeout has been reached
            this.timeoutForRegisteringCOMAdapterHasReached = true;
        }

        /// <summary>
        /// Handler for the server's fire callback. It forwards every device event unchanged to
        /// COMAdapterGeneralEvent. An event that arrives while no subscriber is attached is only
        /// logged.
        /// </summary>
        private void comAdapter_Fire(System.String nameOfDevice,
                                     System.String nameOfEvent,
                                     System.Object valueOfEvent,
                                     System.Int32 cookieOfEvent)
        {
            // The value is joined into the text through string concatenation, so a null value
            // shows as nothing in the log line.
            de.mirinia.quaberen.mobile.silverline2.presentation.Diagnostics.LogManager.Debug(this, "[ENTER comAdapter_Fire] Device: " + nameOfDevice +
                                                                                          " Event: " + nameOfEvent +
                                                                                          " Value: " + valueOfEvent +
                                                                                          " Cookie: " + cookieOfEvent);

            if (null != COMAdapterGeneralEvent)
                COMAdapterGeneralEvent(nameOfDevice,
                                       nameOfEvent,
                                       valueOfEvent,
                                       cookieOfEvent);

            de.mirinia.quaberen.mobile.silverline2.presentation.Diagnostics.LogManager.Debug(this, "[LEAVE comAdapter_Fire] Device: " + nameOfDevice +
                                                                                          " Event: " + nameOfEvent +
                                                                                          " Value: " + valueOfEvent +
                                                                                          " Cookie: " + cookieOfEvent);
        }

        /// <summary>
        /// Runs after registration because the version check needs devManager to answer
        /// InterfaceVersionGet. eventCookies is created only after the check passes, so every
        /// cookie method depends on a completed construction.
        /// </summary>
        private void initializeCOMAdapter()
        {
            if (isInterfaceVersionValid() == false)
                throw new de.mirinia.quaberen.mobile.silverline2.presentation.exceptions.GeneralException();

            this.eventCookies = new System.Collections.Specialized.NameValueCollection();
        }

        /// <summary>
        /// Turns one server call's outcome into the three public status values. Trace: a call that
        /// threw before returning arrives with ret eNoActionDoneOnDevice and ex set, giving
        /// eMethodHasThrownException, one error log and device status eNoActionDoneOnDevice. A call
        /// returning eUnknownDevice without throwing gives eMethodHasNoSuccess and one error log. A
        /// returned eSuccess gives eSuccess and an info log.
        /// </summary>
        private void refreshCOMAdapterStatus(E_MOBILE_DEVICE_STATUS ret, System.Exception ex)
        {
            if (null != ex)
            {
                this.comAdapterStatus = E_COM_ADAPTER_STATUS.eMethodHasThrownException;

                // set member field for accesss to exception from outside
                this.comAdapterException = ex;

                de.mirinia.quaberen.mobile.silverline2.presentation.Diagnostics.LogManager.Error(this,
                                                                                        "COM-Server method-call has thrown an exception!",
                                                                                        ex);
            }

            if(ret != E_MOBILE_DEVICE_STATUS.eSuccess)
            {
                // Only a call that has not thrown gets eMethodHasNoSuccess, even if an earlier
                // call threw.
                if (null == ex)
                {
                    this.comAdapterStatus = E_COM_ADAPTER_STATUS.eMethodHasNoSuccess;

                    // The listed cases are every named value except eSuccess; default catches
                    // integers the server returned that have no enum name, such as 42, which is
                    // why that message calls them invalid.
                    switch (ret)
                    {
                        case E_MOBILE_DEVICE_STATUS.eGeneralError:
                        case E_MOBILE_DEVICE_STATUS.eInvalidAccessToken:
                        case E_MOBILE_DEVICE_STATUS.eInvalidParameter:
                        case E_MOBILE_DEVICE_STATUS.eNoActionDoneOnDevice:
                        case E_MOBILE_DEVICE_STATUS.eNotImplemented:
                        case E_MOBILE_DEVICE_STATUS.eProfileAlreadyExists:
                        case E_MOBILE_DEVICE_STATUS.eProfileDoesNotExist:
                        case E_MOBILE_DEVICE_STATUS.eRegistrationItemMissing:
                        case E_MOBILE_DEVICE_STATUS.eUnknownClient:
                        case E_MOBILE_DEVICE_STATUS.eUnknownDevice:
                        case E_MOBILE_DEVICE_STATUS.eUnknownEvent:
                        case E_MOBILE_DEVICE_STATUS.eUnknownProfile:
                        case E_MOBILE_DEVICE_STATUS.eUnknownProperty:
                        case E_MOBILE_DEVICE_STATUS.eValueOutOfRange:
                        case E_MOBILE_DEVICE_STATUS.eUnknownDeviceClass:
                        case E_MOBILE_DEVICE_STATUS.eProgramDoesNotExist:
                        case E_MOBILE_DEVICE_STATUS.eInvalidParameterDataType:
                        case E_MOBILE_DEVICE_STATUS.eFailedToSwitchDeviceMode:
                        case E_MOBILE_DEVICE_STATUS.eInvalidAttributeValue:
                        case E_MOBILE_DEVICE_STATUS.eInternalError:
                        case E_MOBILE_DEVICE_STATUS.eEventAlreadyRegistered:
                        case E_MOBILE_DEVICE_STATUS.eEventNotRegistered:
                        case E_MOBILE_DEVICE_STATUS.eMemoryAllocationError:
                        case E_MOBILE_DEVICE_STATUS.eQueueConnectionError:
                            de.mirinia.quaberen.mobile.silverline2.presentation.Diagnostics.LogManager.Error(this,
                                                                                                    "COM-Server method-call has returned with status-code: " +
                                                                                                    ret);
                            break;

                        default:
                            de.mirinia.quaberen.mobile.silverline2.presentation.Diagnostics.LogManager.Error(this,
                                                                                                    "COM-Server method-call has returned with invalid status-code: " +
                                                                                                    ret);
                            break;
                    }
                }
            }
            else
            {
                this.comAdapterStatus = E_COM_ADAPTER_STATUS.eSuccess;

                de.mirinia.quaberen.mobile.silverline2.presentation.Diagnostics.LogManager.Info(this,
                                                                                        "COM-Server method-call has returned successfully!");
            }

            // set member field for access to device status from outside
            this.comAdapterDeviceStatus = ret;
        }

        /// <summary>
        /// Converter used with Array.ConvertAll throughout. A null element makes ToString throw
        /// NullReferenceException, and because the conversions run after the try blocks, that
        /// exception reaches the caller instead of the status fields.
        /// </summary>
        private static String ObjectToString(object ob)
        {
            return ob.ToString();
        }

        private static Object StringToObject(String s)
        {
            return (Object)s;
        }

        /// <summary>
        /// Parses into a 16-bit value, so text outside -32768 to 32767 throws OverflowException and
        /// non-numeric text throws FormatException.
        /// </summary>
        private static Int16 StringToInt(String str)
        {
            return Int16.Parse(str);
        }

        /// <summary>
        /// Returns true when the server's version is one of validInterfaceVersion.
        /// getInterfaceVersion runs once before the loop and again in each comparison, so with four
        /// entries the server is asked five times and the status fields show the last of those
        /// calls. Any exception, including a failed unboxing of the reply, is logged and gives
        /// false.
        /// </summary>
        public Boolean isInterfaceVersionValid()
        {
            Boolean result = false;
            
            try
            {
                this.getInterfaceVersion();

                // No break follows a match, so all four entries are compared even after one
                // matches; result only ever changes to true inside the loop.
                for (int i = 0; i <= validInterfaceVersion.GetUpperBound(0); i++)
                    if (validInterfaceVersion[i] == this.getInterfaceVersion())
                        result = true;
            }
            catch (Exception exc)
            {
                de.mirinia.quaberen.mobile.silverline2.presentation.Diagnostics.LogManager.Error(this,
                                                                                        "Error on reading version of interface!",
                                                                                        exc);

                result = false;
            }

            return (result);
        }

        /// <summary>
        /// The reply is unboxed as UInt32, so the server must box the version with exactly that
        /// type. If InterfaceVersionGet leaves response untouched, the boxed Int32 0 it started
        /// with cannot be unboxed as UInt32, and the InvalidCastException, raised outside the try,
        /// reaches the caller; isInterfaceVersionValid catches it.
        /// </summary>
        public UInt32 getInterfaceVersion()
        {
            Exception exc = null;
            E_MOBILE_DEVICE_STATUS ret = E_MOBILE_DEVICE_STATUS.eNoActionDoneOnDevice;
            object response = 0;

            try
            {
                // InterfaceVersionGet fills response through the ref argument; ret is its integer
                // status cast to the enum.
                ret = (E_MOBILE_DEVICE_STATUS)this.devManager.InterfaceVersionGet(ref response);
            }
            catch (Exception ex)
            {
                exc = ex;
            }

            this.refreshCOMAdapterStatus(ret,
                                         exc);

            return ((UInt32)response);
        }

        /// <summary>
        /// Returns a jagged pair: index 0 holds the status codes as text and index 1 their
        /// descriptions, position for position as the server returned them. Both inner arrays stay
        /// null unless the call succeeds, so callers must test for null rather than for empty
        /// arrays.
        /// </summary>
        public String[][] getStatusList()
        {
            String[][] result = new String[2][];
            Exception exc = null;
            E_MOBILE_DEVICE_STATUS ret = E_MOBILE_DEVICE_STATUS.eNoActionDoneOnDevice;
            object statusCodes = new Object[0];
            object statusStrings = new Object[0];

            try
            {
                ret = (E_MOBILE_DEVICE_STATUS)this.devManager.StatusListGet(ref statusCodes,
                                                                            ref statusStrings);
            }
            catch (Exception ex)
            {
                exc = ex;
            }

            this.refreshCOMAdapterStatus(ret,
                                         exc);

            // Only on eSuccess are the ref results unboxed; any other code leaves both inner
            // arrays null.
            if (ret == E_MOBILE_DEVICE_STATUS.eSuccess)
            {
                object[] obCodes = (object[])statusCodes;
                object[] obStrings = (object[])statusStrings;

                result[0] = Array.ConvertAll<object, String>(obCodes, ObjectToString);
                result[1] = Array.ConvertAll<object, String>(obStrings, ObjectToString);
            }

            return result;
        }

        /// <summary>
        /// Asks the server for the text of one status code. String.Empty means the call failed; the
        /// reply must be a string, or the cast throws InvalidCastException outside the try.
        /// </summary>
        public String getStatusString(E_MOBILE_DEVICE_STATUS status)
        {
            String result = String.Empty;
            Exception exc = null;
            E_MOBILE_DEVICE_STATUS ret = E_MOBILE_DEVICE_STATUS.eNoActionDoneOnDevice;
            object statusString = new Object();

            try
            {
                ret = (E_MOBILE_DEVICE_STATUS)this.devManager.StatusToString((int)status,
                                                                             ref statusString);
            }
            catch (Exception ex)
            {
                exc = ex;
            }

            this.refreshCOMAdapterStatus(ret,
                                         exc);

            if (ret == E_MOBILE_DEVICE_STATUS.eSuccess)
            {
                result = (String)statusString;
            }

            return result;
        }

        /// <summary>
        /// Lists device names with an empty class filter; only the devices array from DevicesEnum
        /// is converted.
        /// </summary>
        public String[] getAllDevices()
        {
            Exception exc = null;
            String[] result = new String[0];
            E_MOBILE_DEVICE_STATUS ret = E_MOBILE_DEVICE_STATUS.eNoActionDoneOnDevice;
            object devices = new Object[0];
            object classesPerDevice = new Object[0][];
            String classFilter = String.Empty;

            try
            {
                ret = (E_MOBILE_DEVICE_STATUS)this.devManager.DevicesEnum(classFilter,
                                                                          ref devices,
                                                                          ref classesPerDevice);
            }
            catch (Exception ex)
            {
                exc = ex;
            }

            this.refreshCOMAdapterStatus(ret,
                                         exc);

            // A failed call leaves the starting zero-length array, so an empty result cannot be
            // told apart from a failure without reading ComAdapterStatus.
            if (ret == E_MOBILE_DEVICE_STATUS.eSuccess)
            {
                object[] obDevices = (object[])devices;

                result = Array.ConvertAll<object, String>(obDevices, ObjectToString);
            }

            return result;
        }

        /// <summary>
        /// Same server call as getAllDevices with the caller's class filter passed through
        /// unchanged, null included, whereas the private getAllClassesOfDevice replaces null with
        /// an empty string.
        /// </summary>
        public String[] getAllDevicesFilteredByClass(String nameOfClass)
        {
            Exception exc = null;
            String[] result = new String[0];
            E_MOBILE_DEVICE_STATUS ret = E_MOBILE_DEVICE_STATUS.eNoActionDoneOnDevice;
            object devices = new Object[0];
            object classesPerDevice = new Object[0][];

            try
            {
                ret = (E_MOBILE_DEVICE_STATUS)this.devManager.DevicesEnum(nameOfClass,
                                                                          ref devices,
                                                                          ref classesPerDevice);
            }
            catch (Exception ex)
            {
                exc = ex;
            }

            this.refreshCOMAdapterStatus(ret,
                                         exc);

            if (ret == E_MOBILE_DEVICE_STATUS.eSuccess)
            {
                object[] obDevices = (object[])devices;

                result = Array.ConvertAll<object, String>(obDevices, ObjectToString);
            }

            return result;
        }

        /// <summary>
        /// Public entry that asks for every class of one device by passing an empty filter to the
        /// private overload.
        /// </summary>
        public String[] getAllClassesOfDevice(String nameOfDevice)
        {
            return getAllClassesOfDevice(nameOfDevice,
                                         String.Empty);
        }

        /// <summary>
        /// The device is located by its position in the devices array, and that same index is then
        /// used in the classesPerDevice array. This relies on the server returning both arrays in
        /// matching order. The public overload passes an empty filter, and a null filter is turned
        /// into an empty one before the call.
        /// </summary>
        private String[] getAllClassesOfDevice(String nameOfDevice,
                                               String classFilter)
        {
            Exception exc = null;
            String[] result = new String[0];
            Boolean deviceFound = false;
            E_MOBILE_DEVICE_STATUS ret = E_MOBILE_DEVICE_STATUS.eNoActionDoneOnDevice;
            object devices = new Object[0];
            object classesPerDevice = new Object[0][];

            if (classFilter == null)
                classFilter = String.Empty;

            try
            {
                ret = (E_MOBILE_DEVICE_STATUS)this.devManager.DevicesEnum(classFilter,
                                                                          ref devices,
                                                                          ref classesPerDevice);
            }
            catch (Exception ex)
            {
                exc = ex;
            }

            this.refreshCOMAdapterStatus(ret,
                                         exc);

            // The search runs only on a successful call; both ref results are then cast to object
            // arrays.
            if (ret == E_MOBILE_DEVICE_STATUS.eSuccess)
            {
                object[] obDevices = (object[])devices;
                Int32 devicePosition = 0;

                // Linear search with exact, case-sensitive string equality. For devices ["A", "B"]
                // and nameOfDevice "B" the loop stops at position 1, and element 1 of
                // classesPerDevice is returned. An unknown name leaves deviceFound false and the
                // result empty.
                for (devicePosition = 0; devicePosition < obDevices.Length; devicePosition++)
                {
                    if ((String)(obDevices[devicePosition]) == nameOfDevice)
                    {
                        deviceFound = true;

                        break;
                    }
                }

                if (deviceFound == true)
                {
                    object[] obClassesPerDevice = (object[])classesPerDevice;
                    // Each element of classesPerDevice must itself be an object array, or this
                    // cast throws InvalidCastException.
                    object[] obClassesOfDevice = (object[])obClassesPerDevice[devicePosition];

                    result = Array.ConvertAll<object, String>(obClassesOfDevice, ObjectToString);
                }
            }

            return result;
        }
        
        /// <summary>
        /// Returns the class names only; the per-class device lists from the same call are what
        /// getAllDevicesOfClass reads.
        /// </summary>
        public String[] getAllClasses()
        {
            Exception exc = null;
            String[] result = new String[0];
            E_MOBILE_DEVICE_STATUS ret = E_MOBILE_DEVICE_STATUS.eNoActionDoneOnDevice;
            object classes = new Object[0][];
            object devicesPerClass = new Object[0];

            try
            {
                ret = (E_MOBILE_DEVICE_STATUS)this.devManager.ClassesEnum(ref classes,
                                                                          ref devicesPerClass);
            }
            catch (Exception ex)
            {
                exc = ex;
            }

            this.refreshCOMAdapterStatus(ret,
                                         exc);

            if (ret == E_MOBILE_DEVICE_STATUS.eSuccess)
            {
                object[] obClasses = (object[])classes;

                result = Array.ConvertAll<object, String>(obClasses, ObjectToString);
            }

            return result;
        }


        /// <summary>
        /// Mirror of getAllClassesOfDevice: finds the class by its position in classes and takes
        /// the device list at the same index of devicesPerClass. An unknown class or a failed call
        /// gives an empty array.
        /// </summary>
        public String[] getAllDevicesOfClass(String nameOfClass)
        {
            Exception exc = null;
            String[] result = new String[0];
            Boolean classFound = false;
            E_MOBILE_DEVICE_STATUS ret = E_MOBILE_DEVICE_STATUS.eNoActionDoneOnDevice;
            object classes = new Object[0][];
            object devicesPerClass = new Object[0];

            try
            {
                ret = (E_MOBILE_DEVICE_STATUS)this.devManager.ClassesEnum(ref classes,
                                                                          ref devicesPerClass);
            }
            catch (Exception ex)
            {
                exc = ex;
            }

            this.refreshCOMAdapterStatus(ret,
                                         exc);

            if (ret == E_MOBILE_DEVICE_STATUS.eSuccess)
            {
                object[] obClasses = (object[])classes;
                Int32 classPosition = 0;

                for (classPosition = 0; classPosition < obClasses.Length; classPosition++)
                {
                    if ((String)(obClasses[classPosition]) == nameOfClass)
                    {
                        classFound = true;

                        break;
                    }
                }

                if (classFound == true)
                {
                    object[] obDevicesPerClass = (object[])devicesPerClass;
                    object[] obDevicesOfClass = (object[])obDevicesPerClass[classPosition];

                    result = Array.ConvertAll<object, String>(obDevicesOfClass, ObjectToString);
                }
            }

            return result;
        }

        /// <summary>
        /// Returns only the names from DevicePropertiesGet. The null checks mean a successful call
        /// that leaves either array null yields an empty result rather than an
        /// ArgumentNullException from Array.ConvertAll.
        /// </summary>
        public String[] getAllPropertyNamesOfDevice(String nameOfDevice)
        {
            Exception exc = null;
            String[] result = new String[0];
            E_MOBILE_DEVICE_STATUS ret = E_MOBILE_DEVICE_STATUS.eNoActionDoneOnDevice;
            object propertyNames = new Object[0];
            object propertyValues = new Object[0];

            try
            {
                ret = (E_MOBILE_DEVICE_STATUS)this.devManager.DevicePropertiesGet(nameOfDevice,
                                                                                  ref propertyNames,
                                                                                  ref propertyValues);
            }
            catch (Exception ex)
            {
                exc = ex;
            }

            this.refreshCOMAdapterStatus(ret,
                                         exc);

            if (ret == E_MOBILE_DEVICE_STATUS.eSuccess
                &&
                propertyNames != null
                &&
                propertyValues != null)
            {
                object[] obpropertyNames = (object[])propertyNames;
                object[] obpropertyValues = (object[])propertyValues;

                result = Array.ConvertAll<object, String>(obpropertyNames, ObjectToString);
            }

            return result;
        }

        /// <summary>
        /// Only String, Int32 and Int64 values are converted. A property whose value has another
        /// type returns String.Empty, the same as an unknown property or a failed call.
        /// </summary>
        public String getPropertyValueByName(String nameOfDevice,
                                             String nameOfProperty)
        {
            Exception exc = null;
            String result = String.Empty;
            E_MOBILE_DEVICE_STATUS ret = E_MOBILE_DEVICE_STATUS.eNoActionDoneOnDevice;
            object propertyNames = new Object[0];
            object propertyValues = new Object[0];

            try
            {
                ret = (E_MOBILE_DEVICE_STATUS)this.devManager.DevicePropertiesGet(nameOfDevice,
                                                                                  ref propertyNames,
                                                                                  ref propertyValues);
            }
            catch (Exception ex)
            {
                exc = ex;
            }

            this.refreshCOMAdapterStatus(ret,
                                         exc);

            // No null checks are made here, so a successful call that leaves a ref array null
            // makes Array.ConvertAll throw ArgumentNullException to the caller.
            if (ret == E_MOBILE_DEVICE_STATUS.eSuccess)
            {
                object[] obpropertyNames = (object[])propertyNames;
                object[] obpropertyValues = (object[])propertyValues;

                String[] namesOfProperties = Array.ConvertAll<object, String>(obpropertyNames, ObjectToString);

                // Array.IndexOf takes the first exact, case-sensitive match. Example: names
                // ["Volume", "Mode"] with values [42, "on"] and nameOfProperty "Volume" give
                // position 0 and the text "42"; "volume" gives -1 and String.Empty.
                Int32 position = Array.IndexOf(namesOfProperties,
                                               nameOfProperty);

                if (position >= 0)
                {
                    // The type tests are independent ifs, not else-if; at most one can match a
                    // given boxed value.
                    if (obpropertyValues[position] is String)
                        result = (String)(obpropertyValues[position]);

                    if (obpropertyValues[position] is Int32)
                        result = ((Int32)(obpropertyValues[position])).ToString();

                    if (obpropertyValues[position] is Int64)
                        result = ((Int64)(obpropertyValues[position])).ToString();
                }
           }

            return result;
        }

        /// <summary>
        /// Looks up the current value's type first. That lookup is a separate server call that
        /// overwrites the adapter status, and the status seen afterwards is the one from the set.
        /// The text is then converted to match the type, so the server receives the same boxed type
        /// it reports. Text that does not convert gives false, with the exception in the status.
        /// </summary>
        public Boolean setPropertyValueByName(String nameOfDevice,
                                              String nameOfProperty,
                                              String valueOfProperty)
        {
            Exception exc = null;
            Boolean result = false;
            E_MOBILE_DEVICE_STATUS ret = E_MOBILE_DEVICE_STATUS.eNoActionDoneOnDevice;
            object propertyNames = new Object[1] { nameOfProperty };
            object propertyValues = new Object[1] { valueOfProperty };
            // A failed lookup or an absent property yields eObject, so the text is then sent to
            // the server unchanged as a string.
            E_COM_PROP_TYPE propertyType = getPropertyTypeByName(nameOfDevice,
                                                                 nameOfProperty);
            // result becomes true only for eSuccess; text that does not convert to the type, or a
            // thrown call, leaves it false.
            try
            {
                // Example: type eInt with text "12" sends a boxed Int32 12. Text "12.5" makes
                // Int32.Parse throw FormatException, the catch keeps ret at eNoActionDoneOnDevice,
                // and the status becomes eMethodHasThrownException without any set reaching the
                // server.
                if (propertyType == E_COM_PROP_TYPE.eInt)
                {
                    de.mirinia.quaberen.mobile.silverline2.presentation.Diagnostics.LogManager.Debug(this,
                                                                                             "Property of type int found.");
                
                    // cast from String to Int32
                    Int32 intValueOfProperty = Int32.Parse(valueOfProperty);

                    // write back value as Int32
                    propertyValues = new Object[1] {intValueOfProperty};
                }
                else if (propertyType == E_COM_PROP_TYPE.eString)
                {
                    de.mirinia.quaberen.mobile.silverline2.presentation.Diagnostics.LogManager.Debug(this,
                                                                                             "Property of type string found.");
            
                    // write back value as String
                    propertyValues = new Object[1] { valueOfProperty };
                }
                else if (propertyType == E_COM_PROP_TYPE.eLong)
                {
                    // Int64.Parse accepts the full 64-bit range, so text such as "3000000000",
                    // which would overflow in the Int32 branch, converts here.
                    de.mirinia.quaberen.mobile.silverline2.presentation.Diagnostics.LogManager.Debug(this,
                                                                                             "Property of type long found.");
            
                    // cast from String to Int64
                    Int64 longValueOfProperty = Int64.Parse(valueOfProperty);

                    // write back value as Int64
                    propertyValues = new Object[1] { longValueOfProperty };
                }
                else if (propertyType == E_COM_PROP_TYPE.eObject)
                {
                    // No conversion happens for eObject; the string goes to the server as it came.
                    de.mirinia.quaberen.mobile.silverline2.presentation.Diagnostics.LogManager.Debug(this,
                                                                                            "Property of type object found.");
                    propertyValues = new Object[1] { valueOfProperty };
                }

                // The property name and its value travel as one-element arrays, each at index 0.
                ret = (E_MOBILE_DEVICE_STATUS)this.devManager.DevicePropertiesSet(nameOfDevice,
                                                                                     ref propertyNames,
                                                                                     ref propertyValues);

                if (ret == E_MOBILE_DEVICE_STATUS.eSuccess)
                {
                    result = true;
                }
            }
            catch (Exception ex)
            {
                exc = ex;
            }

            this.refreshCOMAdapterStatus(ret,
                                         exc);

            return result;
        }

        /// <summary>
        /// Infers the type from the runtime type of the current value, read with a fresh
        /// DevicePropertiesGet. The starting eObject is kept when the call fails, when the name is
        /// absent, and when the value is null or of another type; only a failed call is logged.
        /// </summary>
        private E_COM_PROP_TYPE getPropertyTypeByName(String nameOfDevice,
                                                      String nameOfProperty)
        {
            E_COM_PROP_TYPE result = E_COM_PROP_TYPE.eObject;
            Exception exc = null;
            E_MOBILE_DEVICE_STATUS ret = E_MOBILE_DEVICE_STATUS.eNoActionDoneOnDevice;
            object propertyNames = new Object[0];
            object propertyValues = new Object[0];

            try
            {
                ret = (E_MOBILE_DEVICE_STATUS)this.devManager.DevicePropertiesGet(nameOfDevice,
                                                                                  ref propertyNames,
                                                                                  ref propertyValues);
            }
            catch (Exception ex)
            {
                exc = ex;
            }

            this.refreshCOMAdapterStatus(ret,
                                         exc);

            if (ret == E_MOBILE_DEVICE_STATUS.eSuccess)
            {
                object[] obpropertyNames = (object[])propertyNames;
                object[] obpropertyValues = (object[])propertyValues;

                String[] namesOfProperties = Array.ConvertAll<object, String>(obpropertyNames,
                                                                              ObjectToString);

                Int32 position = Array.IndexOf(namesOfProperties,
                                               nameOfProperty);
                if (position >= 0)
                {
                    if (obpropertyValues[position] is String)
                        result = E_COM_PROP_TYPE.eString;
                    else if (obpropertyValues[position] is Int32)
                        result = E_COM_PROP_TYPE.eInt;
                    else if (obpropertyValues[position] is Int64)
                        result = E_COM_PROP_TYPE.eLong;
                    else
                        result = E_COM_PROP_TYPE.eObject;
                }
            }
            else
            {
                de.mirinia.quaberen.mobile.silverline2.presentation.Diagnostics.LogManager.Error(this,
                                                                                        "Type of property: " +
                                                                                        nameOfProperty +
                                                                                        " could not be evaluated!");
            }

            return result;
        }

        /// <summary>
        /// The cast runs even when the call failed. A call that fails or throws without writing
        /// infoAccess leaves the boxed eUnknown placed there before it, so eUnknown is returned. On
        /// success the server must box the value as UInt32 for the cast to work.
        /// </summary>
        public E_COM_PROP_ACCESS_TYPE getPropertyAccessByName(String nameOfDevice,
                                                              String nameOfProperty)
        {
            Exception exc = null;
            E_COM_PROP_ACCESS_TYPE result = E_COM_PROP_ACCESS_TYPE.eUnknown;
            E_MOBILE_DEVICE_STATUS ret = E_MOBILE_DEVICE_STATUS.eNoActionDoneOnDevice;
            object infoDesc = new Object[0];
            object infoValues = new Object();
            // Pre-boxed as UInt32 so the unboxing after the call works even when the server leaves
            // this argument untouched.
            object infoAccess = (UInt32)E_COM_PROP_ACCESS_TYPE.eUnknown;
            object infoValueSet = new Object();

            try
            {
                ret = (E_MOBILE_DEVICE_STATUS)this.devManager.DevicePropertyInfoGet(nameOfDevice,
                                                                                    nameOfProperty,
                                                                                    ref infoAccess,
                                                                                    ref infoValueSet,
                                                                                    ref infoValues,
                                                                                    ref infoDesc);
            }
            catch (Exception ex)
            {
                exc = ex;
            }

            this.refreshCOMAdapterStatus(ret,
                                         exc);

            result = (E_COM_PROP_ACCESS_TYPE)(UInt32)infoAccess;

            return (result);
        }

        /// <summary>
        /// Same shape as getPropertyAccessByName: a failed call that writes nothing leaves the boxed
        /// eUnknown in infoValueSet. The UInt32 unboxing throws if the server boxed a different type.
        /// </summary>
        public E_COM_PROP_VALUESET_TYPE getPropertyValueSetTypeByName(String nameOfDevice,
                                                                      String nameOfProperty)
        {
            Exception exc = null;
            E_COM_PROP_VALUESET_TYPE result = E_COM_PROP_VALUESET_TYPE.eUnknown;
            E_MOBILE_DEVICE_STATUS ret = E_MOBILE_DEVICE_STATUS.eNoActionDoneOnDevice;
            object infoDesc = new Object[0];
            object infoValues = new Object();
            // Starts as a plain object; this method reads only infoValueSet.
            object infoAccess = new Object();
            object infoValueSet = (UInt32)E_COM_PROP_VALUESET_TYPE.eUnknown;

            try
            {
                ret = (E_MOBILE_DEVICE_STATUS)this.devManager.DevicePropertyInfoGet(nameOfDevice,
                                                                                    nameOfProperty,
                                                                                    ref infoAccess,
                                                                                    ref infoValueSet,
                                                                                    ref infoValues,
                                                                                    ref infoDesc);
            }
            catch (Exception ex)
            {
                exc = ex;
            }

            this.refreshCOMAdapterStatus(ret,
                                         exc);

            result = (E_COM_PROP_VALUESET_TYPE)(UInt32)infoValueSet;

            return result;
        }

        /// <summary>
        /// The returned strings are built from infoDesc, the last ref argument of
        /// DevicePropertyInfoGet; a failed call returns an empty array.
        /// </summary>
        public String[] getPropertyValueSetByName(String nameOfDevice,
                                                  String nameOfProperty)
        {
            Exception exc = null;
            String[] result = new String[0];
            E_MOBILE_DEVICE_STATUS ret = E_MOBILE_DEVICE_STATUS.eNoActionDoneOnDevice;
            object infoDesc = new Object[0];
            object infoValues = new Object();
            object infoAccess = new Object();
            object infoValueSet = new Object();

            try
            {
                ret = (E_MOBILE_DEVICE_STATUS)this.devManager.DevicePropertyInfoGet(nameOfDevice,
                                                                                    nameOfProperty,
                                                                                    ref infoAccess,
                                                                                    ref infoValueSet,
                                                                                    ref infoValues,
                                                                                    ref infoDesc);
            }
            catch (Exception ex)
            {
                exc = ex;
            }

            this.refreshCOMAdapterStatus(ret,
                                         exc);

            if (ret == E_MOBILE_DEVICE_STATUS.eSuccess)
            {
                // infoDesc must come back as an object array for this cast; a null infoDesc after
                // success makes Array.ConvertAll throw.
                object[] obInfoDesc = (object[])infoDesc;

                result = Array.ConvertAll<object, String>(obInfoDesc, ObjectToString);
            }

            return result;
        }

        /// <summary>
        /// Action names of one device in the server's order, or an empty array when the call fails.
        /// </summary>
        public String[] getAllActionsOfDevice(String nameOfDevice)
        {
            Exception exc = null;
            String[] result = new String[0];
            E_MOBILE_DEVICE_STATUS ret = E_MOBILE_DEVICE_STATUS.eNoActionDoneOnDevice;
            object actionStrings = new Object[0];

            try
            {
                ret = (E_MOBILE_DEVICE_STATUS)this.devManager.DeviceActionsEnum(nameOfDevice,
                                                                                ref actionStrings);
            }
            catch (Exception ex)
            {
                exc = ex;
            }

            this.refreshCOMAdapterStatus(ret,
                                         exc);

            if (ret == E_MOBILE_DEVICE_STATUS.eSuccess)
            {
                object[] obActions = (object[])actionStrings;

                result = Array.ConvertAll<object, String>(obActions, ObjectToString);
            }

            return (result);
        }

        /// <summary>
        /// Runs one named action with an empty parameters object. True only when the server returns
        /// eSuccess; a thrown call or any other code gives false, with the details in the status
        /// fields.
        /// </summary>
        public Boolean executeActionOfDevice(String nameOfDevice,
                                             String nameOfAction)
        {
            Exception exc = null;
            Boolean result = false;
            E_MOBILE_DEVICE_STATUS ret = E_MOBILE_DEVICE_STATUS.eNoActionDoneOnDevice;
            object parameters = new Object();

            try
            {
                ret = (E_MOBILE_DEVICE_STATUS)this.devManager.DeviceActionExecute(nameOfDevice,
                                                                                  nameOfAction,
                                                                                  ref parameters);

                // The result is set inside the try, so an exception thrown by the call leaves it
                // false.
                if (ret == E_MOBILE_DEVICE_STATUS.eSuccess)
                {
                    result = true;
                }
            }
            catch (Exception ex)
            {
                exc = ex;
            }

            this.refreshCOMAdapterStatus(ret,
                                         exc);

            return (result);
        }

        public String[] getAllEventsOfDevice(String nameOfDevice)
        {
            Exception exc = null;
            String[] result = new String[0];
            E_MOBILE_DEVICE_STATUS ret = E_MOBILE_DEVICE_STATUS.eNoActionDoneOnDevice;
            object eventStrings = new Object[0];

            try
            {
                ret = (E_MOBILE_DEVICE_STATUS)this.devManager.DeviceEventsEnum(nameOfDevice,
                                                                               ref eventStrings);
            }
            catch (Exception ex)
            {
                exc = ex;
            }

            this.refreshCOMAdapterStatus(ret,
                                         exc);

            if (ret == E_MOBILE_DEVICE_STATUS.eSuccess)
            {
                object[] obEvents = (object[])eventStrings;

                result = Array.ConvertAll<object, String>(obEvents, ObjectToString);
            }

            return (result);
        }

        /// <summary>
        /// Registers an event sink on the server. On success the returned cookie is stored under
        /// "device,event": for "Pump1" and "pressed" with cookie 7 the key is "Pump1,pressed" and
        /// the value "7". The starting -1 is never stored, because storing happens only after
        /// eSuccess.
        /// </summary>
        public Boolean getRegisteredForEventOfDevice(String nameOfDevice,
                                                     String nameOfEvent)
        {
            Exception exc = null;
            Boolean result = false;
            E_MOBILE_DEVICE_STATUS ret = E_MOBILE_DEVICE_STATUS.eNoActionDoneOnDevice;
            Int32 cookieOfEvent = -1;

            try
            {
                ret = (E_MOBILE_DEVICE_STATUS)this.devManager.EventSinkRegister(nameOfDevice,
                                                                                     nameOfEvent,
                                                                                     ref cookieOfEvent);
            }
            catch (Exception ex)
            {
                exc = ex;
            }

            this.refreshCOMAdapterStatus(ret,
                                         exc);

            if (ret == E_MOBILE_DEVICE_STATUS.eSuccess)
            {
                // Add appends rather than replaces, so a repeated registration of the same pair
                // leaves two cookies under one key, and getEventCookieByDeviceAndEvent then
                // returns -1 for it.
                this.eventCookies.Add(nameOfDevice + "," + nameOfEvent,
                                      cookieOfEvent.ToString());
                
                result = true;
            }

            return (result);
        }

        /// <summary>
        /// Asks the server to drop the sink for this cookie and, on success, removes the cookie
        /// text from the local key that holds it; the key's other cookies stay. Cookies are
        /// compared as strings, so the cookie is matched in the decimal form that ToString gives
        /// when it is stored at registration.
        /// </summary>
        public Boolean getUnregisteredForEventOfDeviceByEventCookie(Int32 cookieOfEvent)
        {
            Exception exc = null;
            Boolean result = false;
            E_MOBILE_DEVICE_STATUS ret = E_MOBILE_DEVICE_STATUS.eNoActionDoneOnDevice;

            try
            {
                ret = (E_MOBILE_DEVICE_STATUS)this.devManager.EventSinkUnregister(cookieOfEvent);
            }
            catch (Exception ex)
            {
                exc = ex;
            }

            this.refreshCOMAdapterStatus(ret,
                                         exc);

            if (ret == E_MOBILE_DEVICE_STATUS.eSuccess)
            {
                // delete event cookie
                for (Int32 index = 0; index < this.eventCookies.Count; index++)
                {
                    String key;
                    String cookie;

                    String[] cookies = this.eventCookies.GetValues(index);

                    for (Int32 j = 0; j <= cookies.GetUpperBound(0); j++)
                    {
                        cookie = cookies[j];
                        key = this.eventCookies.Keys[index];

                        if (cookie == cookieOfEvent.ToString())
                        {
                            // Remove drops the whole key, so its other cookies are added back.
                            this.eventCookies.Remove(key);
                            foreach (String other in cookies)
                                if (other != cookie)
                                    this.eventCookies.Add(key, other);
                        }
                    }
                }

                // The result is true whenever the server accepted the unregistration, whether or
                // not a matching cookie was stored locally.
                result = true;
            }

            return (result);
        }

        /// <summary>
        /// Registers every event of each device and returns true only if all registrations succeed,
        /// with only the first nine devices in the server's list visited. A failed registration
        /// does not stop the loops. If getAllDevices fails it returns an empty array, the loop does
        /// not run and the result stays true; a thrown exception, such as one from a null name in a
        /// returned list, stops everything and gives false.
        /// </summary>
        public Boolean getRegisterdForAllEventsOfAllDevices()
        {
            Boolean result = true;

            try
            {
                String[] devices = this.getAllDevices();

                // GetUpperBound(0) is Length - 1, so an empty array gives -1 and the body never
                // runs.
                for (Int32 i = 0; ((i <= devices.GetUpperBound(0)) && (i < 9)); i++)
                {
                    String[] events = getAllEventsOfDevice(devices[i]);

                    for (Int32 j = 0; j <= events.GetUpperBound(0); j++)
                        if (this.getRegisteredForEventOfDevice(devices[i],
                                                                events[j]) == false)
                            result = false;
                }
            }
            catch (Exception ex)
            {
                de.mirinia.quaberen.mobile.silverline2.presentation.Diagnostics.LogManager.Error(this,
                                                                                        "Error on registering for an event of a device!",
                                                                                        ex);
                result = false;
            }

            return (result);
        }

        /// <summary>
        /// Unregisters every stored cookie. The cookies are copied into an array first, so the
        /// removals from eventCookies during the loop do not change what is iterated. Each failure
        /// sets the result to false, but the loop goes on.
        /// </summary>
        public Boolean getUnregisteredForAllEventsOfAllDevices()
        {
            Boolean result = true;

            // Called before the try, so an exception from parsing the stored cookies reaches the
            // caller instead of producing false.
            Int32[] eventCookies = this.getAllEventCookies();

            try
            {
                // With nothing registered the array is empty, GetUpperBound(0) is -1, the loop is
                // skipped and true is returned.
                for (Int32 i = 0; i <= eventCookies.GetUpperBound(0); i++)
                {
                    if (this.getUnregisteredForEventOfDeviceByEventCookie(eventCookies[i]) == false)
                        result = false;
                }
            }
            catch (Exception ex)
            {
                de.mirinia.quaberen.mobile.silverline2.presentation.Diagnostics.LogManager.Error(this,
                                                                                        "Error on unregistering for an event of a device!",
                                                                                        ex);
                result = false;
            }

            return (result);
        }

        /// <summary>
        /// Returns every stored cookie: first the first value of each key, then the further values
        /// of keys that hold several cookies. For example, two registrations of "Key1,pressed"
        /// yield two entries. Int32.Parse throws if a stored value is not numeric; only
        /// cookie.ToString() values are ever added.
        /// </summary>
        public Int32[] getAllEventCookies()
        {
            Int32[] eventCookies = new Int32[0];

            Array.Resize(ref eventCookies,
                         this.eventCookies.Count);

            for (Int32 i = 0; i < this.eventCookies.Count; i++)
            {
                String[] values = this.eventCookies.GetValues(i);

                eventCookies[i] = Int32.Parse(values[0]);

                // Example: key A with ["5", "6"] and key B with ["7"] start an array of length 2;
                // 5 goes to index 0, 6 is appended at index 2, and 7 goes to index 1, so the
                // result is [5, 7, 6].
                for (Int32 j = 1; j < values.Length; j++)
                {
                    Array.Resize(ref eventCookies, eventCookies.Length + 1);
                    eventCookies[eventCookies.Length - 1] = Int32.Parse(values[j]);
                }
            }

            return eventCookies;
        }

        /// <summary>
        /// Returns the one cookie stored for this pair, or -1 when the pair has none or more than
        /// one. The key is built the same way as at registration, and its lookup ignores case.
        /// </summary>
        public Int32 getEventCookieByDeviceAndEvent(String nameOfDevice,
                                                    String nameOfEvent)
        {
            Int32 result = -1;

            // A missing key gives null from GetValues, which the null check turns into -1.
            String[] values = this.eventCookies.GetValues(nameOfDevice + "," + nameOfEvent);

            if ((null != values) && (1 == values.Length))
            {
                result = Int32.Parse(values[0]);
            }

            return result;
        }

        /// <summary>
        /// Deletes a profile by name; true only on eSuccess, otherwise the status fields hold the
        /// server's code or the exception.
        /// </summary>
        public Boolean deleteEventProfileByName(String nameOfEventProfile)
        {
            Exception exc = null;
            Boolean result = false;
            E_MOBILE_DEVICE_STATUS ret = E_MOBILE_DEVICE_STATUS.eNoActionDoneOnDevice;

            try
            {
                ret = (E_MOBILE_DEVICE_STATUS)this.devManager.EventProfileDelete(nameOfEventProfile);

                if (ret == E_MOBILE_DEVICE_STATUS.eSuccess)
                {
                    result = true;
                }
            }
            catch (Exception ex)
            {
                exc = ex;
            }

            this.refreshCOMAdapterStatus(ret,
                                         exc);

            return (result);
        }

        /// <summary>
        /// actionType is passed to the server as the given text without any checking; the result is
        /// true only on eSuccess.
        /// </summary>
        public Boolean createEventProfile(String nameOfEventProfile,
                                          String nameOfDevice,
                                          String nameOfEvent,
                                          String actionType)
        {
            Exception exc = null;
            Boolean result = false;
            E_MOBILE_DEVICE_STATUS ret = E_MOBILE_DEVICE_STATUS.eNoActionDoneOnDevice;

            try
            {
                ret = (E_MOBILE_DEVICE_STATUS)this.devManager.EventProfileCreate(nameOfEventProfile,
                                                                                     nameOfDevice,
                                                                                     nameOfEvent,
                                                                                     actionType);
                if (ret == E_MOBILE_DEVICE_STATUS.eSuccess)
                {
                    result = true;
                }
            }
            catch (Exception ex)
            {
                exc = ex;
            }

            this.refreshCOMAdapterStatus(ret,
                                         exc);

            return (result);
        }

        /// <summary>
        /// Reads the profile as three arrays returned together by one EventProfilePropertiesGet
        /// call. All three stay empty unless the call succeeds and none of the returned arrays is
        /// null.
        /// </summary>
        private void getAllPropertyListsOfEventProfile(String nameOfEventProfile,
                                                       out String[] devices,
                                                       out String[] propertyNames,
                                                       out String[] propertyValues)
        {
            Exception exc = null;
            propertyNames = new String[0];
            propertyValues = new String[0];
            devices = new String[0];
            E_MOBILE_DEVICE_STATUS ret = E_MOBILE_DEVICE_STATUS.eNoActionDoneOnDevice;
            object devicesInProfile = new Object[0];
            object propertyNamesPerDevice = new Object[0];
            object propertyValuesPerDevice = new Object[0];

            try
            {
                ret = (E_MOBILE_DEVICE_STATUS)this.devManager.EventProfilePropertiesGet(
                nameOfEventProfile,
                ref devicesInProfile,
                ref propertyNamesPerDevice,
                ref propertyValuesPerDevice);
            }
            catch (Exception ex)
            {
                exc = ex;
            }

            this.refreshCOMAdapterStatus(ret,
                                         exc);

            if (ret == E_MOBILE_DEVICE_STATUS.eSuccess
                &&
                devicesInProfile != null
                &&
                propertyNamesPerDevice != null
                &&
                propertyValuesPerDevice != null)
            {
                object[] obDevices = (object[])devicesInProfile;
                object[] obPropertyNames = (object[])propertyNamesPerDevice;
                object[] obPropertyValues = (object[])propertyValuesPerDevice;

                devices = Array.ConvertAll<object, String>(obDevices, ObjectToString);
                propertyNames = Array.ConvertAll<object, String>(obPropertyNames, ObjectToString);
                propertyValues = Array.ConvertAll<object, String>(obPropertyValues, ObjectToString);
            }
        }

        /// <summary>
        /// Collects the names and values for one device from the parallel profile arrays. The
        /// buffers start with 32 entries and take the profile's length once it is read. They are
        /// trimmed to the real count at the end, so an absent device gives two empty arrays.
        /// </summary>
        private void getAllPropertyListsByDeviceNameOfEventProfile(String nameOfEventProfile,
                                                                   String nameOfDevice,
                                                                   out String[] propertyNames,
                                                                   out String[] propertyValues)
        {
            Exception exc = null;
            propertyNames = new String[32];
            propertyValues = new String[32];
            String[] devices = new String[0];
            String[] allPropertyNames = new String[0];
            String[] allPropertyValues = new String[0];
            E_MOBILE_DEVICE_STATUS ret = E_MOBILE_DEVICE_STATUS.eNoActionDoneOnDevice;
            object devicesInProfile = new Object[0];
            object propertyNamesPerDevice = new Object[0];
            object propertyValuesPerDevice = new Object[0];

            try
            {
                ret = (E_MOBILE_DEVICE_STATUS)this.devManager.EventProfilePropertiesGet(
                nameOfEventProfile,
                ref devicesInProfile,
                ref propertyNamesPerDevice,
                ref propertyValuesPerDevice);
            }
            catch (Exception ex)
            {
                exc = ex;
            }

            this.refreshCOMAdapterStatus(ret,
                                         exc);

            Int32 valueCount = 0;

            if (ret == E_MOBILE_DEVICE_STATUS.eSuccess
                &&
                devicesInProfile != null
                &&
                propertyNamesPerDevice != null
                &&
                propertyValuesPerDevice != null)
            {
                
                object[] obDevices              = (object[])devicesInProfile;
                object[] obAllPropertyNames     = (object[])propertyNamesPerDevice;
                object[] obAllPropertyValues    = (object[])propertyValuesPerDevice;

                allPropertyNames                = Array.ConvertAll<object, String>(obAllPropertyNames,
                                                                                   ObjectToString);
                allPropertyValues               = Array.ConvertAll<object, String>(obAllPropertyValues,
                                                                                   ObjectToString);
                devices                         = Array.ConvertAll<object, String>(obDevices,
                                                                                   ObjectToString);

                Array.Resize(ref propertyNames, devices.Length);
                Array.Resize(ref propertyValues, devices.Length);

                // Example: devices ["A", "B", "A"] with names ["x", "y", "z"] and nameOfDevice "A"
                // copy x and z, valueCount becomes 2, and the final resize turns the three-slot
                // buffers into two. The name and value arrays must be at least as long as devices,
                // or indexing throws IndexOutOfRangeException.
                for (int i = 0; i < devices.Length; i++)
                {
                    if (devices[i] == nameOfDevice)
                    {
                        propertyNames[valueCount] = allPropertyNames[i];
                        propertyValues[valueCount] = allPropertyValues[i];
                        valueCount++;
                    }
                }
            }

            // Resizing to valueCount drops the unused tail of the buffers.
            Array.Resize(ref propertyNames, valueCount);
            Array.Resize(ref propertyValues, valueCount);
        }

        /// <summary>
        /// Each of these three public getters makes its own EventProfilePropertiesGet call and
        /// keeps one of the three arrays, so reading all three costs three server calls and each
        /// refreshes the status fields.
        /// </summary>
        public String[] getAllDevicesOfEventProfile(String nameOfEventProfile)
        {
            String[] devices;
            String[] propertyNames;
            String[] propertyValues;

            this.getAllPropertyListsOfEventProfile(nameOfEventProfile,
                                                   out devices,
                                                   out propertyNames,
                                                   out propertyValues);

            return (devices);
        }

        /// <summary>
        /// Property names of the profile, in the same order as the devices returned by
        /// getAllDevicesOfEventProfile for the same profile.
        /// </summary>
        public String[] getAllPropertyNamesOfEventProfile(String nameOfEventProfile)
        {
            String[] devices;
            String[] propertyNames;
            String[] propertyValues;

            this.getAllPropertyListsOfEventProfile(nameOfEventProfile,
                                                   out devices,
                                                   out propertyNames,
                                                   out propertyValues);

            return (propertyNames);
        }

        /// <summary>
        /// Property values of the profile, position for position with
        /// getAllPropertyNamesOfEventProfile.
        /// </summary>
        public String[] getAllPropertyValuesOfEventProfile(String nameOfEventProfile)
        {
            String[] devices;
            String[] propertyNames;
            String[] propertyValues;

            this.getAllPropertyListsOfEventProfile(nameOfEventProfile,
                                                   out devices,
                                                   out propertyNames,
                                                   out propertyValues);

            return (propertyValues);
        }

        /// <summary>
        /// Looks the property up among the names and values the profile holds for the device.
        /// A property missing from the profile gives String.Empty.
        /// </summary>
        public String getPropertyValueByPropertyNameOfEventProfile(String nameOfEventProfile,
                                                                   String nameOfDevice,
                                                                   String nameOfProperty)
        {
            String[] propertyNames = new String[0];
            String[] propertyValues = new String[0];
            String result= String.Empty;

            this.getAllPropertyListsByDeviceNameOfEventProfile(nameOfEventProfile,
                                                               nameOfDevice,
                                                               out propertyNames,
                                                               out propertyValues);

            // The first exact match wins; if the profile lists the property twice for this device,
            // the earlier value is returned.
            Int32 position = Array.IndexOf<String>(propertyNames,
                                                   nameOfProperty);

            if(position >= 0)
            {
                result = propertyValues[position];
            }

            return (result);
        }

        /// <summary>
        /// Writes one property only if its name already appears somewhere in the profile; the check
        /// ignores which device holds it. When the name is absent, no set is sent and false is
        /// returned, and the status fields still show the result of the read.
        /// </summary>
        public Boolean setPropertyValueByPropertyNameOfEventProfile(String nameOfEventProfile,
                                                                    String nameOfDevice,
                                                                    String nameOfProperty,
                                                                    String valueOfProperty)
        {
            Exception exc = null;
            Boolean result = false;
            E_MOBILE_DEVICE_STATUS ret = E_MOBILE_DEVICE_STATUS.eNoActionDoneOnDevice;
            object propertyNames = new Object[1] { nameOfProperty };
            object propertyValues = new Object[1] { valueOfProperty };
            object devices = new Object[1] { nameOfDevice };
            String[] devicesInProfile = new String[0];
            String[] propertyNamesInProfile = new String[0];
            String[] propertyValuesInProfile = new String[0];

            this.getAllPropertyListsOfEventProfile(nameOfEventProfile,
                                                   out devicesInProfile,
                                                   out propertyNamesInProfile,
                                                   out propertyValuesInProfile);

            if(Array.IndexOf(propertyNamesInProfile, nameOfProperty) >= 0)
            {
                try
                {
                    ret = (E_MOBILE_DEVICE_STATUS)this.devManager.EventProfilePropertiesSet(
                                                                                     nameOfEventProfile,
                                                                                     ref devices,
                                                                                     ref propertyNames,
                                                                                     ref propertyValues);
                }
                catch (Exception ex)
                {
                    exc = ex;
                }

                this.refreshCOMAdapterStatus(ret,
                                             exc);

                if (ret == E_MOBILE_DEVICE_STATUS.eSuccess)
                {
                    result = true;
                }
            }

            return (result);
        }

        /// <summary>
        /// Sends the three caller arrays in one EventProfilePropertiesSet call; true only on
        /// eSuccess. A null input array makes Array.ConvertAll throw ArgumentNullException before
        /// any server call, outside the try.
        /// </summary>
        public Boolean setPropertiesOfEventProfile(String nameOfEventProfile,
                                                   String[] nameOfDevices,
                                                   String[] nameOfProperties,
                                                   String[] valueOfProperties)
        {
            Exception exc = null;
            Boolean result = false;
            E_MOBILE_DEVICE_STATUS ret = E_MOBILE_DEVICE_STATUS.eNoActionDoneOnDevice;

            // ObjectToString fits as a String-to-Object converter because a string argument is
            // accepted as object and its string result is an object, so each element passes
            // through as the same text.
            object propertyNames = Array.ConvertAll <String, Object> (nameOfProperties,
                                                                       ObjectToString);

            object propertyValues = Array.ConvertAll <String, Object> (valueOfProperties,
                                                                        ObjectToString);

            object devices = Array.ConvertAll<String, Object> (nameOfDevices,
                                                                      ObjectToString);

            try
            {
                 ret = (E_MOBILE_DEVICE_STATUS)this.devManager.EventProfilePropertiesSet(nameOfEventProfile,
                                                                                         ref devices,
                                                                                         ref propertyNames,
                                                                                         ref propertyValues);
            }
            catch (Exception ex)
            {
                exc = ex;
            }

            this.refreshCOMAdapterStatus(ret,
                                         exc);

            if (ret == E_MOBILE_DEVICE_STATUS.eSuccess)
            {
                result = true;
            }

            return (result);
        }

        /// <summary>
        /// Same pattern for attributes: names and values are turned into object arrays and sent in
        /// one call; true only on eSuccess.
        /// </summary>
        public Boolean setAttributesOfEventProfile(String nameOfEventProfile,
                                                   String[] nameOfAttributes,
                                                   String[] valueOfAttributes)
        {
            Exception exc = null;
            Boolean result = false;
            E_MOBILE_DEVICE_STATUS ret = E_MOBILE_DEVICE_STATUS.eNoActionDoneOnDevice;

            object attributeNames = Array.ConvertAll<String, Object>(nameOfAttributes,
                                                                    ObjectToString);

            object attributeValues = Array.ConvertAll<String, Object>(valueOfAttributes,
                                                                      ObjectToString);

            try
            {
                ret = (E_MOBILE_DEVICE_STATUS)this.devManager.EventProfileAttributesSet(nameOfEventProfile,
                                                                                             ref attributeNames,
                                                                                             ref attributeValues);
            }
            catch (Exception ex)
            {
                exc = ex;
            }

            this.refreshCOMAdapterStatus(ret,
                                         exc);

            if (ret == E_MOBILE_DEVICE_STATUS.eSuccess)
            {
                result = true;
            }

            return (result);
        }

        /// <summary>
        /// Returns just the profile names from EventProfilesEnum, or an empty array when the call
        /// fails.
        /// </summary>
        public String[] getAllEventProfiles()
        {
            Exception exc = null;
            String[] result = new String[0];
            E_MOBILE_DEVICE_STATUS ret = E_MOBILE_DEVICE_STATUS.eNoActionDoneOnDevice;
            object eventProfileNames = new Object[0];
            object triggeredEventNames = new Object[0];
            object actions = new Object[0];
            object actionStrings = new Object[0];
            object descriptions = new Object();

            try
            {
                ret = (E_MOBILE_DEVICE_STATUS)this.devManager.EventProfilesEnum(
                                                                             ref eventProfileNames,
                                                                             ref triggeredEventNames,
                                                                             ref actions,
                                                                             ref actionStrings,
                                                                             ref descriptions);
            }
            catch (Exception ex)
            {
                exc = ex;
            }

            this.refreshCOMAdapterStatus(ret,
                                         exc);

            if (ret == E_MOBILE_DEVICE_STATUS.eSuccess)
            {
                object[] obEventProfileNames = (object[])eventProfileNames;

                result = Array.ConvertAll<object, String>(obEventProfileNames, ObjectToString);
            }

            return (result);
        }

        public String[] getAllEventsOfEventProfile(String nameOfEventProfile)
        {
            Exception exc = null;
            String[] result = new String[0];
            E_MOBILE_DEVICE_STATUS ret = E_MOBILE_DEVICE_STATUS.eNoActionDoneOnDevice;
            object eventNames = new Object[0];

            this.refreshCOMAdapterStatus(ret,
                                         exc);

            if (ret == E_MOBILE_DEVICE_STATUS.eSuccess)
            {
                object[] obEventNames = (object[])eventNames;

                result = Array.ConvertAll<object, String>(obEventNames, ObjectToString);
            }

            return (result);
        }

        /// <summary>
        /// Writes one attribute, but only after a fresh read shows the name already exists in the
        /// profile; an attribute name not in the profile is never sent and gives false.
        /// </summary>
        public Boolean setAttributeValueByAttributeNameOfEventProfile(String nameOfEventProfile,
                                                                      String nameOfAttribute,
                                                                      String valueOfAttribute)
        {
            Exception exc = null;
            Boolean result = false;
            E_MOBILE_DEVICE_STATUS ret = E_MOBILE_DEVICE_STATUS.eNoActionDoneOnDevice;
            object attributeNames = new Object[1] { nameOfAttribute };
            object attributeValues = new Object[1] { valueOfAttribute };
            String[] attributeNamesInProfile = new String[0];
            String[] attributeValuesInProfile = new String[0];

            this.getAllAttributeListsOfEventProfile(nameOfEventProfile,
                                                    out attributeNamesInProfile,
                                                    out attributeValuesInProfile);

            if (Array.IndexOf(attributeNamesInProfile, nameOfAttribute) >= 0)
            {
                try
                {
                    ret = (E_MOBILE_DEVICE_STATUS)this.devManager.EventProfileAttributesSet(nameOfEventProfile,
                                                                                                 ref attributeNames,
                                                                                                 ref attributeValues);
                }
                catch (Exception ex)
                {
                    exc = ex;
                }

                this.refreshCOMAdapterStatus(ret,
                                             exc);

                if (ret == E_MOBILE_DEVICE_STATUS.eSuccess)
                {
                    result = true;
                }
            }

            return (result);
        }

        /// <summary>
        /// Reads all attributes and picks the value at the name's first exact match; a missing name
        /// or a failed read gives String.Empty. The value list must be at least as long as the name
        /// list for the index to be valid.
        /// </summary>
        public String getAttributeValueByAttributeNameOfEventProfile(String nameOfEventProfile,
                                                                     String nameOfAttribute)
        {
            String result = String.Empty;
            String[] attributeNames = new String[0];
            String[] attributeValues = new String[0];

            this.getAllAttributeListsOfEventProfile(nameOfEventProfile,
                                                    out attributeNames,
                                                    out attributeValues);

            Int32 position = Array.IndexOf<String>(attributeNames,
                                                   nameOfAttribute);

            if(position >= 0)
            {
                result = attributeValues[position];
            }

            return result;
        }

        /// <summary>
        /// Attribute values in the server's order; each call makes its own
        /// EventProfileAttributesGet, so pairing it with getAllAttributeNamesOfEventProfile means
        /// two separate reads.
        /// </summary>
        public String[] getAllAttributeValuesOfEventProfile(String nameOfEventProfile)
        {
            String[] attributeNames = new String[0];
            String[] attributeValues = new String[0];

            this.getAllAttributeListsOfEventProfile(nameOfEventProfile,
                                                    out attributeNames,
                                                    out attributeValues);

            return (attributeValues);
        }

        /// <summary>
        /// Attribute names in the server's order, position for position with
        /// getAllAttributeValuesOfEventProfile when both reads see the same profile.
        /// </summary>
        public String[] getAllAttributeNamesOfEventProfile(String nameOfEventProfile)
        {
            String[] attributeNames = new String[0];
            String[] attributeValues = new String[0];

            this.getAllAttributeListsOfEventProfile(nameOfEventProfile,
                                                    out attributeNames,
                                                    out attributeValues);

            return (attributeNames);
        }

        /// <summary>
        /// Reads the profile's attributes as two arrays in matching order; both stay empty unless
        /// the call succeeds and neither returned list is null.
        /// </summary>
        private void getAllAttributeListsOfEventProfile(String nameOfEventProfile,
                                                        out String[] attributeNames,
                                                        out String[] attributeValues)
        {
            Exception exc = null;
            attributeNames = new String[0];
            attributeValues = new String[0];
            E_MOBILE_DEVICE_STATUS ret = E_MOBILE_DEVICE_STATUS.eNoActionDoneOnDevice;
            object AttributeNameList = new Object[0];
            object AttributeValueList = new Object[0];

            try
            {
                ret = (E_MOBILE_DEVICE_STATUS)this.devManager.EventProfileAttributesGet(
                                                                                   nameOfEventProfile,
                                                                                   ref AttributeNameList,
                                                                                   ref AttributeValueList);
            }
            catch (Exception ex)
            {
                exc = ex;
            }

            this.refreshCOMAdapterStatus(ret,
                                         exc);

            if (ret == E_MOBILE_DEVICE_STATUS.eSuccess
                &&
                AttributeNameList != null
                &&
                AttributeValueList != null)
            {
                object[] obAttributeNames = (object[])AttributeNameList;
                object[] obAttributeValues = (object[])AttributeValueList;

                attributeNames = Array.ConvertAll<object, String>(obAttributeNames, ObjectToString);
                attributeValues = Array.ConvertAll<object, String>(obAttributeValues, ObjectToString);
            }
        }
	}
}
