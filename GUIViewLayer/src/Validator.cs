/*
 * Checks a config file against the XML schema stored beside the executing assembly and returns
 * whether it is valid. Static fields carry the result between validate and the validation
 * callback. validate resets them, the callback clears the flag and records each message, and
 * validate logs the collected messages before returning.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Reflection;

using de.mirinia.quaberen.mobile.silverline2.presentation.Diagnostics;

namespace de.mirinia.quaberen.mobile.silverline2.presentation.gui.view_layer
{
    public class Validator
    {
        private static bool validatingIsValid;
        private static IList<String> validatingErrorList;

        public static bool validate(String configfile)
        {
            // Reset on each call, since the static state is shared by all calls.
            validatingIsValid = false;
            validatingErrorList = null;

            String applicationPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + "\\";
            LogManager.Debug(String.Empty, applicationPath);

            // Both files must exist. Otherwise the matching error is logged and false is returned,
            // with no error list created.
            if (File.Exists(configfile) && File.Exists(applicationPath + Config.schemaFile))
            {
                XmlReaderSettings settings = new XmlReaderSettings();
                settings.ValidationType = ValidationType.Schema;

                settings.Schemas.Add(Config.xmlNamespace, applicationPath
                        + Config.schemaFile);

                // Without ReportValidationWarnings, only schema errors reach the callback.
                settings.ValidationFlags = System.Xml.Schema.XmlSchemaValidationFlags.None;

                settings.ValidationEventHandler += new System.Xml.Schema.ValidationEventHandler(validator_ValidationEventHandler);
                settings.DtdProcessing = DtdProcessing.Parse;
                settings.XmlResolver = null;
                XmlReader xml = XmlReader.Create(configfile, settings);

                // Starts valid, so any callback or read exception turns it false.
                validatingIsValid = true;
                validatingErrorList = new List<String>();

                // Reading to the end drives validation; malformed XML throws here instead of
                // reaching the callback.
                try
                {
                    while (xml.Read()) ;
                }
                catch (Exception e)
                {
                    validatingIsValid = false;
                    LogManager.Error(String.Empty, "Validator: exception: " + e.Message, e);
                }

                xml.Close();
            }
            else if (!File.Exists(configfile))
            {
                LogManager.Error(String.Empty, "Validator: Configfile not exists");
            }
            else if (!File.Exists(applicationPath + Config.schemaFile))
            {
                LogManager.Error(String.Empty, "Validator: Schema not exists");
            }
            else
            {
                LogManager.Error(String.Empty, "Validator: Schema or Configfile not exists");
            }

            // Null when a file was missing, because the list is only created once both files are
            // found.
            if (validatingErrorList != null)
            {
                foreach (String error in validatingErrorList)
                {
                    LogManager.Error(String.Empty, "Validator: " + error);
                }
            }

            return validatingIsValid;
        }

        private static void validator_ValidationEventHandler(object sender, System.Xml.Schema.ValidationEventArgs e)
        {
            validatingIsValid = false;
            validatingErrorList.Add(e.Message);
        }
    }
}
