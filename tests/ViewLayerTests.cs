/*
 * Checks the generic view layer against its own ViewLayer configs. Open builds a GUIViewLayer with
 * a ViewLayerTestController, whose methods the config's actions call. Tests then read components
 * back by item id to check layout, sets, localized texts, actions, listeners and sub windows.
 * Other tests use Config, Validator, HtmlComponent and Item directly, without a window. The
 * refused flag is set by a timer that closes the config error box, so a test can assert on a
 * rejected config instead of waiting on it.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using de.mirinia.quaberen.mobile.silverline2.presentation.gui.process_layer;
using de.mirinia.quaberen.mobile.silverline2.presentation.gui.view_layer;
using Xunit;

namespace Silverline2.Tests
{
    /// <summary>
    /// Supplies the methods that the test configs' actions name: Greeting, Count and Twice.
    /// </summary>
    public class ViewLayerTestController : ControllerBase
    {
        private int count;

        public ViewLayerTestController(GUIViewLayer p_viewLayer, ProcessLayer p_processLayer)
            : base(p_viewLayer, p_processLayer)
        {
            // Sets the base class's DerivedInstance to this object.
            this.DerivedInstance = this;
        }

        public string Greeting(string who)
        {
            // Prefixes the reference value "greeting": in English, Greeting("World") gives "Hello
            // World".
            return getReferenceValue("greeting") + " " + who;
        }

        public string Count()
        {
            // The counter belongs to this controller, so it starts at 0 for each window; two calls
            // return "1" and then "2".
            return (++count).ToString();
        }

        public string Twice(int value)
        {
            // For example, Twice(21) returns "42".
            return (2 * value).ToString();
        }
    }

    /// <summary>
    /// Subclassed only to reach the protected OnNavigated, so a test can report a navigation
    /// without a browser engine.
    /// </summary>
    public class NavigatingHtmlComponent : HtmlComponent
    {
        // what the browser engine reports after following a link
        public void Navigated(string url)
        {
            OnNavigated(new WebBrowserNavigatedEventArgs(new Uri(url)));
        }
    }

    public class ViewLayerTests
    {
        private static readonly string dir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ViewLayerConfigs");

        /// <summary>
        /// Instance field; xUnit builds a new test object per test, so it starts false each time.
        /// </summary>
        private bool refused;

        // Joined as the tools' Program.cs do; the culture picks the config file and its language.
        // A refused config's message box is closed and noted, so no test waits on it.
        private GUIViewLayer Open(string configBase, string culture)
        {
            System.Windows.Forms.Timer closer = new System.Windows.Forms.Timer();
            closer.Interval = 100;
            // Closes only the first form titled "File loading error" on each tick and notes that
            // the config was refused.
            closer.Tick += (sender, args) =>
            {
                foreach (Form form in Application.OpenForms)
                {
                    if (form.Text == "File loading error")
                    {
                        refused = true;
                        form.Close();
                        return;
                    }
                }
            };
            // The culture is swapped only while the window is built and shown; the finally block
            // restores the old one.
            CultureInfo old = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = new CultureInfo(culture);
            try
            {
                GUIViewLayer view = new GUIViewLayer(Path.Combine(dir, configBase), true);
                // The tool name always comes from the German file, whatever the culture.
                ProcessLayer process = new ProcessLayer(Config.getToolnameFromFile(Path.Combine(dir, "ViewLayer_de.xml")));
                view.Controller = new ViewLayerTestController(view, process);
                // Started just before Show, because the tests check refused right after Open
                // returns, so a refused config's box must be closed during Show.
                closer.Start();
                view.Show();
                return view;
            }
            finally
            {
                closer.Dispose();
                Thread.CurrentThread.CurrentCulture = old;
            }
        }

        [Theory]
        [InlineData("de-DE", "Test der Ansicht", "Hallo")]
        [InlineData("fr-FR", "View layer test", "Hello")]
        public void ConfigBuildsTheWindowWithItsItemsSetsAndTexts(string culture, string title, string greeting)
        {
            // fr-FR has no file of its own here, so it shows the English texts, just as in the
            // Shock Sensor tool.
            GUIViewLayer view = Open("ViewLayer", culture);
            try
            {
                Assert.False(refused);
                Assert.Equal(title, view.Text);
                Assert.Equal(300, view.ClientSize.Width);
                // Item 10 is a plain label placed directly on the main window.
                Label label = (Label)view.getItemById(10).component;
                Assert.Same(view, label.Parent);
                Assert.Equal(greeting, label.Text);
                // A non-control item: its component is a ToolTip, not a child of the form.
                Assert.IsType<ToolTip>(view.getItemById(30).component);
                Assert.NotNull(((Button)view.getItemById(11).component).Image);

                // container with its own subitem; including-sets "red" includes "wide" and wins over the item's Width
                Label inPanel = (Label)view.getItemById(21).component;
                Assert.Same(view.getItemById(20).component, inPanel.Parent);
                Assert.Equal(220, inPanel.Width);
                Assert.Equal(Color.FromArgb(255, 0, 0).ToArgb(), inPanel.ForeColor.ToArgb());
                // "#RRGGBBAA"
                Assert.Equal(Color.FromArgb(0x44, 0x11, 0x22, 0x33), ((Label)view.getItemById(13).component).ForeColor);

                // Item 51 belongs to the first sub window, not the main window.
                Form subWindow = (Form)view.getSubwindowComponents()[0].component;
                Button ok = (Button)view.getItemById(51).component;
                Assert.Same(subWindow, ok.Parent);
                Assert.Equal(150, subWindow.Width);
                Assert.Equal(DialogResult.OK, ok.DialogResult);

                // Initial action: controller method with a constant argument, result written to the text box
                Assert.Equal(greeting + " World", ((TextBox)view.getItemById(12).component).Text);
            }
            finally
            {
                view.Close();
            }
        }

        [Fact]
        public void ClickRunsTheControllerMethodAndCopiesAValue()
        {
            GUIViewLayer view = Open("ViewLayer", "en-US");
            try
            {
                Button button = (Button)view.getItemById(11).component;
                // Two clicks run Count twice, so label 13 ends at "2"; label 21 gets the "Hello
                // World" that the initial action wrote.
                button.PerformClick();
                button.PerformClick();
                Assert.Equal("2", ((Label)view.getItemById(13).component).Text);
                Assert.Equal("Hello World", ((Label)view.getItemById(21).component).Text);
            }
            finally
            {
                view.Close();
            }
        }

        [Fact]
        public void ClickWithAnArgumentOrConditionSourceThatGivesNothingRunsNoMethod()
        {
            GUIViewLayer view = Open("ViewLayer", "en-US");
            try
            {
                // Twice(int) gets the button's empty Tag; Count's condition names a property nothing has
                ((Button)view.getItemById(15).component).PerformClick();
                // Label 13 stays empty, which shows that neither Twice nor Count ran.
                Assert.Equal("", ((Label)view.getItemById(13).component).Text);
            }
            finally
            {
                view.Close();
            }
        }

        [Fact]
        public void SubWindowButtonActsOnItsOwnWindow()
        {
            GUIViewLayer view = Open("ViewLayer", "en-US");
            Form subWindow = (Form)view.getSubwindowComponents()[0].component;
            try
            {
                subWindow.Show();
                ((Button)view.getItemById(51).component).PerformClick();
                // The sub window's OK button hides only its own window; the main window stays
                // visible.
                Assert.False(subWindow.Visible);
                Assert.True(view.Visible);
            }
            finally
            {
                subWindow.Close();
                view.Close();
            }
        }

        [Fact]
        public void ReadingTheConfigAgainReplacesItsItemsActionsAndListeners()
        {
            Config config = new Config();
            using (Form form = new Form())
            {
                config.mainWindow.component = form;
                // Read once to fill the config's collections, then read a second time with the
                // extra argument.
                config.readConfig(Path.Combine(dir, "ViewLayer_en.xml"));
                int[] first = { config.mainWindow.controlItems.Count, config.mainWindow.componentItems.Count, config.actions.Count, config.listeners.Count };
                config.readConfig(Path.Combine(dir, "ViewLayer_en.xml"), 1);
                // Equal counts mean the second read replaced the items, actions and listeners
                // instead of adding to them.
                Assert.Equal(first, new[] { config.mainWindow.controlItems.Count, config.mainWindow.componentItems.Count, config.actions.Count, config.listeners.Count });
                // Each action's owner is the same object as the item stored under its id, so no
                // action points at an item from the first read.
                Assert.All(config.actions, action => Assert.Same(config.items[action.ownerItem.id], action.ownerItem));
            }
        }

        [Fact]
        public void HtmlComponentWithoutListenersNavigatesAndSetsNoControlPropertyAsAttribute()
        {
            using (NavigatingHtmlComponent html = new NavigatingHtmlComponent())
            {
                // A page kept in memory, reached below through an about:blank address followed by
                // its name.
                html.htmlPages["page.html"] = "<html><body>Page</body></html>";
                html.Navigated("about:blankpage.html");
                html.Navigated("http://www.example.com/");
                // With no listeners, both navigations complete without throwing, and Text cannot
                // be set as an attribute.
                Assert.False(html.setProperty("Text", "changed"));
            }
        }

        [Fact]
        public void ComponentIsCreatedWithACreationParameter()
        {
            // The second argument is passed as a creation parameter; the result must still be a
            // Label.
            Assert.IsType<Label>(Item.getDynamicObject("System.Windows.Forms.Label", "label"));
        }

        [Fact]
        public void ListenerReceivesADeviceEventFromAnotherThread()
        {
            GUIViewLayer view = Open("ViewLayer", "en-US");
            try
            {
                // Calls the handler from a worker thread, as the device event channel would.
                Thread events = new Thread(() => view.Controller.ProcessLayerEventHandler(this,
                    new ProcessLayerEventArgs("Shock Sensor", "FreeFallDetected", "1")));
                events.Start();
                // Pumps messages for up to 500 rounds of 10 ms (5 s) while the worker lives, so
                // work passed back to the GUI thread can run.
                for (int i = 0; events.IsAlive && i < 500; i++)
                {
                    Application.DoEvents();
                    Thread.Sleep(10);
                }
                // The listener joins device, event and value with commas.
                Assert.Equal("Shock Sensor,FreeFallDetected,1", ((Label)view.getItemById(14).component).Text);
            }
            finally
            {
                view.Close();
            }
        }

        [Fact]
        public void ConfigBreakingTheSchemaIsRefusedAndTheWindowCloses()
        {
            // The view is still returned; its window ends up not visible.
            GUIViewLayer view = Open("Broken", "en-US");
            Assert.True(refused);
            Assert.False(view.Visible);
        }

        [Theory]
        [InlineData("target-id=\"12\"", "target-id=\"twelve\"")]
        [InlineData("invoking-event=\"Click\" method", "event=\"Click\" method")]
        [InlineData("<listener event=\"FreeFallDetected\" property=\"Text\" />", "<listener property=\"Text\" /><listener property=\"Tag\" />")]
        public void ValidatorRefusesWhatConfigCannotRead(string good, string broken)
        {
            string text = File.ReadAllText(Path.Combine(dir, "ViewLayer_en.xml"));
            // Proves the fragment is present, so the Replace below really changes the file that is
            // validated.
            Assert.Contains(good, text);
            string file = Path.Combine(dir, "Changed.xml");
            // Written next to the good configs and deleted in the finally block.
            File.WriteAllText(file, text.Replace(good, broken));
            try
            {
                Assert.False(Validator.validate(file));
            }
            finally
            {
                File.Delete(file);
            }
        }
    }
}
