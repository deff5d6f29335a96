/*
 * Builds the English text of log messages, grouped into nested static classes named Debug, Info,
 * Warn and Error, which match the LogManager levels. Each method only concatenates its arguments
 * into a fixed sentence and returns it. None of them logs, validates or caches anything.
 */
using System;
using System.Resources;

namespace de.mirinia.quaberen.mobile.silverline2.presentation.Diagnostics
{
    /// <summary>
    /// All the useful members are static. The public constructor creates an instance that holds no
    /// state.
    /// </summary>
    public class LogMessages
    {
        public LogMessages()
        {
        }

        public static class Debug
        {
            public static String configChangedByArgument(String configFile)
            {
                // C# concatenation treats a null string as empty, so a null configFile gives the
                // sentence with nothing after "New config: ".
                return "Config has been changed by Argument. New config: " + configFile;
            }

            public static String languageChangedByArgument(String language)
            {
                return "Language has been changed by Argument. Selected language: " + language;
            }


            public static String startReadingItem(int id)
            {
                // The id is turned into decimal text and wrapped in literal quotes, so id 7 gives:
                // The item with id "7" was found.
                return "The item with id \"" + id + "\" was found.";
            }

            public static String endReadingItem(int id, String type)
            {
                // For example, id 7 and type "Button" give: The item with id "7" was read
                // successfully. (type: Button)
                return "The item with id \"" + id + "\" was read successfully. (type: " + type + ")";

            }

        }

        public static class Info
        {
            public static String configReadingStarted(String configFile)
            {
                return "Start reading config. File: " + configFile;
            }

            public static String configIsValid(Boolean valid)
            {
                // There are only two fixed texts, and the flag picks one of them.
                if (valid)
                    return "Config is valid.";
                else
                    return "Config is not valid.";
            }

            public static String configReadingFinished()
            {
                return "Config reading finished.";
            }

            public static String silverline2toolsInitialized(int width, int height)
            {
                // Width and height are joined by a hyphen, so 800 and 600 give "Size: 800-600".
                return "Silverline2Tool initialized. Size: " + width + "-" + height;
            }


            public static String silverline2toolStarted(String xmlFile)
            {
                return "Tool started with configurationfile \"" + xmlFile + "\".";
            }

            public static String silverline2toolsClosed(String closeReason)
            {
                return "Tool has been closed. (" + closeReason + ")";

            }
        }



        public static class Warn
        {
            public static String languageChangeByArgumentFailed(String language)
            {
                return "Language changing by Argument failed, " + language + " is no valid language.";
            }


            public static String externalLinkExecutionFailed(int id, String source, String args)
            {
                // For example, id 3, source "app.exe" and args "-x" give: Executelink of id 3
                // app.exe, Arguments: -x couldn't be startet.
                return "Executelink of id " + id + " " + source + ", Arguments: " + args + " couldn't be startet.";
            }


            public static String autostartChangeFailed(Boolean autostart)
            {
                // Boolean.ToString yields "True" or "False", so false gives "No reaction on
                // setAutostart(False)."
                return "No reaction on setAutostart(" + autostart.ToString() + ").";
            }
        }

        public static class Error
        {
            public static String configError(String configFile)
            {
                return "\"" + configFile + "\" contains errors.";
            }

            public static String configValidationError(String error)
            {
                return "Validation error: " + error;
            }

            public static String fileNotFound(String fileName)
            {
                return "File \"" + fileName + "\" not found.";
            }

            public static String configNotFound(String configFile)
            {
                return "Configfile \"" + configFile + "\" not found.";
            }

            public static String schemaNotFound()
            {
                // The schema file name is part of the fixed text, so this method takes no
                // argument.
                return "Schemafile \"lc.xsd\" not found.";
            }

            public static String configResourceNotFound(int id, String lang)
            {
                return "Resource for item " + id + " in current language " + lang + " was not found!";
            }

            public static String configSystemvariableNotFound(String varname, String sourcefile)
            {
                return "Systemvariable \"" + varname + "\" in executelink \"" + sourcefile + "\" not found.";
            }

            public static String configReferenceValueKeyNotFound(String key, String language, String info)
            {
                // info is appended in parentheses as free-form context after the quoted key and
                // language.
                return "The referenced resource value for key \"" + key + "\" in language \"" + language + "\" not found. (" + info + ")";
            }

            public static String configValidateActionFailed(int itemId, String invokingEvent, String info)
            {

                // itemId and invokingEvent are both quoted, and info again follows in parentheses,
                // matching the layout of the message above.
                return "Validation of the action on item with id \"" + itemId + "\" at event \"" + invokingEvent + "\" failed. (" + info + ")";

            }
        }

    }
}
