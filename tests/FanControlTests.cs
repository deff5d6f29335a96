/*
 * Drives the Fan Control window end to end. Start builds a ProcessLayer for the tool named in the
 * German configuration and sets the fan level through its set. It then shows a GUIViewLayer wired
 * to a ControllerFan, and the tests work its controls by their configuration ids. The device data
 * file is read into data when each test instance is created, and Dispose writes it back after
 * closing the event channel and window, so no test sees another's device changes. Level reads the
 * level through a separate ProcessLayer, not through the set the window holds.
 */
using System;
using System.Globalization;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using BlMDevMg;
using de.mirinia.quaberen.mobile.silverline2.presentation.gui.process_layer;
using de.mirinia.quaberen.mobile.silverline2.presentation.gui.view_layer;
using Xunit;

namespace Silverline2.Tests
{
    /// <summary>
    /// Fan Control as its Program joins it, on the shipped configuration (test output FanControl\) and the
    /// device manager stand-in, whose data file every test leaves as it found it.
    /// </summary>
    public class FanControlTests : IDisposable
    {
        /// <summary>
        /// The trailing backslash lets Start append file names directly, as in path +
        /// "ConfigDefault_de.xml".
        /// </summary>
        static readonly string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "FanControl") + "\\";
        /// <summary>
        /// The field initializer runs for each test instance before Start, so it captures the data
        /// file before this test changes it; the expert page test overwrites it.
        /// </summary>
        readonly string data = File.ReadAllText(CBlMDevMgObjClass.DataFile);
        GUIViewLayer view;
        ProcessLayer process;

        /// <summary>
        /// The event channel is shut before the window goes. Close is skipped when the tray close
        /// test has already disposed the window. Restoring the data file comes last.
        /// </summary>
        public void Dispose()
        {
            ((FanSet)process.ConcreteSet).setEventChannelState(false);
            if (!view.IsDisposed)
                view.Close();
            File.WriteAllText(CBlMDevMgObjClass.DataFile, data);
        }

        /// <summary>Program.Main's joining, on a system of the given culture with the fan at the given level.</summary>
        void Start(string culture, int level)
        {
            // The culture is switched only while the window is built, because the view takes its
            // language then; the finally block puts the runner's culture back even if building
            // fails.
            CultureInfo systemCulture = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = new CultureInfo(culture);
            try
            {
                // The events file is emptied so that no line left by an earlier test reaches this
                // window's listener.
                File.WriteAllText(CBlMDevMgObjClass.EventsFile, "");
                // The tool name is always read from the German configuration file, whatever
                // culture is set.
                process = new ProcessLayer(Config.getToolnameFromFile(path + "ConfigDefault_de.xml"));
                // The level is set before the view exists, so the slider shows it on load; the
                // first test starts at 3 and expects 3 on the slider.
                Assert.True(((IFanSet)process.ConcreteSet).SetFanSettingValue(level));
                view = new GUIViewLayer(path + "ConfigDefault", true);
                view.Controller = new ControllerFan(view, process);
                view.Show();
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = systemCulture;
            }
        }

        T Item<T>(int id)
        {
            // The cast through object lets any component type be requested; an id holding another
            // kind of control throws InvalidCastException.
            return (T)(object)view.getItemById(id).component;
        }

        int Level()
        {
            // A fresh ProcessLayer for "Fan Control" reads the level apart from the set the window
            // holds.
            return ((IFanSet)new ProcessLayer("Fan Control").ConcreteSet).GetFanSettingValue();
        }

        /// <summary>
        /// The fr-FR row expects the English texts.
        /// </summary>
        [Theory]
        [InlineData("de-DE", "Wie soll sich der Lüfter verhalten?", "Beenden")]
        [InlineData("fr-FR", "How should the fan behave?", "Close")]
        public void WindowOpensInTheSystemLanguageWithTheFanLevelOnTheSlider(string culture, string question, string close)
        {
            Start(culture, 3);
            Assert.Equal("Fan Control", view.Text);
            Assert.Equal(question, Item<Label>(701).Text);
            // Entry 3 of the tray menu is the close item; entry 0, used later, opens the info
            // form.
            Assert.Equal(close, Item<NotifyIcon>(11).ContextMenuStrip.Items[3].Text);
            Assert.Equal(3, Item<TrackBar>(821).Value);
        }

        [Fact]
        public void AssistantSetsQuietBalancedOrPerformanceAndNamesIt()
        {
            Start("en-US", 1);
            // Radio i maps to level i: 726 gives 0 (Quiet), 729 gives 2 (Balanced) and 732 gives 4
            // (Performance). Button 740 applies the choice and label 742 reports it.
            int[] radios = { 726, 729, 732 }, levels = { 0, 2, 4 };
            string[] names = { "Quiet", "Balanced", "Performance" };
            for (int i = 0; i < radios.Length; i++)
            {
                Item<RadioButton>(radios[i]).Checked = true;
                Item<Button>(740).PerformClick();
                Assert.Equal(levels[i], Level());
                Assert.Equal("The fan setting was applied: " + names[i], Item<Label>(742).Text);
            }
        }

        [Fact]
        public void ExpertPageSetsTheSliderLevelAndTellsWhenNoFanTakesIt()
        {
            Start("de-DE", 0);
            // Button 102 switches from the assistant panel 700 to the expert panel 800.
            Item<Button>(102).PerformClick();
            Assert.True(Item<Panel>(800).Visible);
            Assert.False(Item<Panel>(700).Visible);
            Item<TrackBar>(821).Value = 3;
            Item<Button>(840).PerformClick();
            Assert.Equal(3, Level());
            Assert.Equal("Die Lüfterstufe wurde gesetzt: Leistung Ausgeglichen", Item<Label>(842).Text);

            // Renaming ENERGY_CONTROL to NO_FAN in the data file leaves no device that takes the
            // level, so the second apply must report failure; Dispose restores the file.
            File.WriteAllText(CBlMDevMgObjClass.DataFile, data.Replace("ENERGY_CONTROL", "NO_FAN"));
            Item<Button>(840).PerformClick();
            Assert.Equal("Die Lüfterstufe konnte nicht gesetzt werden.", Item<Label>(842).Text);
        }

        [Fact]
        public void TrayInfoShowsTheVersionAndTrayCloseEndsTheProgram()
        {
            Start("en-US", 2);
            NotifyIcon tray = Item<NotifyIcon>(11);
            Form info = Item<Form>(5);
            string shownVersion = null;
            // The label is read and button 54 clicked inside Shown, which captures the version
            // while the form is open and closes it; the Visible check then confirms it closed.
            info.Shown += (sender, e) =>
            {
                shownVersion = Item<Label>(52).Text;
                Item<Button>(54).PerformClick();
            };
            tray.ContextMenuStrip.Items[0].PerformClick();
            Assert.Equal(typeof(ControllerFan).Assembly.GetName().Version.ToString(), shownVersion);
            Assert.False(info.Visible);

            // Tray close disposes the window and hides the icon.
            tray.ContextMenuStrip.Items[3].PerformClick();
            Assert.True(view.IsDisposed);
            Assert.False(tray.Visible);
        }

        [Fact]
        public void FanEventLineShowsInTheListenerLabel()
        {
            Start("en-US", 2);
            // An appended line is delivered as a fan event; until one arrives the label shows "-".
            File.AppendAllText(CBlMDevMgObjClass.EventsFile, "Fan 1,SwitchedToEnergySavingMode,1\n");
            Label listener = Item<Label>(900);
            // The loop polls up to 100 times at 50 ms each, about 5 s. Messages are pumped each
            // round so that any update posted to the UI thread can run.
            for (int i = 0; i < 100 && listener.Text == "-"; i++)
            {
                Application.DoEvents();
                Thread.Sleep(50);
            }
            Assert.Equal("Fan 1,SwitchedToEnergySavingMode,1", listener.Text);
        }
    }
}
