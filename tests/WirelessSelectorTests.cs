/*
 * Drives the Wireless Selector tool, one test per job. The constructor overwrites the device data
 * file with a fresh seed copy, empties the events file and builds and shows the window with a
 * ControllerWireless. Dispose stops the event channel, closes the view unless a test already
 * disposed it, and copies the seed back. Expected texts come from the view's reference values
 * through Text, so the checks follow the config's language. Device and profile state is read back
 * through a COMAdapter, mostly on the event profile "Button 5 pressed A".
 */
using System;
using System.ComponentModel;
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
    /// The Wireless Selector joined as its Program does, on its shipped configuration (WirelessSelector/) and a
    /// fresh copy of the stand-in's seed; one test per job of the tool.
    /// </summary>
    public class WirelessSelectorTests : IDisposable
    {
        static readonly string Folder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "WirelessSelector");
        static readonly string Seed = Path.Combine(Folder, "BlMDevMgData.xml");
        const string ProfileA = "Button 5 pressed A";
        readonly GUIViewLayer view;
        readonly ControllerWireless controller;
        readonly COMAdapter devices;

        public WirelessSelectorTests()
        {
            File.Copy(Seed, CBlMDevMgObjClass.DataFile, true);
            // Clears lines that earlier tests appended, so no old line raises an event in this
            // test.
            File.WriteAllText(CBlMDevMgObjClass.EventsFile, "");
            string path = Folder + @"\";
            view = new GUIViewLayer(path + "ConfigDefault", true);
            controller = new ControllerWireless(view, new ProcessLayer(Config.getToolnameFromFile(path + "ConfigDefault_de.xml")));
            view.Controller = controller;
            view.Show();
            devices = new COMAdapter();
        }

        public void Dispose()
        {
            ((WirelessSet)controller.ProcessLayer.ConcreteSet).setEventChannelState(false);
            // Guarded because the tray menu test already disposes the view by closing the tool.
            if (!view.IsDisposed) view.Close();
            File.Copy(Seed, CBlMDevMgObjClass.DataFile, true);
        }

        T Item<T>(int id) { return (T)(object)view.getItemById(id).component; }
        /// <summary>
        /// Looks a key up in the view's reference values, for example Text("ItemAction_On").
        /// </summary>
        string Text(string key) { return view.getReferenceValue(key); }
        DataGridViewRow Row(int grid, int index) { return Item<DataGridView>(grid).Rows[index]; }

        [Fact]
        public void WindowShowsTheWirelessDevicesWithCaptionStateAndStoredAction()
        {
            // Grid 820 has one row per wireless device, each starting with the On action and three
            // action choices.
            Assert.Equal(3, Item<DataGridView>(820).Rows.Count);
            string[] ids = { "WLAN 1", "Bluetooth 1", "UMTS 1" };
            string[] captions = { "Wireless LAN", "Bluetooth", "UMTS" };
            for (int i = 0; i < 3; i++)
            {
                DataGridViewRow row = Row(820, i);
                Assert.Equal(Text(ids[i]), row.Cells["device"].Value);
                Assert.Equal(captions[i], row.Cells["description"].Value);
                Assert.Equal(Text("EnabledInAp"), row.Cells["state"].Value);
                Assert.Equal(Text("ItemAction_On"), row.Cells["action"].Value);
                Assert.Equal(3, ((DataGridViewComboBoxCell)row.Cells["action"]).Items.Count);
            }
            Assert.True(Item<CheckBox>(830).Checked);
            Assert.Equal(7, Item<DataGridView>(860).Columns.Count);
        }

        [Fact]
        public void ApplyWritesTheChoicesToTheProfileSwitchesNowAndShowsTheSummary()
        {
            // Row 0 (WLAN) is set to Off, row 2 (UMTS) to NoAction, and row 1 (Bluetooth) keeps
            // On.
            Row(820, 0).Cells["action"].Value = Text("ItemAction_Off");
            Row(820, 2).Cells["action"].Value = Text("ItemAction_NoAction");
            Item<CheckBox>(830).Checked = false;
            Item<CheckBox>(831).Checked = true;
            Item<Button>(840).PerformClick();

            // The UMTS row with NoAction is left out of the profile, while WLAN and Bluetooth stay
            // in it.
            Assert.Equal(new[] { "WLAN 1", "Bluetooth 1" }, devices.getAllDevicesOfEventProfile(ProfileA));
            Assert.Equal("DisabledInAp", devices.getPropertyValueByPropertyNameOfEventProfile(ProfileA, "WLAN 1", "Status"));
            // With checkbox 830 cleared, the profile's ConfirmationDialog reads NO.
            Assert.Equal("NO", devices.getAttributeValueByAttributeNameOfEventProfile(ProfileA, "ConfirmationDialog"));
            // With checkbox 831 set, WLAN 1 is also switched on the device at once, and grid 820
            // shows the new state.
            Assert.Equal("DisabledInAp", devices.getPropertyValueByName("WLAN 1", "Status"));
            Assert.Equal(Text("DisabledInAp"), Row(820, 0).Cells["state"].Value);
            // Grid 860 shows the applied actions row by row.
            Assert.Equal(Text("ItemAction_Off"), Row(860, 0).Cells["action"].Value);
            Assert.Equal(Text("ItemAction_NoAction"), Row(860, 2).Cells["action"].Value);
            Assert.Equal(Text("ExpertStateSuccessText"), Item<Label>(842).Text);
        }

        [Fact]
        public void DefaultSettingsRestoreTheDefaultProfileOnlyWhenChosen()
        {
            // With no radio button chosen, the profile keeps all three devices.
            Item<Button>(650).PerformClick();
            Assert.Equal(Text("DefaultSettingsNoNText"), Item<Label>(652).Text);
            Assert.Equal(3, devices.getAllDevicesOfEventProfile(ProfileA).Length);

            Item<RadioButton>(606).Checked = true;
            Item<Button>(650).PerformClick();
            Assert.Equal(Text("DefaultSettingsSuccessText"), Item<Label>(652).Text);
            // Restoring defaults empties the profile, sets ConfirmationDialog to YES and shows
            // NoAction in the grid.
            Assert.Empty(devices.getAllDevicesOfEventProfile(ProfileA));
            Assert.Equal("YES", devices.getAttributeValueByAttributeNameOfEventProfile(ProfileA, "ConfirmationDialog"));
            Assert.Equal(Text("ItemAction_NoAction"), Row(820, 0).Cells["action"].Value);
        }

        [Fact]
        public void EachHelpPictureGetsItsOwnTooltip()
        {
            Assert.Equal(new[] { Text("ToolTipTitleConfirm"), Text("ToolTipConfirm") }, TooltipAfterMouseEnter(660));
            Assert.Equal(new[] { Text("ToolTipTitleActivateConfig"), Text("ToolTipActivateConfig") }, TooltipAfterMouseEnter(850));
        }

        /// <summary>Raises MouseEnter on the picture and returns title and text of the ToolTip hooked to it.</summary>
        string[] TooltipAfterMouseEnter(int id)
        {
            PictureBox picture = Item<PictureBox>(id);
            // OnMouseEnter is protected, so it is invoked through reflection.
            typeof(Control).GetMethod("OnMouseEnter", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(picture, new object[] { EventArgs.Empty });
            // Control keeps its event handlers in the protected Events list, keyed by static
            // object fields.
            EventHandlerList events = (EventHandlerList)typeof(Component).GetProperty("Events", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(picture, null);
            // Every static non-public object field of Control is tried as a key, so the ToolTip's
            // handler is found whichever event it hooked. The first handler owned by a ToolTip
            // gives its title and its text for this picture; if none is found, null is returned.
            foreach (FieldInfo key in typeof(Control).GetFields(BindingFlags.Static | BindingFlags.NonPublic))
                if (key.FieldType == typeof(object) && events[key.GetValue(null)] != null)
                    foreach (Delegate handler in events[key.GetValue(null)].GetInvocationList())
                        if (handler.Target is ToolTip)
                            return new[] { ((ToolTip)handler.Target).ToolTipTitle, ((ToolTip)handler.Target).GetToolTip(picture) };
            return null;
        }

        [Fact]
        public void WirelessEventLineShowsTheWirelessEventBalloon()
        {
            NotifyIcon tray = Item<NotifyIcon>(11);
            // A two-field line, so the balloon text ends with " - " for the missing third part.
            File.AppendAllText(CBlMDevMgObjClass.EventsFile, "WLAN 1,SwitchedOff\n");
            // Polls for up to 100 rounds of 50 ms (5 s), pumping messages until the balloon title
            // appears.
            for (int i = 0; i < 100 && tray.BalloonTipTitle != "Wireless Event"; i++)
            {
                Application.DoEvents();
                Thread.Sleep(50);
            }
            Assert.Equal("Wireless Event", tray.BalloonTipTitle);
            Assert.Equal("WLAN 1 - SwitchedOff - ", tray.BalloonTipText);
            // under Mono the balloon is a form; it shows only when made on the GUI thread
            Assert.Contains(Application.OpenForms.Cast<Form>(), form => form.Visible && form.Text == tray.BalloonTipText && !form.InvokeRequired);
        }

        [Fact]
        public void TrayMenuInfoShowsTheVersionAndCloseEndsTheTool()
        {
            NotifyIcon tray = Item<NotifyIcon>(11);
            Form info = Item<Form>(5);
            string shownVersion = null;
            // Records the version label once the info window is shown, then closes the window so
            // that PerformClick returns.
            info.Shown += (sender, e) => { shownVersion = Item<Label>(1014).Text; info.Close(); };
            tray.ContextMenuStrip.Items[0].PerformClick();
            Assert.Equal(typeof(ControllerWireless).Assembly.GetName().Version.ToString(), shownVersion);

            // Item 3 ends the tool: the view is disposed and the tray icon hidden.
            tray.ContextMenuStrip.Items[3].PerformClick();
            Assert.True(view.IsDisposed);
            Assert.False(tray.Visible);
        }
    }
}
