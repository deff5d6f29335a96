/*
 * Routes the program's diagnostic output through log4net, which is set up lazily from an XML file
 * in the application's base directory. Each public logging or level-query method first tries to
 * configure log4net while the static _IsConfigurate flag is false. It then asks log4net for a
 * logger named after the caller's type, or a fixed name for performance, test and configuration
 * output, and writes only if that level is enabled. Until configuration succeeds, every call
 * writes nothing, and the query methods return false. When shutDown fails, it clears the flag so
 * that the next call configures log4net again.
 */
using System;
using System.IO;

using log4net;
using log4net.Config;

namespace de.mirinia.quaberen.mobile.silverline2.presentation.Diagnostics
{
    /// <summary>
    /// Zentrale Methode des Loggings.
    /// Es wird log4net verwendet für eine konfigurierbare Ausgabe zum Diagnostics
    /// </summary>
    public class LogManager
    {
        /// <summary>
        /// Every logging method below checks this flag and writes nothing while it is false.
        /// configurateByFile sets it once log4net has been configured from a file.
        /// </summary>
        private static Boolean _IsConfigurate;
        /// <summary>
        /// This is updated on every configuration attempt, so it reflects only the most recent
        /// lookup of the file. It stays false until the first attempt.
        /// </summary>
        private static Boolean _noConfigFile = false;
        /// <summary>
        /// Read-only from outside. True when configurateByFile found no configuration file.
        /// </summary>
        public static Boolean NoConfigFile
        {
            get { return _noConfigFile; }
        }

        /// <summary>
        /// Gibt an ob der übergebene Logger den Wert DEBUG hat
        /// Ist mit der Rückgabe false wird keine weitere Ausgabe erzeugt und es wird mit dem 
        /// Programmfluß ohne weitere Delegation zum LogManager fortgefahren
        /// </summary>
        /// <param name="sender">der Aufrufer der Methode</param>
        public static Boolean IsDebugEnabled(Object sender)
        {
            // This check-then-configure pattern is repeated in every entry point. Any change to how
            // configuration is established must be made in all of them.
            if (!_IsConfigurate)
                configurateByFile();
            // The flag is checked again because the attempt above leaves it false when the file is
            // missing. In that case the sender is never touched and the method returns false. The
            // flag stays false, so the next call retries, and a configuration file placed in the
            // folder later turns logging on while the program is running.
            if (_IsConfigurate)
            {
                // A Type passed as sender is used directly, so static code can pass
                // typeof(SomeClass); any other object is reduced to its runtime type. log4net
                // names the logger after that type, so levels can be set per class in the
                // configuration file. A null sender throws a NullReferenceException here, but only
                // once configuration has succeeded.
                ILog lLog = log4net.LogManager.GetLogger(((sender is System.Type) ? (System.Type)sender : (sender.GetType())));
                return lLog.IsDebugEnabled;
            }
            return false;
        }

        /// <summary>
        /// This follows the same check, configure and query sequence as IsDebugEnabled, and reports
        /// the INFO level of the caller's logger.
        /// </summary>
        public static Boolean IsInfoEnabled(Object sender)
        {
            if (!_IsConfigurate)
                configurateByFile();
            if (_IsConfigurate)
            {
                ILog lLog = log4net.LogManager.GetLogger(((sender is System.Type) ? (System.Type)sender : (sender.GetType())));
                return lLog.IsInfoEnabled;
            }
            return false;
        }

        /// <summary>
        /// Same sequence as above, reporting the WARN level.
        /// </summary>
        public static Boolean IsWarnEnabled(Object sender)
        {
            if (!_IsConfigurate)
                configurateByFile();
            if (_IsConfigurate)
            {
                ILog lLog = log4net.LogManager.GetLogger(((sender is System.Type) ? (System.Type)sender : (sender.GetType())));
                return lLog.IsWarnEnabled;
            }
            return false;
        }

        /// <summary>
        /// Same sequence as above, reporting the ERROR level.
        /// </summary>
        public static Boolean IsErrorEnabled(Object sender)
        {
            if (!_IsConfigurate)
                configurateByFile();
            if (_IsConfigurate)
            {
                ILog lLog = log4net.LogManager.GetLogger(((sender is System.Type) ? (System.Type)sender : (sender.GetType())));
                return lLog.IsErrorEnabled;
            }
            return false;
        }

        /// <summary>
        /// Same sequence as above, reporting the FATAL level.
        /// </summary>
        public static Boolean IsFatalEnabled(Object sender)
        {
            if (!_IsConfigurate)
                configurateByFile();
            if (_IsConfigurate)
            {
                ILog lLog = log4net.LogManager.GetLogger(((sender is System.Type) ? (System.Type)sender : (sender.GetType())));
                return lLog.IsFatalEnabled;
            }
            return false;
        }


        /// <summary>
        /// Konfiguriert log4net aus der übergebenen Datei im Programmordner. Fehlt die Datei, bleibt
        /// das Logging aus und NoConfigFile wird gesetzt.
        /// </summary>
        /// <param name="filename">Das name des neuen Konfigurationsfiles</param>
        public static void configurateByFile(String filename)
        {
            // Path.Combine returns filename unchanged when it is an absolute path, so a caller can
            // also name a file outside the program folder.
            FileInfo configFile = new FileInfo(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, filename));
            // This is recorded before the early return, so NoConfigFile is true exactly when the
            // last attempt found no file.
            _noConfigFile = !configFile.Exists;
            if (_noConfigFile)
            {
                _IsConfigurate = false;
                return;
            }
            // XmlConfigurator reads the appender and level setup from the XML file.
            XmlConfigurator.Configure(configFile);
            // The flag copies log4net's own repository state instead of being set to true. A file
            // that log4net does not accept therefore leaves logging off, and the next call tries
            // again.
            _IsConfigurate = log4net.LogManager.GetRepository().Configured;
        }

        /// <summary>
        /// Konfiguriert log4net aus Diagnostics.log.config im Programmordner.
        /// </summary>
        public static void configurateByFile()
        {
            // Every lazy configuration in this class goes through this parameterless overload, so
            // this is the file name the program folder has to provide.
            configurateByFile("Diagnostics.log.config");
        }

        /// <summary>
        /// Fährt log4net herunter. Bei einem Fehler wird die Konfiguration als ungültig markiert.
        /// </summary>
        public static void shutDown()
        {
            try
            {
                // log4net shuts down its repositories here, which closes their appenders.
                log4net.LogManager.Shutdown();
            }
            catch (Exception e)
            {
                // The failure is written to the console, not through log4net. Clearing the flag
                // makes the next logging call configure from the file again.
                Console.Write(e.Message);
                _IsConfigurate = false;
            }
        }


        /// <summary>
        /// The message is passed on as an object, and log4net renders it to text.
        /// </summary>
        public static void Debug(Object sender, Object message)
        {
            if (!_IsConfigurate)
                configurateByFile();
            if (_IsConfigurate)
            {
                ILog lLog = log4net.LogManager.GetLogger(((sender is System.Type) ? (System.Type)sender : (sender.GetType())));
                // The level check skips the call entirely when DEBUG is off for this logger.
                if (lLog.IsDebugEnabled)
                    lLog.Debug(message);
            }
        }

        /// <summary>
        /// This works like the two-argument Debug, but also passes t, so log4net records the
        /// exception together with the message.
        /// </summary>
        public static void Debug(Object sender, Object message, Exception t)
        {
            if (!_IsConfigurate)
                configurateByFile();
            if (_IsConfigurate)
            {
                ILog lLog = log4net.LogManager.GetLogger(((sender is System.Type) ? (System.Type)sender : (sender.GetType())));
                if (lLog.IsDebugEnabled)
                    lLog.Debug(message, t);
            }
        }

        /// <summary>
        /// Info, Warn, Error and Fatal below repeat the Debug pattern at their own level. Within
        /// each pair, the overloads differ only in whether an exception is passed along.
        /// </summary>
        public static void Info(Object sender, Object message)
        {
            if (!_IsConfigurate)
                configurateByFile();
            if (_IsConfigurate)
            {
                ILog lLog = log4net.LogManager.GetLogger(((sender is System.Type) ? (System.Type)sender : (sender.GetType())));
                if (lLog.IsInfoEnabled)
                    lLog.Info(message);
            }
        }

        public static void Info(Object sender, Object message, Exception t)
        {
            if (!_IsConfigurate)
                configurateByFile();
            if (_IsConfigurate)
            {
                ILog lLog = log4net.LogManager.GetLogger(((sender is System.Type) ? (System.Type)sender : (sender.GetType())));
                if (lLog.IsInfoEnabled)
                    lLog.Info(message, t);
            }
        }

        public static void Warn(Object sender, Object message)
        {
            if (!_IsConfigurate)
                configurateByFile();
            if (_IsConfigurate)
            {
                ILog lLog = log4net.LogManager.GetLogger(((sender is System.Type) ? (System.Type)sender : (sender.GetType())));
                if (lLog.IsWarnEnabled)
                    lLog.Warn(message);
            }
        }

        public static void Warn(Object sender, Object message, Exception t)
        {
            if (!_IsConfigurate)
                configurateByFile();
            if (_IsConfigurate)
            {
                ILog lLog = log4net.LogManager.GetLogger(((sender is System.Type) ? (System.Type)sender : (sender.GetType())));
                if (lLog.IsWarnEnabled)
                    lLog.Warn(message, t);
            }
        }

        public static void Error(Object sender, Object message)
        {
            if (!_IsConfigurate)
                configurateByFile();
            if (_IsConfigurate)
            {
                ILog lLog = log4net.LogManager.GetLogger(((sender is System.Type) ? (System.Type)sender : (sender.GetType())));
                if (lLog.IsErrorEnabled)
                    lLog.Error(message);
            }
        }

        public static void Error(Object sender, Object message, Exception t)
        {
            if (!_IsConfigurate)
                configurateByFile();
            if (_IsConfigurate)
            {
                ILog lLog = log4net.LogManager.GetLogger(((sender is System.Type) ? (System.Type)sender : (sender.GetType())));
                if (lLog.IsErrorEnabled)
                    lLog.Error(message, t);
            }
        }

        public static void Fatal(Object sender, Object message)
        {
            if (!_IsConfigurate)
                configurateByFile();
            if (_IsConfigurate)
            {
                ILog lLog = log4net.LogManager.GetLogger(((sender is System.Type) ? (System.Type)sender : (sender.GetType())));
                if (lLog.IsFatalEnabled)
                    lLog.Fatal(message);
            }
        }

        public static void Fatal(Object sender, Object message, Exception t)
        {
            if (!_IsConfigurate)
                configurateByFile();
            if (_IsConfigurate)
            {
                ILog lLog = log4net.LogManager.GetLogger(((sender is System.Type) ? (System.Type)sender : (sender.GetType())));
                if (lLog.IsFatalEnabled)
                    lLog.Fatal(message, t);
            }
        }

        /// <summary>
        /// Performance-Logging
        /// </summary>
        public static void Perfomance(String bemerkung, long endTick, long startTick)
        {
            if (!_IsConfigurate)
                configurateByFile();
            if (_IsConfigurate)
            {
                // A fixed logger name is used instead of the caller's type, so all timing output
                // can be switched on or routed through a single "Performance" entry in the
                // configuration. It is written at INFO.
                ILog lLog = log4net.LogManager.GetLogger("Performance");
                if (lLog.IsInfoEnabled)
                {
                    // endTick comes first in the parameter list, and swapping the arguments gives
                    // a negative difference. For example, startTick 1000 and endTick 1500 with
                    // bemerkung "Load" give 500, logged as "[Perf] Load [ Ticks : 500 ]". The unit
                    // is whatever the caller measured in.
                    long lDiff = endTick - startTick;
                    lLog.Info("[Perf] " + bemerkung + " [ Ticks : " + lDiff.ToString() + " ]");
                }

            }
        }

        /// <summary>
        /// Test-Logging für Testausgaben für Entwickler
        /// </summary>
        public static void Test(Object message)
        {
            if (!_IsConfigurate)
                configurateByFile();
            if (_IsConfigurate)
            {
                // There is no level check here, so log4net's own INFO threshold for "Test-Logger"
                // decides whether anything appears.
                ILog lLog = log4net.LogManager.GetLogger("Test-Logger");

                lLog.Info(message);

            }

        }
        /// <summary>
        /// Test-Logging für Testausgaben für Entwickler
        /// </summary>
        /// <param name="t">Exception</param>
        public static void Test(Object message, Exception t)
        {
            if (!_IsConfigurate)
                configurateByFile();
            if (_IsConfigurate)
            {
                ILog lLog = log4net.LogManager.GetLogger("Test-Logger");

                lLog.Info(message, t);
            }
        }
        /// <summary>
        /// Info-Logging als Hinweis auf falsch eingebundene Konfigurationen
        /// </summary>
        public static void ConfigurationInfo(Object message)
        {
            if (!_IsConfigurate)
                configurateByFile();
            if (_IsConfigurate)
            {
                // All configuration hints share this fixed logger name, whichever class calls.
                // They are written at INFO without a prior level check.
                ILog lLog = log4net.LogManager.GetLogger("Systemkonfig.");
                lLog.Info(message);
            }
        }
        /// <summary>
        /// Info-Logging als Hinweis auf falsch eingebundene Konfigurationen
        /// </summary>
        public static void ConfigurationInfo(Object message, Exception t)
        {
            if (!_IsConfigurate)
                configurateByFile();
            if (_IsConfigurate)
            {
                ILog lLog = log4net.LogManager.GetLogger("Systemkonfig.");
                lLog.Info(message, t);
            }
        }

    }
}
