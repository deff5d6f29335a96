/*
 * Tests the sets a ProcessLayer builds for each tool name against the device manager's data and
 * events files. The constructor runs Dispose first, so each test starts from the seed data and an
 * empty events file, and then opens a COMAdapter to check what the sets wrote. Set builds a new
 * ProcessLayer each call, so asking again yields a second set that reads the stored values afresh;
 * this is how round trips are checked. The event tests open channels, append lines to the events
 * file and wait for SetEvent handlers.
 */
using System;
using System.IO;
using System.Threading;
using BlMDevMg;
using de.mirinia.quaberen.mobile.silverline2.presentation.exceptions;
using de.mirinia.quaberen.mobile.silverline2.presentation.gui.com_adapter;
using de.mirinia.quaberen.mobile.silverline2.presentation.gui.process_layer;
using Xunit;

namespace Silverline2.Tests
{
    /// <summary>
    /// The sets as the programs build them, against the device manager stand-in; every test starts from a
    /// fresh copy of the seed data and leaves the seed behind.
    /// </summary>
    public class ProcessLayerTests : IDisposable
    {
        /// <summary>
        /// The seed is kept apart from the live data file, which the tests change.
        /// </summary>
        static readonly string Seed = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ProcessLayerTests", "BlMDevMgData.xml");
        readonly COMAdapter devices;

        public ProcessLayerTests()
        {
            // Reusing Dispose resets both files before the COMAdapter is created, so the adapter
            // starts on the seed.
            Dispose();
            devices = new COMAdapter();
        }

        public void Dispose()
        {
            File.Copy(Seed, CBlMDevMgObjClass.DataFile, true);
            File.WriteAllText(CBlMDevMgObjClass.EventsFile, "");
        }

        static T Set<T>(string toolName)
        {
            // If the tool's set is not a T, the cast throws InvalidCastException.
            return (T)new ProcessLayer(toolName).ConcreteSet;
        }

        [Fact]
        public void FanLevelRoundTripsWithinItsRange()
        {
            FanSet fan = Set<FanSet>("Fan Control");
            // Levels 0 to 4 are accepted. Both 5 and -1 return false and leave 4 stored, which a
            // second set reads back.
            Assert.True(fan.SetFanSettingValue(4));
            Assert.False(fan.SetFanSettingValue(5));
            Assert.False(fan.SetFanSettingValue(-1));
            Assert.Equal(4, Set<FanSet>("Fan Control").GetFanSettingValue());
        }

        [Fact]
        public void ShockSensorLevelZeroSwitchesProtectionOffAndOtherLevelsOn()
        {
            GSensorSet sensor = Set<GSensorSet>("Shock Sensor Utility");
            // Level 0 sets ProtectionEnabled to NO, and level 3 sets it back to YES; 4 is out of
            // range and returns false.
            Assert.True(sensor.SetGSensorSettingValue(0, true));
            Assert.Equal("NO", devices.getPropertyValueByName("ShockSensor 1", "ProtectionEnabled"));
            Assert.Equal(0, sensor.GetGSensorSettingValue(false));
            Assert.False(sensor.SetGSensorSettingValue(4, false));
            Assert.True(sensor.SetGSensorSettingValue(3, false));
            Assert.Equal("YES", devices.getPropertyValueByName("ShockSensor 1", "ProtectionEnabled"));
            Assert.Equal(3, Set<GSensorSet>("Shock Sensor Utility").GetGSensorSettingValue(true));

            // with no sensor present the level reads as off
            File.WriteAllText(CBlMDevMgObjClass.DataFile, File.ReadAllText(CBlMDevMgObjClass.DataFile).Replace("SHOCK_SENSOR", "NONE"));
            // The same set reads the data file again, so after SHOCK_SENSOR is replaced with NONE
            // it finds no sensor and reports 0.
            Assert.Equal(0, sensor.GetGSensorSettingValue(false));
        }

        [Fact]
        public void WirelessSettingsGoToTheProfileAndWithSwitchNowToTheDevices()
        {
            WirelessSet wireless = Set<WirelessSet>("Wireless Selector");
            DeviceSet[] list = wireless.GetDeviceList();
            // Only the three wireless devices are listed, and in this order.
            Assert.Equal(new[] { "WLAN 1", "Bluetooth 1", "UMTS 1" }, Array.ConvertAll(list, d => d.Id));
            // A StatusGUI of 0 asks for the device to be off, which is stored as DisabledInAp.
            list[0].StatusGUI = 0;
            Assert.True(wireless.SetUserSettingsForWireless(list));
            Assert.Equal("DisabledInAp", devices.getPropertyValueByPropertyNameOfEventProfile("Button 5 pressed A", "WLAN 1", "Status"));
            // Without SwitchDevicesNow only the A profile of button 5 changes, and the device
            // keeps EnabledInAp.
            Assert.Equal("EnabledInAp", devices.getPropertyValueByName("WLAN 1", "Status"));

            // With SwitchDevicesNow the device changes as well. Setting
            // AskUserBeforeSwitchingDevices to false stores ConfirmationDialog as NO.
            wireless.SwitchDevicesNow = true;
            wireless.AskUserBeforeSwitchingDevices = false;
            Assert.True(wireless.SetUserSettingsForWireless(list));
            Assert.Equal("DisabledInAp", devices.getPropertyValueByName("WLAN 1", "Status"));
            Assert.Equal("NO", devices.getAttributeValueByAttributeNameOfEventProfile("Button 5 pressed A", "ConfirmationDialog"));
            Assert.Equal(0, Set<WirelessSet>("Wireless Selector").GetDeviceList()[0].StatusGUI);

            // Defaults remove every device from the profile and set ConfirmationDialog back to
            // YES.
            Assert.True(wireless.SetDefaultSettingsForWireless());
            Assert.Empty(devices.getAllDevicesOfEventProfile("Button 5 pressed A"));
            Assert.Equal("YES", devices.getAttributeValueByAttributeNameOfEventProfile("Button 5 pressed A", "ConfirmationDialog"));
        }

        [Fact]
        public void SwitchingNowWorksWhileTheButtonProfileInfoIsStillEmpty()
        {
            // a button profile the application button set creates itself carries an empty Info
            devices.deleteEventProfileByName("Button 5 pressed");
            // Building the application button set recreates the deleted "Button 5 pressed" profile
            // with an empty Info, which the wireless switch-now path must still handle.
            Set<ApplicationButtonSet>("Application Button Utility");
            Assert.Equal("", devices.getAttributeValueByAttributeNameOfEventProfile("Button 5 pressed", "Info"));
            WirelessSet wireless = Set<WirelessSet>("Wireless Selector");
            wireless.SwitchDevicesNow = true;
            // Index 2 is UMTS 1, by the list order checked in the previous test.
            wireless.GetDeviceList()[2].StatusGUI = 0;
            Assert.True(wireless.SetUserSettingsForWireless(wireless.GetDeviceList()));
            Assert.Equal("DisabledInAp", devices.getPropertyValueByName("UMTS 1", "Status"));
        }

        [Fact]
        public void PowerSavingSettingsGoToTheProfileAndWithSwitchNowToTheDevicesAndTheEcoProfile()
        {
            PowerSavingUtilitySet psu = Set<PowerSavingUtilitySet>("Power Saving Utility");
            DeviceSet[] list = psu.GetDeviceList();
            DeviceSet monitor = Array.Find(list, d => d.Id == "Monitor 1");
            DeviceSet lan = Array.Find(list, d => d.Id == "LAN 1");
            // The seed starts Monitor 1 at StatusGUI 8; setting 3 stores Brightness "2", the same
            // one-below rule the window test shows for 3/8.
            Assert.Equal(8, monitor.StatusGUI);
            monitor.StatusGUI = 3;
            lan.StatusGUI = 0;
            psu.SwitchDevicesNow = true;
            Assert.True(psu.SetUserSettingsForPSU(list));
            Assert.Equal("2", devices.getPropertyValueByPropertyNameOfEventProfile("Button 4 pressed A", "Monitor 1", "Brightness"));
            Assert.Equal("2", devices.getPropertyValueByName("Monitor 1", "Brightness"));
            Assert.Equal("DisabledInAp", devices.getPropertyValueByName("LAN 1", "Status"));
            // the eco button is set to profile switching, so the energy saving profile becomes the active one
            Assert.Equal("NO", devices.getAttributeValueByAttributeNameOfEventProfile("Button 4 pressed A", "IsActive"));
            Assert.Equal("YES", devices.getAttributeValueByAttributeNameOfEventProfile("Button 4 pressed B", "IsActive"));

            // Defaults leave only Monitor 1 in profile A, and the device's current brightness
            // stays "2".
            Assert.True(Set<PowerSavingUtilitySet>("Power Saving Utility").SetDefaultSettingsForPSU());
            Assert.Equal(new[] { "Monitor 1" }, devices.getAllDevicesOfEventProfile("Button 4 pressed A"));
            Assert.Equal("2", devices.getPropertyValueByName("Monitor 1", "Brightness"));
        }

        [Fact]
        public void ApplicationButtonSettingsArePersistedPerButton()
        {
            // Asking for the interface type lets the cast succeed for whatever class the tool's
            // set is.
            IApplicationButtonSet buttons = Set<IApplicationButtonSet>("Application Button Utility");
            Assert.Equal(eButtonMode.WindowKeyActive, buttons.GetButtonMode(eButtons.SecurityButton));
            // Window key 3 is accepted and -1 rejected. Profile index 1 is accepted for the
            // wireless button, while profile 0 is rejected for the info button.
            Assert.True(buttons.SetWindowKeyForButton(eButtons.SecurityButton, 3));
            Assert.False(buttons.SetWindowKeyForButton(eButtons.MobilityCenter, -1));
            Assert.True(buttons.SetFileProgramForButton(eButtons.InfoButton, "notes.exe", "/tmp", "-n"));
            Assert.True(buttons.SetProfileIndexForButton(eButtons.WirelessButton, 1));
            Assert.False(buttons.SetProfileIndexForButton(eButtons.InfoButton, 0));

            // A second set reads back the mode and values stored for each button.
            IApplicationButtonSet again = Set<IApplicationButtonSet>("Application Button Utility");
            Assert.Equal(3, again.GetWindowKeyForButton(eButtons.SecurityButton));
            Assert.Equal(eButtonMode.UserProgramActive, again.GetButtonMode(eButtons.InfoButton));
            Assert.Equal("/tmp", again.GetFileProgramForButton(eButtons.InfoButton)["workingdirectory"]);
            Assert.Equal(eButtonMode.ProfileActive, again.GetButtonMode(eButtons.WirelessButton));
            Assert.Equal(1, again.GetProfileIndexForButton(eButtons.WirelessButton));
            // Profile index 1 on the wireless button goes with "Button 5 pressed A" becoming
            // active.
            Assert.Equal("YES", devices.getAttributeValueByAttributeNameOfEventProfile("Button 5 pressed A", "IsActive"));
            Assert.True(again.SetDefaultSettingsForAllButtons());
            // After the defaults, the wireless button is back in user program mode.
            Assert.Equal(eButtonMode.UserProgramActive, Set<IApplicationButtonSet>("Application Button Utility").GetButtonMode(eButtons.WirelessButton));
        }

        [Fact]
        public void HardwareEventReachesAnOpenChannelOnly()
        {
            FanSet fan = Set<FanSet>("Fan Control");
            GSensorSet sensor = Set<GSensorSet>("Shock Sensor Utility");
            // Each set signals its own event, so the two deliveries can be told apart.
            ManualResetEvent fanEvent = new ManualResetEvent(false), sensorEvent = new ManualResetEvent(false);
            string value = null;
            fan.SetEvent += (s, e) => { value = e.nameOfDevice + "|" + e.nameOfEvent + "|" + e.valueOfEvent; fanEvent.Set(); };
            sensor.SetEvent += (s, e) => sensorEvent.Set();
            Assert.True(fan.setEventChannelState(true));
            Assert.True(sensor.setEventChannelState(true));

            // Lines take the form device,event with an optional value; here the 3 arrives in
            // valueOfEvent.
            File.AppendAllText(CBlMDevMgObjClass.EventsFile, "Fan 1,SwitchedToEnergySavingMode,3\n");
            Assert.True(fanEvent.WaitOne(5000));
            Assert.Equal("Fan 1|SwitchedToEnergySavingMode|3", value);

            fanEvent.Reset();
            // After the fan channel closes, the fan line must not arrive. The sensor event
            // arriving shows the file was read past that line, and 500 ms more is allowed for a
            // late fan delivery.
            Assert.True(fan.setEventChannelState(false));
            File.AppendAllText(CBlMDevMgObjClass.EventsFile, "Fan 1,SwitchedToEnergySavingMode\nShockSensor 1,HarddiscParked\n");
            Assert.True(sensorEvent.WaitOne(5000));
            Assert.False(fanEvent.WaitOne(500));
            sensor.setEventChannelState(false);
        }

        [Fact]
        public void AReopenedChannelDeliversEachEventOnce()
        {
            // There is one counter per set, in the order of the sets array below.
            int[] heard = new int[7];
            FanSet fan = Set<FanSet>("Fan Control");
            // Increments go through Interlocked, since the handlers may run on threads other than
            // the test's.
            fan.SetEvent += (s, e) => Interlocked.Increment(ref heard[0]);
            GSensorSet sensor = Set<GSensorSet>("Shock Sensor Utility");
            sensor.SetEvent += (s, e) => Interlocked.Increment(ref heard[1]);
            SystemSet system = Set<SystemSet>("System");
            system.SetEvent += (s, e) => Interlocked.Increment(ref heard[2]);
            WirelessSet wireless = Set<WirelessSet>("Wireless Selector");
            wireless.SetEvent += (s, e) => Interlocked.Increment(ref heard[3]);
            PowerSavingUtilitySet psu = Set<PowerSavingUtilitySet>("Power Saving Utility");
            psu.SetEvent += (s, e) => Interlocked.Increment(ref heard[4]);
            ApplicationButtonSet buttons = Set<ApplicationButtonSet>("Application Button Utility");
            buttons.SetEvent += (s, e) => Interlocked.Increment(ref heard[5]);
            ImpersonaterSet impersonater = Set<ImpersonaterSet>("Impersonater");
            impersonater.SetEvent += (s, e) => Interlocked.Increment(ref heard[6]);
            IEventChannel[] sets = { fan, sensor, system, wireless, psu, buttons, impersonater };
            // Each set is opened, closed and opened again, and its reopened channel must still
            // deliver each event only once.
            foreach (IEventChannel set in sets)
            {
                Assert.True(set.setEventChannelState(true));
                Assert.True(set.setEventChannelState(false));
                Assert.True(set.setEventChannelState(true));
            }

            File.AppendAllText(CBlMDevMgObjClass.EventsFile, "Fan 1,SwitchedToEnergySavingMode\nShockSensor 1,HarddiscParked\n"
                + "System 1,DevicesModeswitchFailed\nWLAN 1,SwitchedOff\nButton1,pressed\n");
            // SpinUntil waits up to 5 s for every counter to be non-zero. The extra 500 ms gives
            // duplicate deliveries time to show before the exact counts are compared.
            Assert.True(SpinWait.SpinUntil(() => Array.TrueForAll(heard, n => n > 0), 5000));
            Thread.Sleep(500);
            // the impersonater hears both the sensor and the system
            Assert.Equal(new[] { 1, 1, 1, 1, 1, 1, 2 }, heard);
            foreach (IEventChannel set in sets)
                set.setEventChannelState(false);
        }

        [Fact]
        public void UnknownToolNameThrows()
        {
            // "Fan control" differs from "Fan Control" only in case, and it still throws, so the
            // tool name lookup is case-sensitive.
            Assert.Throws<ToolnameNotFoundException>(() => new ProcessLayer("Fan control"));
        }
    }
}
