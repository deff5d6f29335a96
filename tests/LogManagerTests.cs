/*
 * Checks that LogManager is configured by file name. A missing file must leave logging off, and a
 * log4net XML written beside the test assembly must route messages to the file it names. Each test
 * logs a text tagged with a fresh Guid, so lines from other runs can neither satisfy nor break the
 * check.
 */
using System;
using System.IO;
using de.mirinia.quaberen.mobile.silverline2.presentation.Diagnostics;
using Xunit;

namespace Silverline2.Tests
{
    public class LogManagerTests
    {
        [Fact]
        public void MissingConfigFileLeavesLoggingOff()
        {
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            string defaultConfig = Path.Combine(dir, "Diagnostics.log.config");
            // The default configuration is moved aside so LogManager has nothing to fall back on;
            // the finally block moves it back even when an assertion fails.
            File.Move(defaultConfig, defaultConfig + ".away");
            try
            {
                LogManager.configurateByFile("missing.log.config");
                Assert.True(LogManager.NoConfigFile);
                string text = "dropped " + Guid.NewGuid();
                LogManager.Error(this, text);
                Assert.False(LogManager.IsErrorEnabled(this));
                // Every .log file in the base directory is scanned, because the dropped message
                // must appear in none of them.
                foreach (string log in Directory.GetFiles(dir, "*.log"))
                    Assert.DoesNotContain(text, File.ReadAllText(log));
            }
            finally
            {
                File.Move(defaultConfig + ".away", defaultConfig);
            }
        }

        [Fact]
        public void MessageReachesTheLogFileOfTheConfig()
        {
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            string log = Path.Combine(dir, "test-messages.log");
            // MinimalLock releases the file between writes, so the test can read it while the
            // appender is still configured. The pattern yields lines such as "WARN written
            // <guid>", which the Contains check looks for.
            File.WriteAllText(Path.Combine(dir, "test.log.config"),
                "<log4net><appender name='F' type='log4net.Appender.FileAppender'><file value='test-messages.log' />" +
                "<lockingModel type='log4net.Appender.FileAppender+MinimalLock' />" +
                "<layout type='log4net.Layout.PatternLayout'><conversionPattern value='%level %message%newline' /></layout></appender>" +
                "<root><level value='DEBUG' /><appender-ref ref='F' /></root></log4net>");
            LogManager.configurateByFile("test.log.config");
            Assert.False(LogManager.NoConfigFile);
            string text = "written " + Guid.NewGuid();
            LogManager.Warn(this, text);
            Assert.Contains("WARN " + text, File.ReadAllText(log));
        }
    }
}
