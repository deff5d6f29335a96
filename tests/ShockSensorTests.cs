/*
 * Drives the Shock Sensor Utility's window end to end. Each test sets sensor properties through a
 * COMAdapter, builds the view and a ControllerGSensor under a chosen thread culture, then selects
 * tabs and clicks buttons or tray menu items. It checks both the texts on screen and the property
 * values read back through the adapter. The device data file's text and the thread culture are
 * captured when the test object is built and restored in Dispose, so one test's changes do not
 * reach the next. Start must run before Get or Click, because both look items up on the view it
 * stores.
 */
using System;
using System.Globalization;
using System.IO;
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
    /// The Shock Sensor Utility joined as its Program does, on its shipped configuration (copied to the
    /// ShockSensorUtility folder of the test output), against the device manager stand-in.
    /// </summary>
    public class ShockSensorTests : IDisposable
    {
        /// <summary>
        /// Ends with a backslash so that file and base names can be appended by plain
        /// concatenation, as in Start.
        /// </summary>
        static readonly string configFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ShockSensorUtility") + @"\";
        const string Sensor = "ShockSensor 1";
        /// <summary>
        /// Captured before any test changes it; Start overwrites the thread culture and Dispose
        /// puts this value back.
        /// </summary>
        readonly CultureInfo culture = Thread.CurrentThread.CurrentCulture;
        /// <summary>
        /// Text of the device data file as it was before the test, written back in Dispose because
        /// the tests and the clicked buttons change property values in it.
        /// </summary>
        readonly string data = File.ReadAllText(CBlMDevMgObjClass.DataFile);
        readonly COMAdapter devices = new COMAdapter();
        /// <summary>
        /// Stays null until Start runs, which is why Dispose checks it; each Start replaces it.
        /// </summary>
        GUIViewLayer view;

        public void Dispose()
        {
            if (view != null) {
                ((GSensorSet)view.Controller.ProcessLayer.ConcreteSet).setEventChannelState(false);
                view.Dispose();
            }
            Thread.CurrentThread.CurrentCulture = culture;
            File.WriteAllText(CBlMDevMgObjClass.DataFile, data);
        }

        /// <summary>
        /// The culture is set before the view is built because the window's language follows it:
        /// de-DE gives German texts and fr-FR gives the English ones. The tool name is always read
        /// from the German file. The controller is assigned before Show, since it needs the
        /// finished view.
        /// </summary>
        GUIViewLayer Start(string cultureName)
        {
            Thread.CurrentThread.CurrentCulture = new CultureInfo(cultureName);
            string toolName = Config.getToolnameFromFile(configFile + "ConfigDefault_de.xml");
            view = new GUIViewLayer(configFile + "ConfigDefault", true);
            ControllerGSensor controller = new ControllerGSensor(view, new ProcessLayer(toolName));
            view.Controller = controller;
            view.Show();
            return view;
        }

        T Get<T>(int id)
        {
            // Casting through object lets any component type be asked for, including non-controls
            // such as NotifyIcon; a wrong type throws InvalidCastException.
            return (T)(object)view.getItemById(id).component;
        }

        void Click(int tab, int button)
        {
            // The tab is selected before the click, so Click(1, 840) shows tab 1 and then presses
            // button 840.
            Get<TabControl>(600).SelectedIndex = tab;
            Get<Button>(button).PerformClick();
        }

        [Fact]
        public void WindowOpensInTheSystemLanguageWithTheCurrentSensitivity()
        {
            devices.setPropertyValueByName(Sensor, "Sensitivity", "3");
            Start("de-DE");
            Assert.Equal("Standardeinstellungen", Get<TabPage>(601).Text);
            Assert.Equal(3, Get<TrackBar>(826).Value);
            // The first window is disposed here because the next Start overwrites the view field
            // and Dispose only handles the last one.
            view.Dispose();

            devices.setPropertyValueByName(Sensor, "Sensitivity", "1");
            Start("fr-FR");
            Assert.Equal("Default settings", Get<TabPage>(601).Text);
            Assert.Equal(1, Get<TrackBar>(826).Value);
        }

        [Fact]
        public void DefaultSettingsSetTheDefaultProtectionOnlyWhenChosen()
        {
            devices.setPropertyValueByName(Sensor, "ProtectionEnabled", "NO");
            devices.setPropertyValueByName(Sensor, "Sensitivity", "0");
            Start("en-US");
            // With no radio button chosen, Apply only reports that nothing was chosen and leaves
            // Sensitivity at 0.
            Click(0, 650);
            Assert.Equal("Nothing was chosen.", Get<Label>(652).Text);
            Assert.NotNull(Get<PictureBox>(656).Image);
            Assert.Equal("0", devices.getPropertyValueByName(Sensor, "Sensitivity"));

            Get<RadioButton>(606).Checked = true;
            Click(0, 650);
            Assert.Equal("The factory settings have been restored.", Get<Label>(652).Text);
            Assert.Equal("YES", devices.getPropertyValueByName(Sensor, "ProtectionEnabled"));
            Assert.Equal("2", devices.getPropertyValueByName(Sensor, "Sensitivity"));
        }

        [Fact]
        public void ExpertPageSetsEachLevelOnTheDevice()
        {
            Start("de-DE");
            string[] states = { "Aus", "Niedrig", "Mittel", "Hoch" };
            // Level 0 turns protection off and sets Sensitivity 0; levels 1 to 3 set YES and the
            // level, and the label ends with states[level], for example "Hoch" for 3.
            for (int level = 0; level < 4; level++) {
                Get<TrackBar>(826).Value = level;
                Click(1, 840);
                Assert.Equal(level == 0 ? "NO" : "YES", devices.getPropertyValueByName(Sensor, "ProtectionEnabled"));
                Assert.Equal(level.ToString(), devices.getPropertyValueByName(Sensor, "Sensitivity"));
                Assert.Equal("Die Einstellung wurde übernommen. Aktueller Zustand: " + states[level], Get<Label>(842).Text);
                Assert.NotNull(Get<PictureBox>(846).Image);
            }
        }

        [Fact]
        public void SensorEventsShowTheBalloonOnTheTrayIcon()
        {
            Start("en-US");
            NotifyIcon tray = Get<NotifyIcon>(11);
            foreach (string line in new[] { Sensor + ",FreeFallDetected", Sensor + ",HarddiscParked,1" }) {
                File.AppendAllText(CBlMDevMgObjClass.EventsFile, line + Environment.NewLine);
                // The extra comma makes three parts even for a two-field line: "ShockSensor
                // 1,FreeFallDetected," gives the text "ShockSensor 1 - FreeFallDetected - ".
                string[] parts = (line + ",").Split(',');
                string text = parts[0] + " - " + parts[1] + " - " + parts[2];
                Form balloon = null;
                // Polls for up to 100 rounds of 50 ms (5 s), pumping messages so the event can be
                // handled on the GUI thread and the balloon form can appear.
                for (int i = 0; i < 100 && balloon == null; i++) {
                    Application.DoEvents();
                    Thread.Sleep(50);
                    foreach (Form form in Application.OpenForms)
                        if (form.Text == text) balloon = form;
                }
                Assert.NotNull(balloon);
                // a balloon made on the event channel's thread is never drawn
                Assert.False(balloon.InvokeRequired);
                Assert.Equal(text, tray.BalloonTipText);
                Assert.Equal("ShockSensor Event detected", tray.BalloonTipTitle);
            }
        }

        [Fact]
        public void TrayMenuInfoShowsTheVersionAndCloseEndsTheTool()
        {
            Start("de-DE");
            NotifyIcon tray = Get<NotifyIcon>(11);
            ToolStripItemCollection menu = tray.ContextMenuStrip.Items;
            Assert.Equal("Beenden", menu[3].Text);

            Form info = Get<Form>(5);
            bool shown = false;
            System.Windows.Forms.Timer closer = new System.Windows.Forms.Timer { Interval = 100 };
            // The timer ticks on the GUI thread while the info window is open. The first tick that
            // sees the window clicks its OK button, and a later tick closes the window if it is
            // still visible.
            closer.Tick += delegate {
                if (!info.Visible) return;
                if (shown) info.Close(); // the OK button did not close it
                shown = true;
                Get<Button>(1020).PerformClick();
            };
            closer.Start();
            menu[0].PerformClick();
            closer.Stop();
            Assert.True(shown);
            Assert.Equal(DialogResult.OK, info.DialogResult);
            Assert.Equal(typeof(ControllerGSensor).Assembly.GetName().Version.ToString(), Get<Label>(1014).Text);

            // Menu item 3 ("Beenden") ends the tool: the tray icon is hidden and the view is
            // disposed.
            menu[3].PerformClick();
            Assert.False(tray.Visible);
            Assert.True(view.IsDisposed);
        }
    }
}
