using System;
using System.IO;
using BlMDevMg;
using de.mirinia.quaberen.mobile.silverline2.presentation.gui.com_adapter;
using Xunit;

namespace Silverline2.Tests
{
    /// <summary>
    /// COMAdapter against the device manager stand-in; every test starts from a fresh copy of the seed data
    /// and leaves the seed behind.
    /// </summary>
    public class COMAdapterTests : IDisposable
    {
        static readonly string Seed = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ProcessLayerTests", "BlMDevMgData.xml");
        readonly COMAdapter devices;

        public COMAdapterTests()
        {
            // Dispose is reused here to reset the data and events files before COMAdapter is
            // built.
            Dispose();
            devices = new COMAdapter();
        }

        public void Dispose()
        {
            File.Copy(Seed, CBlMDevMgObjClass.DataFile, true);
            File.WriteAllText(CBlMDevMgObjClass.EventsFile, "");
        }

        [Fact]
        public void UnregisteringOneCookieKeepsTheOtherCookiesOfItsEvent()
        {
            // Registering the same event twice yields two cookies, so unregistering the first must
            // leave the second in place.
            Assert.True(devices.getRegisteredForEventOfDevice("WLAN 1", "SwitchedOff"));
            int first = devices.getEventCookieByDeviceAndEvent("WLAN 1", "SwitchedOff");
            Assert.True(devices.getRegisteredForEventOfDevice("WLAN 1", "SwitchedOff"));
            Assert.True(devices.getRegisteredForEventOfDevice("WLAN 1", "SwitchedOn"));

            Assert.True(devices.getUnregisteredForEventOfDeviceByEventCookie(first));
            int second = devices.getEventCookieByDeviceAndEvent("WLAN 1", "SwitchedOff");
            Assert.NotEqual(-1, second);
            Assert.NotEqual(first, second);

            Assert.True(devices.getUnregisteredForAllEventsOfAllDevices());
            Assert.Empty(devices.getAllEventCookies());
        }

        [Fact]
        public void IntegerPropertySetToTextThatIsNoInt32FailsWithItsStatus()
        {
            Assert.False(devices.setPropertyValueByName("Fan 1", "Level", "high"));
            Assert.Equal(COMAdapter.E_COM_ADAPTER_STATUS.eMethodHasThrownException, devices.ComAdapterStatus);
            // 99999999999 is above Int32.MaxValue (2147483647), so parsing overflows. Both
            // failures leave the seed value "2".
            Assert.False(devices.setPropertyValueByName("Fan 1", "Level", "99999999999"));
            Assert.IsType<OverflowException>(devices.ComAdapterException);
            Assert.Equal("2", devices.getPropertyValueByName("Fan 1", "Level"));
        }
    }
}
