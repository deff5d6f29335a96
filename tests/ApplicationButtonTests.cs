using System;
using System.Globalization;
using System.IO;
using System.Linq;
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
    /// The Application Button Utility joined as its Program does, on its shipped configuration (copied to
    /// ApplicationButtonUtility/), against a fresh copy of the stand-in's seed data.
    /// </summary>
    public class ApplicationButtonTests : IDisposable
    {
        /// <summary>
        /// The seed file is copied over DataFile in both the constructor and Dispose, so each test
        /// starts from the seed and leaves it behind.
        /// </summary>
        static readonly string root = AppDomain.CurrentDomain.BaseDirectory;
        static readonly string seed = Path.Combine(root, "ProcessLayerTests", "BlMDevMgData.xml");
        readonly COMAdapter devices;
        GUIViewLayer view;

        public ApplicationButtonTests()
        {
            // Overwrite is on so a data file left by an earlier test is replaced. The events file
            // is emptied so no old line reaches the new view.
            File.Copy(seed, CBlMDevMgObjClass.DataFile, true);
            File.WriteAllText(CBlMDevMgObjClass.EventsFile, "");
            devices = new COMAdapter();
        }

        public void Dispose()
        {
            // Only Open sets view, so every test here must call Open first. The close tests
            // dispose the view themselves, so Close runs only when it is still open.
            if (!view.IsDisposed)
                view.Close();
            File.Copy(seed, CBlMDevMgObjClass.DataFile, true);
        }

        void Open(string culture)
        {
            // The culture is switched only while the view is built, because the view picks its
            // language then. It is restored afterwards so later tests and xUnit run as before.
            CultureInfo old = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = new CultureInfo(culture);
            try
            {
                string path = Path.Combine(root, "ApplicationButtonUtility", "ConfigDefault");
                // The tool name is read from the _de file whatever the culture, and ProcessLayer
                // takes it as its handle.
                string handle = Config.getToolnameFromFile(path + "_de.xml");
                view = new GUIViewLayer(path, true);
                view.Controller = new ControllerButtons(view, new ProcessLayer(handle));
                view.Show();
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = old;
            }
        }

        T Item<T>(int id)
        {
            // Casting through object lets any T compile. It throws InvalidCastException if the
            // component under that id is of another type.
            return (T)(object)view.getItemById(id).component;
        }

        void Click(int id)
        {
            Item<Button>(id).PerformClick();
        }

        void Check(int id)
        {
            Item<RadioButton>(id).Checked = true;
        }

        string Attribute(string profile, string name)
        {
            return devices.getAttributeValueByAttributeNameOfEventProfile(profile, name);
        }

        [Theory]
        [InlineData("de-DE", "Mobility-Center-Taste - öffnet die Systemsteuerung")]
        [InlineData("en-US", "Mobility Center button - opens the Control Panel")]
        public void WindowOpensWithTheDescriptionForThisSystemAndTheFiveButtons(string culture, string mobilityLine)
        {
            Open(culture);
            Assert.Equal("Application Button Utility", view.Text);
            // The description label holds one line per button, five in all. Index 1 is the
            // Mobility Center line.
            string[] lines = Item<Label>(110).Text.Split(new[] { Environment.NewLine }, StringSplitOptions.None);
            Assert.Equal(5, lines.Length);
            Assert.Equal(mobilityLine, lines[1]);
            // Ids 731 to 735 are the five button checkboxes, which run consecutively.
            for (int id = 731; id <= 735; id++)
                Assert.False(string.IsNullOrEmpty(Item<CheckBox>(id).Text));
        }

        [Fact]
        public void AssistantAssignsAWindowKeyAProgramAndAProfile()
        {
            Open("en-US");
            Item<TabControl>(100).SelectedIndex = 1;
            Click(729);
            Assert.True(Item<Label>(741).Visible);
            Click(748);
            foreach (int id in new[] { 731, 733, 735 })
                Item<CheckBox>(id).Checked = true;
            Click(729);

            // Security button: window key "Show desktop" instead of "Lock computer"
            Check(754);
            Click(759);
            Click(769);
            ComboBox keys = Item<ComboBox>(772);
            // Items is copied into an ArrayList so Assert.Equal compares the entries one by one
            // and in order.
            Assert.Equal(new object[] { "Lock computer", "Show desktop", "Start Explorer" }, new System.Collections.ArrayList(keys.Items).ToArray());
            Assert.Equal(0, keys.SelectedIndex);
            keys.SelectedIndex = 1;
            Click(779);
            // The Info attribute of the profile is compared as a whole string.
            Assert.Equal("1,2,-1", Attribute("Button 1 pressed", "Info"));

            // Info button: a program, its default shown first
            Assert.True(Item<Panel>(750).Visible);
            Assert.NotNull(Item<PictureBox>(751).Image);
            Check(754);
            Click(759);
            Check(763);
            Click(769);
            Assert.Equal("LaunchCenter.exe", Item<TextBox>(782).Text);
            Item<TextBox>(782).Text = "/usr/bin/xterm";
            Item<TextBox>(783).Text = "/tmp";
            Item<TextBox>(784).Text = "-geometry 80x20";
            Click(789);
            Assert.Equal("2,-1,-1", Attribute("Button 3 pressed", "Info"));
            Assert.Equal("/usr/bin/xterm", devices.getPropertyValueByPropertyNameOfEventProfile("Button 3 pressed", "SHELLEXECUTE", "COMMAND"));
            Assert.Equal("/tmp", devices.getPropertyValueByPropertyNameOfEventProfile("Button 3 pressed", "SHELLEXECUTE", "WORKING_DIR"));
            Assert.Equal("-geometry 80x20", devices.getPropertyValueByPropertyNameOfEventProfile("Button 3 pressed", "SHELLEXECUTE", "PARAMETER"));

            // Wireless button: its wireless profile
            Check(754);
            Click(759);
            Check(765);
            Click(769);
            Assert.True(Item<Panel>(840).Visible);
            Check(843);
            Click(849);
            Assert.Equal("4,-1,1", Attribute("Button 5 pressed", "Info"));
            Assert.Equal("YES", Attribute("Button 5 pressed A", "IsActive"));
            Assert.True(Item<Panel>(850).Visible);
            // The wizard ends with 735 unchecked, although it was checked at the start.
            Assert.False(Item<CheckBox>(735).Checked);
        }

        [Fact]
        public void DefaultSettingsResetAllButtonsOnlyWhenYesIsChosen()
        {
            Open("en-US");
            ProcessLayer process = view.Controller.ProcessLayer;
            // A non-default window key is set directly, so the "No" path can be seen to keep it at
            // 3.
            Assert.True(((IApplicationButtonSet)process.ConcreteSet).SetWindowKeyForButton(eButtons.SecurityButton, 3));
            Item<TabControl>(100).SelectedIndex = 3;
            // No radio button is checked yet, so this click counts as "No" and must change
            // nothing.
            Click(610);
            Assert.Equal("The assignment of the buttons is left unchanged.", Item<Label>(652).Text);
            Assert.Equal("1,3,-1", Attribute("Button 1 pressed", "Info"));
            Check(606);
            Click(610);
            Assert.Equal("All buttons got their default assignment.", Item<Label>(652).Text);
            Assert.NotNull(Item<PictureBox>(656).Image);
            Assert.Equal("1,0,-1", Attribute("Button 1 pressed", "Info"));
            Assert.Equal("4,-1,0", Attribute("Button 4 pressed", "Info"));
            Assert.Equal("WirelessSelectorEasy.exe", devices.getPropertyValueByPropertyNameOfEventProfile("Button 5 pressed", "SHELLEXECUTE", "COMMAND"));
        }

        [Fact]
        public void ExpertViewShowsEachAssignmentAndSavesThem()
        {
            Open("en-US");
            Item<TabControl>(100).SelectedIndex = 2;
            Assert.Equal("Windows function: Lock computer", Item<Label>(911).Text);
            Assert.Equal("Profile: Toggle energy saving mode", Item<Label>(914).Text);
            Assert.Equal("Program: WirelessSelectorEasy.exe  ", Item<Label>(915).Text);

            Click(904);
            Assert.True(Item<RadioButton>(923).Checked);
            Assert.Equal("Toggle energy saving mode", Item<ComboBox>(951).Text);
            Click(901);
            Assert.True(Item<RadioButton>(921).Checked);
            Assert.False(Item<RadioButton>(923).Enabled);
            Item<ComboBox>(931).SelectedIndex = 2;
            Click(932);
            Assert.Equal("Windows function: Start Explorer", Item<Label>(911).Text);
            Assert.Equal("1,3,-1", Attribute("Button 1 pressed", "Info"));
            Click(907);
            Assert.Equal("Windows function: Lock computer", Item<Label>(911).Text);

            Click(940);
            Assert.Equal("All settings were saved.", Item<Label>(942).Text);
            Assert.NotNull(Item<PictureBox>(946).Image);
        }

        [Fact]
        public void PressedEventOfAButtonShowsTheBalloonOnTheTrayIcon()
        {
            Open("en-US");
            File.AppendAllText(CBlMDevMgObjClass.EventsFile, "Button3,pressed\n");
            NotifyIcon tray = Item<NotifyIcon>(11);
            // This waits at most 200 × 10 ms ≈ 2 s. DoEvents pumps messages so the event line can
            // reach the tray icon.
            for (int i = 0; tray.BalloonTipText == "" && i < 200; i++)
            {
                Application.DoEvents();
                Thread.Sleep(10);
            }
            // "Button3,pressed" has only two fields, so the text ends with an empty third part
            // after " - ".
            Assert.Equal("Button3 - pressed - ", tray.BalloonTipText);
            Assert.Equal("Application Button pressed", tray.BalloonTipTitle);
            // under Mono the balloon is a form; it shows only when made on the GUI thread
            Assert.Contains(Application.OpenForms.Cast<Form>(), form => form.Visible && form.Text == tray.BalloonTipText && !form.InvokeRequired);
        }

        [Fact]
        public void TrayMenuInfoShowsTheAboutWindowAndCloseEndsTheTool()
        {
            Open("en-US");
            Form about = Item<Form>(5);
            bool shown = false;
            // PerformClick on Info returns only after the about window closes. A WinForms timer
            // ticks on the same thread, so it can record Visible and close the window from inside.
            System.Windows.Forms.Timer closer = new System.Windows.Forms.Timer();
            closer.Interval = 100;
            closer.Tick += (sender, args) =>
            {
                shown = about.Visible;
                about.Close();
            };
            closer.Start();
            ContextMenuStrip menu = Item<NotifyIcon>(11).ContextMenuStrip;
            // Menu item 0 is Info and item 3 is Close. Items 1 and 2 are not used here.
            menu.Items[0].PerformClick();
            closer.Stop();
            Assert.True(shown);
            Assert.NotEqual("", Item<Label>(52).Text);

            menu.Items[3].PerformClick();
            Assert.True(view.IsDisposed);
            // The icon must be hidden on close, or it would stay in the tray after the view is
            // gone.
            Assert.False(Item<NotifyIcon>(11).Visible);
        }
    }
}
