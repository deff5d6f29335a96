/*
 * Exercises the impersonater's tray form, Form1. Start adds App Paths keys under
 * HKEY_LOCAL_MACHINE for the given executables, empties the events file and builds Form1 over a
 * GUIViewLayer in the requested culture. Tests reach Form1's private tray icon, menu and
 * ImpersonaterSet by reflection through Field. Only keys that Start itself created go into
 * addedKeys, and Dispose deletes just those after closing the set's channel and disposing the
 * form. Entries the machine already had stay in place.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using BlMDevMg;
using de.mirinia.quaberen.mobile.silverline2.presentation.gui.impersonator;
using de.mirinia.quaberen.mobile.silverline2.presentation.gui.process_layer;
using de.mirinia.quaberen.mobile.silverline2.presentation.gui.view_layer;
using Microsoft.Win32;
using Xunit;

namespace Silverline2.Tests
{
    /// <summary>
    /// The COM Impersonater's tray form as its Program joins it, on the shipped configuration (test output
    /// Impersonater\) and the device manager stand-in. The App Paths keys a test adds to (Mono's) registry are
    /// removed again; no other tool of the suite is expected to have one on the test machine.
    /// </summary>
    public class ImpersonaterTests : IDisposable
    {
        /// <summary>
        /// The path is relative to Registry.LocalMachine; an executable name is appended to form a
        /// tool's subkey.
        /// </summary>
        const string AppPaths = @"Software\Microsoft\Windows\CurrentVersion\App Paths\";
        static readonly string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Impersonater") + "\\";
        /// <summary>
        /// This list holds the keys this test created, as opposed to ones already present; Dispose
        /// removes only these.
        /// </summary>
        readonly List<string> addedKeys = new List<string>();
        Form1 form;

        public void Dispose()
        {
            // The channel is closed through the private field before the form is disposed.
            Field<ImpersonaterSet>("myImpersonaterSet").setEventChannelState(false);
            form.Dispose();
            foreach (string key in addedKeys)
                Registry.LocalMachine.DeleteSubKeyTree(AppPaths + key);
            File.WriteAllText(CBlMDevMgObjClass.EventsFile, "");
        }

        /// <summary>Program.Main's joining, on a system of the given culture with App Paths entries for the given exes.</summary>
        void Start(string culture, params string[] installed)
        {
            // An existing key is neither changed nor recorded, so Dispose never deletes it. A new
            // key gets the exe name as its default value.
            foreach (string exe in installed)
                if (Registry.LocalMachine.OpenSubKey(AppPaths + exe) == null)
                {
                    Registry.LocalMachine.CreateSubKey(AppPaths + exe).SetValue("", exe);
                    addedKeys.Add(exe);
                }
            CultureInfo systemCulture = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = new CultureInfo(culture);
            try
            {
                File.WriteAllText(CBlMDevMgObjClass.EventsFile, "");
                // The form is built while the culture is switched, so its balloon and menu texts
                // come out in that language.
                form = new Form1(new GUIViewLayer(path + "ConfigDefault", true, true));
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = systemCulture;
            }
        }

        T Field<T>(string name)
        {
            // A field name that doesn't exist makes GetField return null, and the call then throws
            // NullReferenceException.
            return (T)typeof(Form1).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
        }

        [Fact]
        public void TrayIconAppearsAndTheImpersonaterChannelOpens()
        {
            Start("en-US");
            NotifyIcon tray = Field<NotifyIcon>("notifyIcon1");
            Assert.True(tray.Visible);
            Assert.NotNull(tray.Icon);
            // The form is expected to open its set's event channel during construction.
            Assert.True(((IEventChannel)Field<ImpersonaterSet>("myImpersonaterSet")).EventChannelOpenedState);
        }

        [Theory]
        [InlineData("de-DE", "Geräteereignis", "Freier Fall erkannt: die Festplatte wird geschützt.", "Das Touchpad wurde ausgeschaltet.",
            "Die Webcam wurde eingeschaltet.", "Ein Geräteereignis ist eingetreten.")]
        [InlineData("fr-FR", "Device event", "Free fall detected: the hard disc is being protected.", "The touchpad has been switched off.",
            "The webcam has been switched on.", "A device event has occurred.")]
        public void EventLinesShowTheBalloonInTheSystemLanguage(string culture, string title, params string[] texts)
        {
            Start(culture);
            NotifyIcon tray = Field<NotifyIcon>("notifyIcon1");
            List<string> balloons = new List<string>();
            // Each balloon is recorded as title|text, so the title and text are compared together
            // in the order the balloons were shown.
            tray.BalloonTipShown += (sender, e) => balloons.Add(tray.BalloonTipTitle + "|" + tray.BalloonTipText);
            // There are four lines, one per device kind. The fourth, a pointing stick energy
            // saving event, expects the general device event text.
            File.AppendAllText(CBlMDevMgObjClass.EventsFile,
                "ShockSensor 1,FreeFallDetected\nTouchpad 1,SwitchedOff\nWebCam 1,SwitchedOn\nPointingStick 1,SwitchedToEnergySavingMode\n");
            // Messages are pumped for up to about 5 s until as many balloons have been shown as
            // there are expected texts.
            for (int i = 0; i < 100 && balloons.Count < texts.Length; i++)
            {
                Application.DoEvents();
                Thread.Sleep(50);
            }
            // The comparison fails if the balloons differ from the expected ones in count, order,
            // title or text.
            Assert.Equal(texts.Select(text => title + "|" + text), balloons);
        }

        [Fact]
        public void TrayMenuListsExactlyTheToolsWithAnAppPathsEntry()
        {
            // Only FanControl.exe and WirelessSelector.exe get keys. The expected order, Wireless
            // Selector before Fan Control, comes from the menu itself, not from this argument
            // order.
            Start("en-US", "FanControl.exe", "WirelessSelector.exe");
            ToolStripItemCollection menu = Field<ContextMenuStrip>("contextMenuStrip1").Items;
            // Available is checked rather than Visible, because in WinForms Visible reads false
            // for the items of a menu that is not being displayed.
            Assert.Equal(new[] { "Wireless Selector", "Fan Control" },
                menu.Cast<ToolStripItem>().Where(item => item.Available).Select(item => item.Text));
        }

        [Fact]
        public void ChoosingAToolStartsItsExeFoundFromTheWorkingDirectory()
        {
            Start("en-US", "ShockSensorUtility.exe");
            string folder = Path.Combine(Path.GetTempPath(), "ImpersonaterTests");
            Directory.CreateDirectory(folder);
            string started = Path.Combine(folder, "started.txt");
            // The marker file is deleted first, so that a run that left it behind cannot pass this
            // test.
            File.Delete(started);
            // Mono's shell execution runs the file it finds in the working directory; a script stands for the tool
            File.WriteAllText(Path.Combine(folder, "ShockSensorUtility.exe"), "#!/bin/sh\npwd > started.txt\n");
            // chmod marks the script executable, and WaitForExit makes sure the bit is set before
            // the click.
            Process.Start("chmod", "+x " + Path.Combine(folder, "ShockSensorUtility.exe")).WaitForExit();
            string workingDirectory = Environment.CurrentDirectory;
            // The working directory is process-wide, so it is changed only around the click and
            // restored in finally.
            Environment.CurrentDirectory = folder;
            try
            {
                // This menu item is expected to start ShockSensorUtility.exe, the only tool
                // registered here.
                Field<ToolStripMenuItem>("toolStripMenuItemGSensor").PerformClick();
                // The script writes started.txt in its working directory; polling for up to about
                // 5 s allows for the process starting after the click returns.
                for (int i = 0; i < 100 && !File.Exists(started); i++)
                    Thread.Sleep(50);
            }
            finally
            {
                Environment.CurrentDirectory = workingDirectory;
            }
            Assert.True(File.Exists(started));
        }
    }
}
