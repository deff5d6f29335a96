/*
 * Drives the Power Saving Utility window and checks the results both on screen and through a
 * separate COMAdapter over the device data. The constructor copies the seed data over the device
 * data file and switches to en-US. It builds the view with a ControllerPSU over a ProcessLayer
 * named from the German file, shows it and pumps messages once. Dispose closes the window if still
 * open, restores the culture and copies the seed again. InProfileA reads what applying stored in
 * the "Button 4 pressed A" profile.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using BlMDevMg;
using de.mirinia.quaberen.mobile.silverline2.presentation.gui.com_adapter;
using de.mirinia.quaberen.mobile.silverline2.presentation.gui.process_layer;
using de.mirinia.quaberen.mobile.silverline2.presentation.gui.view_layer;
using Xunit;

namespace Silverline2.Tests
{
    /// <summary>
    /// Power Saving Utility joined as its Program joins it, on its shipped configuration (copied to
    /// PowerSavingUtility/ with the stand-in's seed), in English; every test starts from the seed.
    /// </summary>
    public class PowerSavingTests : IDisposable
    {
        /// <summary>
        /// This folder holds both the configuration files and the seed data file.
        /// </summary>
        static readonly string Dir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "PowerSavingUtility");
        /// <summary>
        /// The culture is captured at construction, before the switch to en-US, so Dispose can put
        /// the runner's culture back.
        /// </summary>
        readonly CultureInfo culture = Thread.CurrentThread.CurrentCulture;
        readonly GUIViewLayer view;
        readonly COMAdapter devices;

        public PowerSavingTests()
        {
            // Passing true overwrites whatever the previous test left in the data file.
            File.Copy(Path.Combine(Dir, "BlMDevMgData.xml"), CBlMDevMgObjClass.DataFile, true);
            // Unlike the Fan Control tests, the culture stays en-US for the whole test, as the
            // English texts asserted later need.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("en-US");
            string path = Dir + Path.DirectorySeparatorChar;
            view = new GUIViewLayer(path + "ConfigDefault", true);
            view.Controller = new ControllerPSU(view, new ProcessLayer(Config.getToolnameFromFile(path + "ConfigDefault_de.xml")));
            view.Show();
            // A single message pump lets pending messages from Show be handled before the tests
            // read the grid.
            Application.DoEvents();
            // The adapter is a second reader of the same data file, used only for checks.
            devices = new COMAdapter();
        }

        public void Dispose()
        {
            if (!view.IsDisposed)
                view.Close();
            Thread.CurrentThread.CurrentCulture = culture;
            File.Copy(Path.Combine(Dir, "BlMDevMgData.xml"), CBlMDevMgObjClass.DataFile, true);
        }

        T Item<T>(int id)
        {
            return (T)(object)view.getItemById(id).component;
        }

        static DataGridViewRow Row(DataGridView grid, string device)
        {
            // Single throws if no row, or more than one row, has that device id.
            return grid.Rows.Cast<DataGridViewRow>().Single(r => (string)r.Cells["deviceId"].Value == device);
        }

        string InProfileA(string device, string property)
        {
            return devices.getPropertyValueByPropertyNameOfEventProfile("Button 4 pressed A", device, property);
        }

        [Fact]
        public void WindowListsTheDevicesOfThePowerSavingClassesWithTheirStates()
        {
            DataGridView grid = Item<DataGridView>(821);
            // The count is 11, one row per device; these are the same eleven device ids whose
            // texts the configuration test requires.
            Assert.Equal(11, grid.Rows.Count);
            DataGridViewRow wlan = Row(grid, "WLAN 1");
            Assert.Equal("WLAN", wlan.Cells["device"].Value);
            Assert.Equal("Wireless LAN", wlan.Cells["description"].Value);
            Assert.Equal("On", wlan.Cells["state"].Value);
            Assert.Equal("Switch on", wlan.Cells["action"].Value);
            // The action cell shows monitor brightness as a step out of eight.
            Assert.Equal("Brightness 8/8", Row(grid, "Monitor 1").Cells["action"].Value);
            Assert.True(Item<CheckBox>(823).Checked);
            Assert.True(Item<CheckBox>(824).Enabled);
        }

        [Fact]
        public void ApplyingStoresTheChoicesInTheProfileAndSwitchesNow()
        {
            DataGridView grid = Item<DataGridView>(821);
            // Cells are set to the display texts the grid offers; on apply the controller maps
            // these back to stored values.
            Row(grid, "WLAN 1").Cells["action"].Value = "Switch off";
            Row(grid, "Bluetooth 1").Cells["action"].Value = "No action";
            Row(grid, "Monitor 1").Cells["action"].Value = "Brightness 3/8";
            Item<CheckBox>(823).Checked = false;
            Item<CheckBox>(824).Checked = true;
            // Button 825 applies the grid and both check boxes. With 823 unchecked,
            // ConfirmationDialog becomes NO; with 824 checked, profile B becomes active and the
            // devices are switched now.
            Item<Button>(825).PerformClick();

            Assert.Equal("The settings have been applied.", Item<Label>(842).Text);
            // "Switch off" is stored as DisabledInAp, and "No action" as an empty Status.
            Assert.Equal("DisabledInAp", InProfileA("WLAN 1", "Status"));
            Assert.Equal("", InProfileA("Bluetooth 1", "Status"));
            // The choice "Brightness 3/8" is stored as "2", one below the step shown.
            Assert.Equal("2", InProfileA("Monitor 1", "Brightness"));
            Assert.Equal("NO", devices.getAttributeValueByAttributeNameOfEventProfile("Button 4 pressed A", "ConfirmationDialog"));
            Assert.Equal("YES", devices.getAttributeValueByAttributeNameOfEventProfile("Button 4 pressed B", "IsActive"));
            // Because 824 was checked, the devices themselves change too, not only the profile.
            Assert.Equal("DisabledInAp", devices.getPropertyValueByName("WLAN 1", "Status"));
            Assert.Equal("2", devices.getPropertyValueByName("Monitor 1", "Brightness"));
            DataGridViewRow summary = Row(Item<DataGridView>(841), "WLAN 1");
            Assert.Equal("Off", summary.Cells["state"].Value);
            Assert.Equal("Switch off", summary.Cells["action"].Value);
        }

        [Fact]
        public void DefaultSettingsNeedTheirRadioButtonAndRestoreTheDefaultProfile()
        {
            // With no radio button chosen, button 610 shows the no-choice text and leaves the
            // profile as the seed has it, with EnabledInAp.
            Item<Button>(610).PerformClick();
            Assert.Equal("No setting has been chosen.", Item<Label>(652).Text);
            Assert.Equal("EnabledInAp", InProfileA("WLAN 1", "Status"));

            Item<RadioButton>(606).Checked = true;
            Item<Button>(610).PerformClick();
            Assert.Equal("The default settings have been restored.", Item<Label>(652).Text);
            // Restoring the defaults empties the WLAN Status and sets the Monitor brightness to
            // "0". The grid reloads these as "No action" and "Brightness 1/8", matching the
            // store-one-below rule.
            Assert.Equal("", InProfileA("WLAN 1", "Status"));
            Assert.Equal("0", InProfileA("Monitor 1", "Brightness"));
            DataGridView grid = Item<DataGridView>(821);
            Assert.Equal("No action", Row(grid, "WLAN 1").Cells["action"].Value);
            Assert.Equal("Brightness 1/8", Row(grid, "Monitor 1").Cells["action"].Value);
        }

        [Fact]
        public void HelpPicturesGetTheirOwnTooltips()
        {
            // All three members are non-public: Control's OnMouseEnter, the static key of its
            // MouseEnter event and Component's Events handler list.
            MethodInfo mouseEnter = typeof(Control).GetMethod("OnMouseEnter", BindingFlags.NonPublic | BindingFlags.Instance);
            object mouseEnterKey = typeof(Control).GetField("MouseEnterEvent", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            PropertyInfo events = typeof(Component).GetProperty("Events", BindingFlags.NonPublic | BindingFlags.Instance);
            foreach (var help in new[] { Tuple.Create(831, "Confirm"), Tuple.Create(832, "ActivateConfig") })
            {
                PictureBox picture = Item<PictureBox>(help.Item1);
                // Raising MouseEnter stands for hovering over the picture before its tooltip is
                // looked up.
                mouseEnter.Invoke(picture, new object[] { EventArgs.Empty });
                // Mono's ToolTip listens to the MouseEnter of the controls it was given.
                ToolTip tip = ((EventHandlerList)events.GetValue(picture, null))[mouseEnterKey].GetInvocationList()
                    .Select(d => d.Target).OfType<ToolTip>().Single();
                // Each picture's tooltip must carry its own pair of texts, ToolTipTitle<name> and
                // ToolTip<name>, taken from the configuration.
                Assert.Equal(view.getReferenceValue("ToolTipTitle" + help.Item2), tip.ToolTipTitle);
                Assert.Equal(view.getReferenceValue("ToolTip" + help.Item2), tip.GetToolTip(picture));
            }
        }

        [Fact]
        public void TrayMenuOpensTheInfoWindowAndClosesTheTool()
        {
            NotifyIcon tray = (NotifyIcon)view.getItemById(11).component;
            Form about = Item<Form>(5);
            string version = null;
            // The version is captured and the form closed from Shown, while the info form is on
            // screen.
            about.Shown += (s, e) => { version = Item<Label>(1014).Text; about.Close(); };
            Assert.Equal("Info", tray.ContextMenuStrip.Items[0].Text);
            tray.ContextMenuStrip.Items[0].PerformClick();
            Assert.Equal(typeof(ControllerPSU).Assembly.GetName().Version.ToString(), version);

            Assert.Equal("Close", tray.ContextMenuStrip.Items[3].Text);
            // Tray close disposes the view, so Dispose skips Close.
            tray.ContextMenuStrip.Items[3].PerformClick();
            Assert.True(view.IsDisposed);
            Assert.False(tray.Visible);
        }

        [Theory]
        [InlineData("de")]
        [InlineData("en")]
        public void ConfigurationHoldsDistinctTextsForEveryKeyTheControllerReads(string language)
        {
            // One language file is loaded on its own, with no controller and no shown window.
            GUIViewLayer texts = new GUIViewLayer(Path.Combine(Dir, "ConfigDefault_" + language + ".xml"), false, true);
            // Seven action texts plus eight brightness texts must give 15 distinct non-empty
            // strings, so no two grid choices read alike and a text maps back to a single meaning.
            string[] actions = "Off On NoAction NotPresent DisabledInSwitch DisabledInBios TOGGLE".Split(' ')
                .Select(a => texts.getReferenceValue("ItemAction_" + a)).ToArray();
            string[] levels = Enumerable.Range(1, 8).Select(i => texts.getReferenceValue("ItemState_Brightness_" + i)).ToArray();
            Assert.Equal(15, actions.Concat(levels).Where(t => t != "").Distinct().Count());
            string[] keys = ("ItemDevice ItemState ItemAction TrayMenuItem_ItemInfo TrayMenuItem_ItemConfig TrayMenuItem_ItemClose " +
                "ExpertStateSuccessText ExpertStateFailedText DefaultSettingsSuccessText DefaultSettingsFailedText DefaultSettingsNoNText " +
                "ToolTipTitleConfirm ToolTipConfirm ToolTipTitleActivateConfig ToolTipActivateConfig " +
                "EnabledInAp DisabledInAp NotPresent DisabledInSwitch DisabledInBios").Split(' ')
                .Concat(new[] { "WLAN 1", "Bluetooth 1", "UMTS 1", "LAN 1", "Modem 1", "Fire Wire 1", "PCMCIA Slot 1", "DriveBay 1", "WebCam 1", "Monitor 1", "Monitor 2" })
                .ToArray();
            // Every key the controller reads, including the eleven device ids, must have a
            // non-empty text.
            Assert.DoesNotContain(keys, k => texts.getReferenceValue(k) == "");
            // Image values are file paths relative to the base directory; the key is passed as the
            // assertion message so a failure names it.
            foreach (string image in "ExpertStateSuccessImage ExpertStateFailedImage DefaultSettingsSuccessImage DefaultSettingsFailedImage DefaultSettingsNoNImage".Split(' '))
                Assert.True(File.Exists(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, texts.getReferenceValue(image))), image);
            // This key must read as empty, the opposite of the keys checked above.
            Assert.Equal("", texts.getReferenceValue("SystemMenuItem_Info_Text"));
            // The view is disposed explicitly, since it was never shown or closed.
            texts.Dispose();
        }
    }
}
