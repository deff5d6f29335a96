/*
 * Builds the in-memory GUI model from an XML configuration file read through XPath. readConfig
 * picks a language, selects one main window and loads that language's resource values into a key
 * lookup. It then fills the main window's properties, resources and nested items, and finally
 * reads every sub-window. Each item read gets its properties, language resources, actions and
 * listeners, and is registered by id in one dictionary. readItems consults that dictionary, so an
 * id listed under several parents yields one shared instance. The private readers depend on the
 * namespace manager, language and reference values that readConfig sets first, so they only work
 * after that setup.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.XPath;
using System.Xml.Serialization;
using System.Reflection;
using System.Windows.Forms;

using de.mirinia.quaberen.mobile.silverline2.presentation;
using de.mirinia.quaberen.mobile.silverline2.common.CultureInfo;

namespace de.mirinia.quaberen.mobile.silverline2.presentation.gui.view_layer
{
    public class Config
    {
        #region attribute
        /// <summary>
        /// Bound to the prefix fs in every namespace manager here, so all XPath paths in this class
        /// name elements of this namespace as fs: elements.
        /// </summary>
        public const string xmlNamespace = "http://silverline2.example/quaberen/silverline2tools";
        public const string schemaFile = "sl2tools.xsd";
        /// <summary>
        /// Fallback language, used when neither the configured language nor the system language has
        /// a resource element in the file.
        /// </summary>
        public const string defaultLanguage = "en";
        /// <summary>
        /// Collects every action of every item read, in reading order; readActions also adds each
        /// one to its owner item's own list.
        /// </summary>
        private IList<Action> m_actions = new List<Action>();
        private string m_eventQueue;
        /// <summary>
        /// Maps an item id to the single instance for that id; replaced by a new dictionary on each
        /// readConfig and null before the first.
        /// </summary>
        private Dictionary<int, Item> m_items;
        private string m_language;
        private IList<Listener> m_listeners = new List<Listener>();
        private ItemContainer m_mainWindow;
        private Dictionary<string, string> m_referenceValues;
        private IList<ItemContainer> m_subWindows;
        /// <summary>
        /// Set by readConfig and used by all private readers and by readSubWindows; before
        /// readConfig it is null.
        /// </summary>
        private XmlNamespaceManager manager;
        /// <summary>
        /// Kept across calls: after readConfig(file, 3), a later readConfig(file) still selects
        /// main window 3. The value 1 selects the first main-window element in document order,
        /// whatever its id attribute.
        /// </summary>
        private int toBeUsedMainWindowId = 1;
        #endregion attribute

        public Config()
        {
            // This same container instance is reused by every readConfig call, which refills it
            // rather than replacing it.
            mainWindow = new ItemContainer();
        }

        #region property
        public ItemContainer mainWindow
        {
            get
            {
                return this.m_mainWindow;
            }
            set
            {
                this.m_mainWindow = value;
            }
        }

        public string language
        {
            get
            {
                return this.m_language;
            }
            set
            {
                m_language = value;
            }
        }

        public string eventQueue
        {
            get
            {
                return this.m_eventQueue;
            }
            set
            {
                m_eventQueue = value;
            }
        }

        public IList<Action> actions
        {
            get
            {
                return m_actions;
            }
            set
            {
                m_actions = value;
            }
        }

        public IList<Listener> listeners
        {
            get
            {
                return m_listeners;
            }
            set
            {
                m_listeners = value;
            }
        }

        /// <summary>
        /// Read-only; exposes the dictionary built by the latest readConfig.
        /// </summary>
        public Dictionary<int, Item> items
        {
            get
            {
                return m_items;
            }
        }

        public Dictionary<string, string> referenceValues
        {
            get
            {
                return m_referenceValues;
            }
            set
            {
                m_referenceValues = value;
            }
        }

        public IList<ItemContainer> subWindows
        {
            get
            {
                return m_subWindows;
            }
            set
            {
                m_subWindows = value;
            }
        }
        #endregion property

        public void readConfig(string configFile, int mainWindowId)
        {
            toBeUsedMainWindowId = mainWindowId;
            readConfig(configFile);
        }

        public void readConfig(string configFile)
        {
            // Each read parses the file again; only the objects built from it outlive the method.
            XPathDocument document = new XPathDocument(configFile);
            XPathNavigator navigator = document.CreateNavigator();

            manager = new XmlNamespaceManager(navigator.NameTable);
            manager.AddNamespace("fs", xmlNamespace);

            String xmlLocationPath = "/fs:s2guiviewlayer-configuration";
            XPathNodeIterator iter = navigator.Select(xmlLocationPath, manager);
            iter.MoveNext();

            //Sprache holen
            String lang = iter.Current.GetAttribute("language", "");
            // Two-letter code of the current culture, used only when the file asks for (default)
            // or gives no language.
            String systemLanguage = CustomCultureInfo.CurrentCulture.TwoLetterISOLanguageName;
            
            // Example: language="(default)" with system language fr and resources only for de and
            // en gives en; language="de" with a de resource gives de.
            if (lang == "(default)" || lang == "")
            {
                if (isLanguageAvailableInXmlFile(systemLanguage, configFile))
                    language = systemLanguage;
                else
                    language = defaultLanguage;
            }
            else if (isLanguageAvailableInXmlFile(lang, configFile))
                language = lang;
            else
                language = defaultLanguage;
            

            // With id 1 the path has no id predicate, so it matches all main-window elements and
            // MoveNext takes the first; any other id, such as 2, yields main-window[@id=2]. The
            // same path is reused below for properties and subitems.
            if (toBeUsedMainWindowId == 1)
                xmlLocationPath = xmlLocationPath + "/fs:content/fs:main-window";
                
            else
                xmlLocationPath = xmlLocationPath + "/fs:content/fs:main-window[@id=" + toBeUsedMainWindowId + "]";
            iter = navigator.Select(xmlLocationPath, manager);
            iter.MoveNext();

            eventQueue = iter.Current.GetAttribute("event-queue", "");
            m_items = new Dictionary<int, Item>();
            // A second read starts again from empty lists, so the reused main window gets no
            // duplicate children and no actions or listeners of the old items remain.
            mainWindow.controlItems.Clear();
            mainWindow.componentItems.Clear();
            m_actions.Clear();
            m_listeners.Clear();

            try
            {
                // A missing or non-numeric id throws here; the handler logs it and ends the
                // process with exit code 0, so reading never continues with a main window that has
                // no id.
                mainWindow.id = int.Parse(iter.Current.GetAttribute("id", ""));
            }
            catch (Exception e)
            {
                presentation.Diagnostics.LogManager.Error(this, 
                    "Main window with id " + toBeUsedMainWindowId + " not found!",
                    e);
                // die endung soll hier beendet werden => notfall
                System.Environment.Exit(0);
            }

            // Registered before the items are read, so an item-info listing this id reuses the
            // main window instead of looking it up in item-list.
            m_items.Add(mainWindow.id, mainWindow);

            // Must run after the language is chosen, since its path filters by language, and
            // before the property and action readers, since property-ref and the ref-key
            // attributes look keys up in referenceValues.
            readResourceValues(navigator);

            // Set before readItems, which copies the parent's topItem into each new item, so all
            // items of this window share it.
            mainWindow.topItem = mainWindow;

            // Configured properties are applied first and language resources after them, so a
            // resource property of the same name is set last.
            readProperties(mainWindow, navigator, xmlLocationPath + "/fs:properties");
            readResources(mainWindow, navigator, mainWindow.id);
            readItems(mainWindow, navigator, xmlLocationPath);


            // A new list per read; readSubWindows only appends to it.
            subWindows = new List<ItemContainer>();
            this.readSubWindows(navigator);
        }  // end of readConfig
        #region static

        /// <summary>
        /// Static and independent of instance state: opens the file with its own namespace manager
        /// and returns an empty string when the content element or its toolname attribute is
        /// absent.
        /// </summary>
        public static String getToolnameFromFile(string configFile)
        {
            String toolname = "";

            XPathDocument document = new XPathDocument(configFile);
            XPathNavigator navigator = document.CreateNavigator();

            XmlNamespaceManager namespaceManager = new XmlNamespaceManager(navigator.NameTable);
            namespaceManager.AddNamespace("fs", xmlNamespace);

            String xmlLocationPath = "/fs:s2guiviewlayer-configuration/fs:content";
            XPathNodeIterator iter = navigator.Select(xmlLocationPath, namespaceManager);

            if (iter.MoveNext())
            {
                // toolname holen
                toolname = iter.Current.GetAttribute("toolname", "");
            }

            return toolname;
        }

        #endregion static

        #region private methods

        /// <summary>
        /// Parses the file again on every call and compares lang attributes with ordinal,
        /// case-sensitive equality, so DE does not match de; the loop stops at the first match.
        /// </summary>
        private bool isLanguageAvailableInXmlFile(String language, string configFile)
        {
            bool languageExists = false;

            XPathDocument document = new XPathDocument(configFile);
            XPathNavigator navigator = document.CreateNavigator();

            XmlNamespaceManager namespaceManager = new XmlNamespaceManager(navigator.NameTable);
            namespaceManager.AddNamespace("fs", xmlNamespace);

            String xmlLocationPath = "/fs:s2guiviewlayer-configuration/fs:resources/fs:resource";
            XPathNodeIterator iter = navigator.Select(xmlLocationPath, namespaceManager);

            while (!languageExists && iter.MoveNext())
            {
                // langauge holen
                if (iter.Current.GetAttribute("lang", "").Equals(language))
                    languageExists = true;
            }
            return languageExists;
        }  // end of isLanguageAvailableInXmlFile

        /// <summary>
        /// Applies four kinds of entries to the item in a fixed order: plain property elements,
        /// property-ref elements resolved through referenceValues, property-range values, and then,
        /// recursively, the property sets named in the including-sets attribute. The paths are
        /// absolute, so the navigator passed in only supplies the document, not a starting node.
        /// </summary>
        private void readProperties(
            Item item,
            XPathNavigator navigator,
            string nodePath)
        {
            //lese alle properties für item
            XPathNodeIterator iterator = navigator.Select(nodePath + "/fs:property", manager);
            while (iterator.MoveNext())
            {
                // setProperty returns false when the item does not take the name; that is only
                // logged at debug level and reading goes on.
                if (!item.setProperty(iterator.Current.GetAttribute("name", ""), iterator.Current.GetAttribute("value", "")))
                {
                    presentation.Diagnostics.LogManager.Debug(this, "Property " + iterator.Current.GetAttribute("name", "") + " not found");
                }
            }

            // lese alle property-refs für item
            iterator = navigator.Select(nodePath + "/fs:property-ref", manager);
            while (iterator.MoveNext())
            {
                string refKey = iterator.Current.GetAttribute("key", "");
                // A key missing from the current language's resource values leaves the property
                // unset and logs an error naming the key, language and path.
                if (referenceValues.ContainsKey(refKey))
                {
                    if (!item.setProperty(iterator.Current.GetAttribute("name", ""), referenceValues[refKey]))
                    {
                        presentation.Diagnostics.LogManager.Warn(this, "Property " + iterator.Current.GetAttribute("name", "") + " not found.");
                    }

                }
                else
                {
                    presentation.Diagnostics.LogManager.Error(this,
                        Diagnostics.LogMessages.Error.configReferenceValueKeyNotFound(
                        refKey,
                        language,
                        "element \"property-ref\" in xmlpath \"" + nodePath + "\"."));
                }
            }

            // lese alle property-ranges für item
            iterator = navigator.Select(nodePath + "/fs:property-range", manager);
            while (iterator.MoveNext())
            {
                string name = iterator.Current.GetAttribute("name", "");
                // Selects the values of every property-range with this name under the node; each
                // value is set with its key attribute lowercased as the third setProperty
                // argument, so key="A" and key="a" pass the same text.
                XPathNodeIterator rangeIterator = navigator.Select(nodePath + "/fs:property-range[@name='" + name + "']/fs:property-range-value", manager);
                while (rangeIterator.MoveNext())
                {
                    if (!item.setProperty(name, rangeIterator.Current.Value, rangeIterator.Current.GetAttribute("key", "").ToLower()))
                    {
                        presentation.Diagnostics.LogManager.Debug(this, "Property " + iterator.Current.GetAttribute("name", "") + " not found");
                    }
                }
            }

            //Included property-sets vorhanden?
            iterator = navigator.Select(nodePath, manager);
            iterator.MoveNext();
            // Read from the node at nodePath itself; an empty or missing attribute means no
            // recursion.
            string incl = iterator.Current.GetAttribute("including-sets", "");
            if (incl != "")
            {
                // Example: including-sets="base;large" reads property-set[@key='base'] and then
                // property-set[@key='large'], each with its own property, ref, range and
                // including-sets entries, after this node's own entries.
                string[] inclSets = incl.Split(';');
                foreach (string set in inclSets)
                {
                    readProperties(
                        item,
                        navigator,
                        "/fs:s2guiviewlayer-configuration/fs:content/fs:property-sets/fs:property-set[@key='" + set + "']");
                }
            }
        }

        /// <summary>
        /// Creates one Action per action element under the item's action-list. Each optional
        /// attribute overrides the Action default only when present and non-empty. Numeric and
        /// boolean attributes go through int.Parse and bool.Parse, whose exceptions are not caught
        /// here and so end the whole readConfig.
        /// </summary>
        private void readActions(
            Item item,
            XPathNavigator navigator,
            String nodePath)
        {
            XPathNodeIterator itemActionIter = navigator.Select(nodePath + "/fs:action-list/fs:action", manager);
            while (itemActionIter.MoveNext())
            {
                Action action = new Action(
                    item,
                    itemActionIter.Current.GetAttribute("invoking-event", ""),  // invokingEvent
                    itemActionIter.Current.GetAttribute("method", ""));

                string attr = itemActionIter.Current.GetAttribute("target-id", "");
                if (attr != "")
                    action.targetId = int.Parse(attr);

                attr = itemActionIter.Current.GetAttribute("target-property", "");
                if (attr != "")
                    action.targetProperty = attr;

                attr = itemActionIter.Current.GetAttribute("source-id", "");
                if (attr != "")
                    action.sourceId = int.Parse(attr);

                attr = itemActionIter.Current.GetAttribute("source-property", "");
                if (attr != "")
                    action.sourceProperty = attr;

                attr = itemActionIter.Current.GetAttribute("handling", "");
                if (attr != "")
                    action.handling = attr;

                attr = itemActionIter.Current.GetAttribute("value", "");
                if (attr != "")
                    action.value = attr;

                // Read after value, so a resolved reference replaces a literal value; with an
                // unknown key the error is logged and the literal value, if any, stays.
                attr = itemActionIter.Current.GetAttribute("value-ref-key", "");
                if (attr != "")
                {
                    if (referenceValues.ContainsKey(attr))
                        action.value = referenceValues[attr];
                    else
                    {
                        presentation.Diagnostics.LogManager.Error(this,
                            Diagnostics.LogMessages.Error.configReferenceValueKeyNotFound(
                            attr,
                            language,
                            "attribute \"value-ref-key\" in Action for item  \"" + item.id + "\" with invoking-event \"" + action.invokingEvent + "\"."));
                    }

                }

                attr = itemActionIter.Current.GetAttribute("argument-source-id", "");
                if (attr != "")
                    action.argumentSourceId = int.Parse(attr);

                attr = itemActionIter.Current.GetAttribute("argument-source-property", "");
                if (attr != "")
                    action.argumentSourceProperty = attr;

                attr = itemActionIter.Current.GetAttribute("argument-value", "");
                if (attr != "")
                    action.argumentValue = attr;

                // Same precedence as value-ref-key: a resolved key overrides argument-value.
                attr = itemActionIter.Current.GetAttribute("argument-value-ref-key", "");
                if (attr != "")
                {
                    if (referenceValues.ContainsKey(attr))
                        action.argumentValue = referenceValues[attr];
                    else
                    {
                        presentation.Diagnostics.LogManager.Error(this,
                            Diagnostics.LogMessages.Error.configReferenceValueKeyNotFound(
                            attr,
                            language,
                            "attribute \"argument-value-ref-key\" in Action for item  \"" + item.id + "\" with invoking-event \"" + action.invokingEvent + "\"."));
                    }

                }

                attr = itemActionIter.Current.GetAttribute("register-at-startup", "");
                if (attr != "")
                    action.registerAtStartup = bool.Parse(attr);

                attr = itemActionIter.Current.GetAttribute("condition-source1-id", "");
                if (attr != "")
                    action.conditionSource1Id = int.Parse(attr);

                attr = itemActionIter.Current.GetAttribute("condition-source1-property", "");
                if (attr != "")
                    action.conditionSource1Property = attr;

                attr = itemActionIter.Current.GetAttribute("condition-source2-id", "");
                if (attr != "")
                    action.conditionSource2Id = int.Parse(attr);

                attr = itemActionIter.Current.GetAttribute("condition-source2-property", "");
                if (attr != "")
                    action.conditionSource2Property = attr;

                attr = itemActionIter.Current.GetAttribute("condition-value", "");
                if (attr != "")
                    action.conditionValue = attr;

                // Same precedence again: a resolved key overrides condition-value.
                attr = itemActionIter.Current.GetAttribute("condition-value-ref-key", "");
                if (attr != "")
                {
                    if (referenceValues.ContainsKey(attr))
                        action.conditionValue = referenceValues[attr];
                    else
                    {
                        presentation.Diagnostics.LogManager.Error(this,
                            Diagnostics.LogMessages.Error.configReferenceValueKeyNotFound(
                            attr,
                            language,
                            "attribute \"condition-value-ref-key\" in Action for item  \"" + item.id + "\" with invoking-event \"" + action.invokingEvent + "\"."));
                    }

                }


                // Each action goes into the owner item's list and the config-wide list, so both
                // hold the same instances.
                item.actions.Add(action);
                m_actions.Add(action);
            }

            
        }
        
        /// <summary>
        /// Only the first listener element of the list is read, because the iterator is advanced
        /// once rather than looped.
        /// </summary>
        private void readListeners(
            Item item,
            XPathNavigator navigator,
            String nodePath)
        {
            // Liste von Listenern holen
            XPathNodeIterator iter = navigator.Select(nodePath + "/fs:listener-list/fs:listener", manager);
            if (iter.MoveNext())
            {
                Listener listener = new Listener(
                    iter.Current.GetAttribute("event", ""),
                    item,
                    iter.Current.GetAttribute("property", ""));

                // Without a handling attribute the Listener keeps the handling its constructor
                // gives it.
                if (iter.Current.GetAttribute("handling", "") != "")
                    listener.handling = iter.Current.GetAttribute("handling", "");

                m_listeners.Add(listener);
            }
        }

        /// <summary>
        /// Sets each property listed for the given id under the chosen language's resource element.
        /// The id goes unquoted into the predicate as a number, and setProperty's result is
        /// ignored.
        /// </summary>
        private void readResources(
            Item item,
            XPathNavigator navigator,
            int id)
        {
            // geforderte Sprache holen
            string xmlLocationPath = "/fs:s2guiviewlayer-configuration/fs:resources" +
                "/fs:resource[@lang='" + language + "']" +
                "/fs:item-properties[@id=" + id + "]" +
                "/fs:property";
            XPathNodeIterator iter = navigator.Select(xmlLocationPath, manager);

            while (iter.MoveNext())
            {
                item.setProperty(
                    iter.Current.GetAttribute("name", ""),
                    iter.Current.GetAttribute("value", ""));
            }
        }

        /// <summary>
        /// Flattens every resource-value of all groups of the chosen language into one key lookup;
        /// a key repeated anywhere makes Dictionary.Add throw ArgumentException.
        /// </summary>
        private void readResourceValues(XPathNavigator navigator)
        {
            // geforderte Sprache holen
            string xmlLocationPath = "/fs:s2guiviewlayer-configuration/fs:resources" +
                "/fs:resource[@lang='" + language + "']" +
                "/fs:resource-values/fs:resource-value-group/fs:resource-value";
            XPathNodeIterator iter = navigator.Select(xmlLocationPath, manager);

            // iter.Count only sets the initial capacity; the dictionary is rebuilt on each call.
            referenceValues = new Dictionary<string, string>(iter.Count);
            while (iter.MoveNext())
            {
                referenceValues.Add(
                    iter.Current.GetAttribute("key", ""),
                    iter.Current.GetAttribute("value", ""));
            }
        }

        /// <summary>
        /// For each item-info under the parent's subitem-list, finds or builds the item and appends
        /// it to one of the parent's two child lists. An id already in m_items reuses that
        /// instance, so one item can sit under several parents while its properties, actions and
        /// listeners are read only once. An unknown id is looked up first in item-list, then in
        /// container-list; a container recurses into its own subitem-list.
        /// </summary>
        private void readItems(
            ItemContainer parent,
            XPathNavigator navigator,
            string nodePath)
        {
            // lese alle Items eines GUI-Object-Containers
            XPathNodeIterator itemIter = navigator.Select(nodePath + "/fs:subitem-list/fs:item-info", manager);
            while (itemIter.MoveNext())
            {
                // The id attribute must be numeric; int.Parse throws on a missing or malformed
                // value.
                int id = int.Parse(itemIter.Current.GetAttribute("id", ""));
                String registerProperty = itemIter.Current.GetAttribute("register-property", "");

                Item item = null;

                if (m_items.ContainsKey(id))
                {
                    item = m_items[id];
                }
                else
                {
                    presentation.Diagnostics.LogManager.Debug(this,
                        Diagnostics.LogMessages.Debug.startReadingItem(id));

                    XPathNavigator item_info_nav = itemIter.Current;
                    // ListenStruktur
                    string item_path = "/fs:s2guiviewlayer-configuration/fs:content" +
                        "/fs:item-list/fs:item[@id=" + id + "]";
                    XPathNodeIterator nav_iter = item_info_nav.Select(item_path, manager);

                    string item_type;
                    // ListItem
                    if (nav_iter.MoveNext())
                    {
                        item_type = nav_iter.Current.GetAttribute("type", "");
                        // The object returned for the type name decides the class: a Control gives
                        // a ControlItem with the item-info's register-property, anything else a
                        // ComponentItem.
                        if (typeof(Control).IsInstanceOfType(
                            Item.getDynamicObject(item_type)
                            ))
                        {
                            item = new ControlItem(item_type);
                            ((ControlItem)item).registerProperty = registerProperty;
                        }
                        else
                        {
                            item = new ComponentItem(item_type);
                        }
                        item.name = nav_iter.Current.GetAttribute("name", "");

                        item.id = id;
                        // Registered before its properties, actions and listeners are read.
                        m_items.Add(id, item);
                        item.topItem = parent.topItem;
                        readProperties(item, nav_iter.Current, item_path + "/fs:properties");
                        readResources(item, nav_iter.Current, id);
                        readActions(item, nav_iter.Current, item_path);
                        readListeners(item, nav_iter.Current, item_path);
                    }
                    // ControlListe
                    else
                    {
                        item_path = "/fs:s2guiviewlayer-configuration/fs:content" +
                         "/fs:container-list/fs:container[@id=" + id + "]";
                        nav_iter = item_info_nav.Select(item_path, manager);

                        if (nav_iter.MoveNext())
                        {
                            item_type = nav_iter.Current.GetAttribute("type", "");
                            // Containers get properties and resources but no actions or listeners;
                            // ItemContainer is treated as a ControlItem to take the
                            // register-property.
                            item = new ItemContainer(item_type);
                            ((ControlItem)item).registerProperty = registerProperty;
                            item.id = id;
                            // Registered before the recursive read, so a subitem that refers back
                            // to this container's id reuses it rather than reading it again.
                            m_items.Add(item.id, item);
                            item.topItem = parent.topItem;
                            item.name = nav_iter.Current.GetAttribute("name", "");

                            readProperties(item, nav_iter.Current, item_path + "/fs:properties");
                            readResources(item, nav_iter.Current, id);
                            readItems((ItemContainer)item, itemIter.Current, item_path);

                            presentation.Diagnostics.LogManager.Debug(this,
                                Diagnostics.LogMessages.Debug.endReadingItem(id, item_type));
                        }
                        else
                        {
                            // An id found in neither list only causes a warning; item stays null
                            // and nothing is added to the parent.
                            presentation.Diagnostics.LogManager.Warn(this,
                                "Item with id " + id + " not found in configuration file.");
                        }
                    }
                }

                if (item != null)
                {
                    // Exact type test: only a ComponentItem goes to componentItems; every other
                    // item, including containers and a reused window, is cast to ControlItem and
                    // goes to controlItems.
                    if (item.GetType() == typeof(ComponentItem))
                        parent.componentItems.Add((ComponentItem)item);
                    else
                        parent.controlItems.Add((ControlItem)item);

                    presentation.Diagnostics.LogManager.Debug(this,
                        "Item with id \"" + id + "\" added to control \""
                        + parent.id + "\".");
                }

            }
        } // end of readItems

        /// <summary>
        /// Reads each sub-window element under content as its own ItemContainer, with properties,
        /// resources and subitems selected by that window's parsed id. It needs the manager and
        /// m_items set by readConfig, and it appends to subWindows, which must not be null.
        /// </summary>
        public void readSubWindows(XPathNavigator navigator)
        {
            string xmlLocationPath = "/fs:s2guiviewlayer-configuration" +
                "/fs:content" +
                "/fs:sub-window";
            XPathNodeIterator iter = navigator.Select(xmlLocationPath, manager);
            navigator = iter.Current;

            while (iter.MoveNext())
            {
                ItemContainer subWindow =
                    new ItemContainer(navigator.GetAttribute("type", ""));
                subWindow.id = int.Parse(navigator.GetAttribute("id", ""));
                // Dictionary.Add throws ArgumentException if an item or window with this id was
                // already read.
                m_items.Add(subWindow.id, subWindow);
                // Like the main window, a sub-window is its own top item, which its items copy.
                subWindow.topItem = subWindow;

                readProperties(
                    subWindow,
                    navigator,
                    xmlLocationPath + "[@id=" + subWindow.id + "]/fs:properties");
                readResources(subWindow, navigator, subWindow.id);
                readItems(
                    subWindow,
                    navigator,
                    xmlLocationPath + "[@id=" + subWindow.id + "]");

                subWindows.Add(subWindow);
            }
        }
        #endregion private methods
    }
}
