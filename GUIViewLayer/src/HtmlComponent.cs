/*
 * Hosts HTML pages kept in memory inside a browser control, and reads and writes control
 * properties by name through reflection. `HtmlComponent` catches each navigation, looks the path
 * up in its page list and either shows the stored page (raising the internal event) or reports the
 * navigation as external. `Item` wraps one component: `setProperty` first finds the target type
 * with `getPropertyType`, then turns the incoming string or array into that type in
 * `resolvePropertyValue`, and finally assigns it through `InvokeMember`. Reads go through the
 * static `getProperty`, which defers to `IPropertyGetable` controls such as `HtmlComponent` and
 * otherwise walks the dotted path itself. `ComponentItem` builds its component from a type name at
 * run time, and `Listener` only carries an event name, an owner item, a property and a handling
 * mode.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;


using System.IO;
namespace de.mirinia.quaberen.mobile.silverline2.presentation.gui.view_layer {
    /// <summary>
    /// Browser control whose pages come from the `htmlPages` list rather than from a server; it
    /// also exposes element attributes as "elementId.attribute" properties.
    /// </summary>
    public class HtmlComponent : WebBrowser, IPropertyGetable {

        /// <summary>
        /// Prefix removed from the navigated local path before the page lookup. A path equal to it
        /// exactly never raises the external event.
        /// </summary>
        private const string preHTML = "blank";
        private const string postHTML = "";

        /// <summary>
        /// The container is released only on an explicit dispose (`disposing` true), and only when
        /// `InitializeComponent` has created it; the base browser is disposed in every case.
        /// </summary>
        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary>
        /// Created in `InitializeComponent` and released in `Dispose`.
        /// </summary>
        private IContainer components;

        /// <summary>
        /// Calls `InitializeComponent` so that the Navigated handler is attached; without it no
        /// stored page would ever be shown.
        /// </summary>
        public HtmlComponent()
            : base() {
            InitializeComponent();
        }

        /// <summary>
        /// Registers with the given container before initializing, so the container must not be
        /// null.
        /// </summary>
        public HtmlComponent(IContainer container)
            : base() {
            container.Add(this);
            InitializeComponent();
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
            components = new Container();
            this.Navigated += new WebBrowserNavigatedEventHandler(HtmlComponent_Navigated);
        }

        #endregion

        /// <summary>
        /// Signature of the event raised when a navigation matched a stored page.
        /// </summary>
        public delegate void WebBrowserNavigatedInternalEventHandler(object sender, WebBrowserNavigatedEventArgs args);

        /// <summary>
        /// Backing delegate of the internal event; it is null while nobody is subscribed, so
        /// callers check it before invoking.
        /// </summary>
        private WebBrowserNavigatedInternalEventHandler WebBrowserNavigatedInternalEventEvent;

        /// <summary>
        /// Add and remove are synchronized on this instance, so threads subscribing at the same
        /// time do not lose handlers.
        /// </summary>
        public event WebBrowserNavigatedInternalEventHandler WebBrowserNavigatedInternalEvent {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add {
                WebBrowserNavigatedInternalEventEvent += value;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove {
                WebBrowserNavigatedInternalEventEvent -= value;
            }
        }

        /// <summary>
        /// Signature of the event raised when a navigation found no stored page.
        /// </summary>
        public delegate void WebBrowserNavigatedExternalEventHandler(object sender, WebBrowserNavigatedEventArgs args);

        /// <summary>
        /// Backing delegate of the external event; it is null without subscribers and is checked
        /// before raising.
        /// </summary>
        private WebBrowserNavigatedExternalEventHandler WebBrowserNavigatedExternalEventEvent;

        /// <summary>
        /// Synchronized in the same way as the internal event.
        /// </summary>
        public event WebBrowserNavigatedExternalEventHandler WebBrowserNavigatedExternalEvent {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add {
                WebBrowserNavigatedExternalEventEvent += value;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove {
                WebBrowserNavigatedExternalEventEvent -= value;
            }
        }

        /// <summary>
        /// For example, a local path of "blankhome" becomes "home", and that key is looked up. When
        /// a non-empty page is found, internal subscribers are told first and the page text is
        /// loaded after them. Otherwise the external event fires, unless the unstripped path is
        /// exactly the prefix.
        /// </summary>
        void HtmlComponent_Navigated(object sender, WebBrowserNavigatedEventArgs args) {
            string localPath = args.Url.LocalPath;

            //Remove the preHTML from the url if it's there.
            if (localPath.StartsWith(preHTML))
                localPath = localPath.Substring(preHTML.Length);

            // An empty result means either no page under that key or an empty page; both are
            // treated as external.
            string htmlString = getHtmlToKey(localPath);

            if (htmlString != string.Empty) {
                if (WebBrowserNavigatedInternalEventEvent != null)
                    WebBrowserNavigatedInternalEventEvent(sender, new WebBrowserNavigatedEventArgs(new Uri(args.Url, localPath)));
                // Assigning `DocumentText` starts a new navigation, which runs this handler again
                // with the new path.
                this.DocumentText = htmlString;
            } else {
                //Wenn die Seite nicht die Blankseite ist, ein Event ausloesen
                if (args.Url.LocalPath != preHTML && WebBrowserNavigatedExternalEventEvent != null)
                    WebBrowserNavigatedExternalEventEvent(sender, new WebBrowserNavigatedEventArgs(new Uri(args.Url, localPath)));
            }
           
        }

        /// <summary>
        /// Page text keyed by path. `getHtmlToKey` lowercases the key before it looks it up, so
        /// only entries stored with lowercase keys can ever match.
        /// </summary>
        private SortedList<string, string> m_htmlPages = new SortedList<string, string>();

        /// <summary>
        /// The setter replaces the whole list; if it is set to null, the next lookup throws a
        /// `NullReferenceException`.
        /// </summary>
        public SortedList<string, string> htmlPages {
            get { return m_htmlPages; }
            set { m_htmlPages = value; }
        }

        /// <summary>
        /// Returns the page stored under the lowercased key, or the empty string. Relative
        /// stylesheet and script links are then rewritten to absolute paths under the process's
        /// current directory. For example, "../css-pages/a.css" becomes D\css-pages\a.css, where D
        /// is the current directory.
        /// </summary>
        public string getHtmlToKey(string key) {
            string result = string.Empty;
            
            if (htmlPages.ContainsKey(key.ToLower())) {
                result = htmlPages[key.ToLower()];
            }

            //Relative Links ersetzen
            string currentDirectory = Environment.CurrentDirectory;
            if (currentDirectory != null) {
                result = result.Replace("../css-pages/", currentDirectory + "\\css-pages\\");
                result = result.Replace("../js-pages/", currentDirectory + "\\js-pages\\");
            }

            return result;
        }


        #region IPropertyGetable Members

        /// <summary>
        /// Tries an ordinary member of the control first. If that throws a `MissingMemberException`
        /// or yields null, the name is read as "elementId.attribute". For example, "logo.src" has
        /// no member "logo", so the element with id "logo" is found and its "src" attribute is
        /// returned.
        /// </summary>
        public object getProperty(string pname) {
            object result = null;
            try {
                result = Item.getStandardProperty(this, pname);
            } catch (MissingMemberException) {
                // no member of the control: the name is "elementId.attribute"
            }
            if (result == null) {

                // The element is looked up once to test that it exists and again to use it.
                if (Document.GetElementById(pname.Split('.')[0]) != null) {
                    HtmlElement element = Document.GetElementById(pname.Split('.')[0]);
                    result = element.GetAttribute(pname.Split('.')[1]);
                    return result;
                }
            }
            return result;
        }

        /// <summary>
        /// The attribute is written only for a name of the form "elementId.attribute" for which
        /// getProperty found something. When it returns false, nothing has changed.
        /// </summary>
        public bool setProperty(string pname, object value) {
            // Short-circuit evaluation means `getProperty` runs only for dotted names. The element
            // is then fetched again and the value is written as text through `ToString`.
            if (pname.Contains(".") && this.getProperty(pname) != null) {
                HtmlElement element = Document.GetElementById(pname.Split('.')[0]);
                element.SetAttribute(pname.Split('.')[1], value.ToString());
                return true;
            }

            return false;
        }

        #endregion
    }

    

    /// <summary>
    /// Plain data holder tying an event name to the item that owns it, a property name and a
    /// handling mode.
    /// </summary>
    public class Listener {
        private string m_eventName;
        private string m_handling;
        private Item m_ownerItem;
        private string m_property;

        /// <summary>
        /// The handling defaults to "default-append", the mode that `Item.resolvePropertyValue`
        /// uses to add to collections without clearing them first.
        /// </summary>
        public Listener() {
            m_handling = "default-append";
        }

        /// <summary>
        /// Same as the full constructor, with the handling fixed to "default-append".
        /// </summary>
        public Listener(string eventName, Item ownerItem, string property) {
            this.m_eventName = eventName;
            this.m_ownerItem = ownerItem;
            this.m_property = property;
            m_handling = "default-append";
        }

        /// <summary>
        /// Keeps the handling string exactly as given. A string other than the "default-…" modes
        /// that `resolvePropertyValue` checks leaves collections untouched.
        /// </summary>
        public Listener(string eventName, Item ownerItem, string property, string handling) {
            this.m_eventName = eventName;
            this.m_ownerItem = ownerItem;
            this.m_property = property;
            this.m_handling = handling;
        }

        public string property {
            get { return this.m_property; }
            set { this.m_property = value; }
        }

        public string handling {
            get { return m_handling; }
            set { m_handling = value; }
        }

        public string eventName {
            get { return this.m_eventName; }
            set { this.m_eventName = value; }
        }

        public Item ownerItem {
            get { return this.m_ownerItem; }
            set { this.m_ownerItem = value; }
        }
    }

    /// <summary>
    /// Wraps one component together with its id, name, actions and a link to a top item, and gets
    /// or sets the component's properties by name.
    /// </summary>
    public class Item {
        private string m_name = "";
        private int m_id;
        private Component m_component;
        private IList<Action> m_actions;
        /// <summary>
        /// Used when resolving `IButtonControl` values: its component is cast to `GUIViewLayer` to
        /// find another item by id.
        /// </summary>
        private Item m_topItem;

        public int id {
            get { return this.m_id; }
            set { this.m_id = value; }
        }

        public Component component {
            get { return this.m_component; }
            set { this.m_component = value; }
        }

        public IList<Action> actions {
            get { return this.m_actions; }
            set { this.m_actions = value; }
        }

        public string name {
            get { return this.m_name; }
            set { this.m_name = value; }
        }

        public Item topItem {
            get { return this.m_topItem; }
            set { this.m_topItem = value; }
        }

        public Item() {
        }

        /// <summary>
        /// An empty name returns null without any lookup. Any exception from the lookup is logged
        /// with the item id and component type, and the result is null.
        /// </summary>
        public object getProperty(string pname) {
            object result = null;
            try {
                if (pname != string.Empty) {
                    result = getProperty(component, pname);
                }
            } catch (Exception exc) {
                Diagnostics.LogManager.Error(this, "getProperty(): Property '" + pname + "' wasn't found for item with id '" + id + "' of type '" + (this.component == null ? null : this.component.GetType()) + ".", exc);
                result = null;
            }
            return result;
        }

        /// <summary>
        /// For a dotted name, the loop resolves the object holding the last segment and then reads
        /// that segment's declared property type. For example, "FlatAppearance.BorderSize" reads
        /// the `FlatAppearance` object and returns the type of its `BorderSize`. Only properties
        /// count, because a field name makes `GetProperty` return null. That error and any other is
        /// logged, and the method returns null.
        /// </summary>
        public Type getPropertyType(string pname) {
            Type result = null;
            try {
                Object source = component;
                while (pname.Contains(".")) {
                    source = getProperty(pname.Substring(0, pname.LastIndexOf('.')));
                    pname = pname.Substring(pname.LastIndexOf('.') + 1);
                }
                result = source.GetType().GetProperty(pname).PropertyType;
            } catch (Exception exc) {
                Diagnostics.LogManager.Error(this, "Property type " + pname + " for the item with the id \"" + id + "\" not found.", exc);
            }
            return result;
        }

        /// <summary>
        /// Matches the three-argument `setProperty`, so that the call can be re-run on the
        /// control's thread through `Invoke`.
        /// </summary>
        public delegate bool setPropertyDelegate(string pname, object value, string handling);

        /// <summary>
        /// Returns false only when no property type can be found. A `MissingMethodException` is
        /// logged and still returns true, and a marshalled call returns true whatever the inner
        /// call did. Exceptions from value conversion or from the assignment propagate to the
        /// caller.
        /// </summary>
        public bool setProperty(string pname, object value, string handling) {
            bool result = true;

			// When the call comes from another thread, `Invoke` reruns this method synchronously
			// on the thread that owns the control, and the else branch is skipped here.
			if (typeof(Control).IsInstanceOfType(component) && ((Control)component).InvokeRequired) {
                ((Control)component).Invoke(new setPropertyDelegate(this.setProperty), new object[]{ pname, value, handling });

            } else {

                Type propertyType = getPropertyType(pname);
                if (propertyType != null) {
                    // The value is converted before the assignment. For collection types the
                    // conversion itself already changes the live collection.
                    object[] val = { resolvePropertyValue(propertyType, pname, value, handling) };
                    try {
                        // For "Size.Width", the parent `Size` is read, its `Width` is set, and the
                        // whole parent is then assigned back. Value-type parents come back boxed,
                        // so changing the box alone would not reach the control. Only the first
                        // two segments of the name are used.
                        if (pname.Contains(".")) {
                            object parentValue = getProperty(pname.Split('.')[0]);
                            parentValue.GetType().InvokeMember(pname.Split('.')[1], System.Reflection.BindingFlags.SetProperty, null, parentValue, val);
                            val = new object[]{ parentValue };
                            pname = pname.Split('.')[0];
                        }
                        // `FlatAppearance` and `Items` have no setter on WinForms controls. Their
                        // changes were already made in place, so they are not reassigned.
                        if (!pname.Equals("FlatAppearance") && !pname.Equals("Items"))
                            component.GetType().InvokeMember(pname, System.Reflection.BindingFlags.SetProperty, null, this.component, val);

                    } catch (MissingMethodException exc) {
                        Diagnostics.LogManager.Warn(this, "setProperty(): Missing method exception for property \"" + pname + "\" item id \"" + id + "\".", exc);
                    }
                } else {
                    // An unknown type means the name did not resolve; nothing is changed.
                    result = false;
                }
            }
            return result;
        }

        /// <summary>
        /// Uses "default-append", so string values for list-type properties add items without
        /// clearing existing ones.
        /// </summary>
        public bool setProperty(string pname, object value) {
            return setProperty(pname, value, "default-append");
        }

        /// <summary>
        /// Turns a configuration value, usually a string, into an object of the target type. The
        /// value is matched by case-sensitive name, and each enum branch falls back to its own
        /// default when the name is not matched. Collection branches change the live collection and
        /// return it. Any type not listed goes through `Convert.ChangeType`.
        /// </summary>
        private object resolvePropertyValue(Type type, string pname, object value, string handling) {
            //Color
            if (type == typeof(Color)) {
                // A non-string value throws an `InvalidCastException` here.
                string val = (string)value;
                Color c = new Color();
                // The digits are uppercased, and letters map through code minus 55 ('A' gives 10)
                // and digits through code minus 48. So "#FF8000" gives red 255, green 128 and blue
                // 0. A nine-character value takes alpha from the last pair; any other length
                // returns the default empty `Color`.
                if (val.StartsWith("#")) {
                    val = val.ToUpper();
                    char[] hexDigits = val.ToCharArray(1, val.Length - 1);
                    int[] digitValues = new int[val.Length - 1];

                    for (int i = 0; i < hexDigits.Length; i++) {
                        if (hexDigits[i] > 58) {
                            digitValues[i] = hexDigits[i] - 55;
                        } else {
                            digitValues[i] = hexDigits[i] - 48;
                        }
                    }

                    if (val.Length == 7) {
                        int rot = digitValues[0] * 16 + digitValues[1];
                        int gruen = digitValues[2] * 16 + digitValues[3];
                        int blau = digitValues[4] * 16 + digitValues[5];

                        c = Color.FromArgb(rot, gruen, blau);
                    } else if (val.Length == 9) {
                        int rot = digitValues[0] * 16 + digitValues[1];
                        int gruen = digitValues[2] * 16 + digitValues[3];
                        int blau = digitValues[4] * 16 + digitValues[5];
                        int alpha = digitValues[6] * 16 + digitValues[7];
                        c = Color.FromArgb(alpha, rot, gruen, blau);
                    }
                } else {
                    // Names without '#' are looked up as known color names.
                    c = Color.FromName(val);
                }
                return c;

                //BorderStyle
            } else if (type == typeof(BorderStyle)) {
                // Any other value gives `BorderStyle.None`.
                if (value.Equals("Fixed3D")) {
                    return BorderStyle.Fixed3D;
                } else if (value.Equals("FixedSingle")) {
                    return BorderStyle.FixedSingle;
                } else {
                    return BorderStyle.None;
                }

                //DockStyle    
            } else if (type == typeof(DockStyle)) {
                // Any other value gives `DockStyle.None`.
                if (value.Equals("Fill")) {
                    return DockStyle.Fill;
                } else if (value.Equals("Bottom")) {
                    return DockStyle.Bottom;
                } else if (value.Equals("Left")) {
                    return DockStyle.Left;
                } else if (value.Equals("Top")) {
                    return DockStyle.Top;
                } else if (value.Equals("Right")) {
                    return DockStyle.Right;
                } else {
                    return DockStyle.None;
                }

                //AnchorStyles
            } else if (type == typeof(AnchorStyles)) {
                // Names are separated by '|' and combined, so "Top|Left" gives Top plus Left.
                // Unknown names are ignored, and a value without any known name gives None.
                string[] anchorNames = ((string)value).Split('|');
                AnchorStyles anchorStyles = AnchorStyles.None;
                foreach (string anchorName in anchorNames) {
                    if (anchorName.Equals("Bottom")) {
                        anchorStyles |= System.Windows.Forms.AnchorStyles.Bottom;
                    } else if (anchorName.Equals("Left")) {
                        anchorStyles |= System.Windows.Forms.AnchorStyles.Left;
                    } else if (anchorName.Equals("Right")) {
                        anchorStyles |= System.Windows.Forms.AnchorStyles.Right;
                    } else if (anchorName.Equals("Top")) {
                        anchorStyles |= System.Windows.Forms.AnchorStyles.Top;
                    }
                }
                return anchorStyles;

                //ContentAlignment
            } else if (type == typeof(ContentAlignment)) {
                // Any value not listed leaves `MiddleCenter`.
                ContentAlignment contentAlignment = System.Drawing.ContentAlignment.MiddleCenter;
                if (value.Equals("BottomCenter")) {
                    contentAlignment = System.Drawing.ContentAlignment.BottomCenter;
                } else if (value.Equals("BottomLeft")) {
                    contentAlignment = System.Drawing.ContentAlignment.BottomLeft;
                } else if (value.Equals("BottomRight")) {
                    contentAlignment = System.Drawing.ContentAlignment.BottomRight;
                } else if (value.Equals("MiddleCenter")) {
                    contentAlignment = System.Drawing.ContentAlignment.MiddleCenter;
                } else if (value.Equals("MiddleLeft")) {
                    contentAlignment = System.Drawing.ContentAlignment.MiddleLeft;
                } else if (value.Equals("MiddleRight")) {
                    contentAlignment = System.Drawing.ContentAlignment.MiddleRight;
                } else if (value.Equals("TopCenter")) {
                    contentAlignment = System.Drawing.ContentAlignment.TopCenter;
                } else if (value.Equals("TopLeft")) {
                    contentAlignment = System.Drawing.ContentAlignment.TopLeft;
                } else if (value.Equals("TopRight")) {
                    contentAlignment = System.Drawing.ContentAlignment.TopRight;
                }
                return contentAlignment;

                //FlatStyle
            } else if (type == typeof(FlatStyle)) {
                // Any value not listed leaves `Standard`.
                FlatStyle flatStyle = FlatStyle.Standard;
                if (value.Equals("Flat")) {
                    flatStyle = FlatStyle.Flat;
                } else if (value.Equals("Popup")) {
                    flatStyle = FlatStyle.Popup;
                } else if (value.Equals("Standard")) {
                    flatStyle = FlatStyle.Standard;
                } else if (value.Equals("System")) {
                    flatStyle = FlatStyle.System;
                }
                return flatStyle;

                //TextImageRelation
            } else if (type == typeof(TextImageRelation)) {
                // Any value not listed leaves `ImageBeforeText`.
                TextImageRelation textImageRelation = TextImageRelation.ImageBeforeText;
                if (value.Equals("ImageAboveText")) {
                    textImageRelation = TextImageRelation.ImageAboveText;
                } else if (value.Equals("ImageBeforeText")) {
                    textImageRelation = TextImageRelation.ImageBeforeText;
                } else if (value.Equals("Overlay")) {
                    textImageRelation = TextImageRelation.Overlay;
                } else if (value.Equals("TextAboveImage")) {
                    textImageRelation = TextImageRelation.TextAboveImage;
                } else if (value.Equals("TextBeforeImage")) {
                    textImageRelation = TextImageRelation.TextBeforeImage;
                }
                return textImageRelation;

                //Image
            } else if (type == typeof(Image)) {
                // The path is resolved against the executing assembly's directory, not the current
                // directory. A load failure is logged and null is returned.
                try {
                string exePath = Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);
                return Image.FromFile(Path.Combine(exePath, (string)value));
                } catch (Exception exc) {
                    Diagnostics.LogManager.Error(this, "Image " + value.ToString() + " was not found.", exc);
                }
                return null;

                //ImageLayout
            } else if (type == typeof(ImageLayout)) {
                // Any value not listed leaves `None`.
                ImageLayout imageLayout = ImageLayout.None;
                if (value.Equals("Center")) {
                    imageLayout = ImageLayout.Center;
                } else if (value.Equals("None")) {
                    imageLayout = ImageLayout.None;
                } else if (value.Equals("Stretch")) {
                    imageLayout = ImageLayout.Stretch;
                } else if (value.Equals("Tile")) {
                    imageLayout = ImageLayout.Tile;
                } else if (value.Equals("Zoom")) {
                    imageLayout = ImageLayout.Zoom;
                }
                return imageLayout;

                //Font
            } else if (type == typeof(Font)) {
                // The control's current font supplies every part that the value leaves out; see
                // `convertFontByValue`.
                string val = (string)value;
                Font font = (Font)getProperty(pname);

                font = convertFontByValue(val, font);

                return font;

                //ObjectCollection
            } else if (type == typeof(ListBox.ObjectCollection)) {
                // "default-replace" clears the list and then adds, "default-clear" only clears,
                // and "default-append" only adds. A string adds one item and a `string[]` adds
                // each element; other value types add nothing.
                ListBox.ObjectCollection objectcollection = (ListBox.ObjectCollection)getProperty(pname);

                if (handling.Equals("default-replace") || handling.Equals("default-clear"))
                    objectcollection.Clear();

                if (handling.Equals("default-replace") || handling.Equals("default-append")) {
                    try {
                        if (value.GetType() == typeof(string)) {
                            objectcollection.Add(value);
                        } else if (value.GetType() == typeof(string[])) {
                            objectcollection.AddRange((string[])value);
                        }
                    } catch (InvalidOperationException exc) {
                        de.mirinia.quaberen.mobile.silverline2.presentation.Diagnostics.LogManager.Info(this, "method being set over threads throwing InvalidOperationException, but no miss on functionality", exc);
                    }
                }
                return objectcollection;

                //ObjectCollection
            } else if (type == typeof(ComboBox.ObjectCollection)) {
                // Follows the same handling rules as the list box branch above.
                ComboBox.ObjectCollection objectcollection = (ComboBox.ObjectCollection)getProperty(pname);

                if (handling.Equals("default-replace") || handling.Equals("default-clear"))
                    objectcollection.Clear();

                if (handling.Equals("default-replace") || handling.Equals("default-append")) {
                    try {
                        if (value.GetType() == typeof(string)) {
                            objectcollection.Add(value);
                        } else if (value.GetType() == typeof(string[])) {
                            objectcollection.AddRange((string[])value);
                        }
                    } catch (System.InvalidOperationException exc) {
                        de.mirinia.quaberen.mobile.silverline2.presentation.Diagnostics.LogManager.Info(this, "method being set over threads throwing InvalidOperationException, but no miss on functionality", exc);
                        System.Diagnostics.Debugger.Break();
                    }
                }
                return objectcollection;

                //ComboBoxStyle
            } else if (type == typeof(ComboBoxStyle)) {
                // Any value not listed leaves `Simple`.
                ComboBoxStyle comboBoxStyle = ComboBoxStyle.Simple;
                if (value.Equals("DropDown")) {
                    comboBoxStyle = ComboBoxStyle.DropDown;
                } else if (value.Equals("DropDownList")) {
                    comboBoxStyle = ComboBoxStyle.DropDownList;
                }
                return comboBoxStyle;

                //ToolStripItemCollection
            } else if (type == typeof(ToolStripItemCollection)) {
                // The collection is read directly from the component by reflection, and each
                // string becomes a new text item through `Add`. The handling modes work as in the
                // list branches.
                ToolStripItemCollection objectcollection =
                    (ToolStripItemCollection)this.component.GetType().
                        InvokeMember(pname,
                        System.Reflection.BindingFlags.GetField | System.Reflection.BindingFlags.GetProperty,
                        null,
                        component,
                        null);

                if (handling.Equals("default-replace") || handling.Equals("default-clear"))
                    objectcollection.Clear();

                if (handling.Equals("default-replace") || handling.Equals("default-append")) {
                    try {
                        if (value.GetType() == typeof(string)) {
                            objectcollection.Add((string)value);
                        } else if (value.GetType() == typeof(string[])) {
                            foreach (string newValue in (string[])value)
                                objectcollection.Add(newValue);
                        }
                    } catch(InvalidOperationException exc) {
                        de.mirinia.quaberen.mobile.silverline2.presentation.Diagnostics.LogManager.Info(this, "method being set over threads throwing InvalidOperationException, but no miss on functionality", exc);
                    }
                }
                return objectcollection;

            } else if (type == typeof(SortedList<string, string>)) {
                // Adds one entry rather than replacing the list: the handling string is the key
                // and the trimmed value is the text. This fills `HtmlComponent.htmlPages`, where
                // the key should be lowercase to be found. A key that already exists makes `Add`
                // throw an `ArgumentException`, which leaves `setProperty`.
                SortedList<string, string> sortedList = (SortedList<string, string>)getProperty(pname);
                sortedList.Add(handling, ((string)value).Trim());
                return sortedList;

                //FixedPanel
            } else if (type == typeof(FixedPanel)) {
                // Only "Panel1" and "Panel2" are recognized; anything else gives `None`.
                FixedPanel fixedPanel;
                if (((string)value).Equals("Panel1")) {
                    fixedPanel = FixedPanel.Panel1;
                } else if (((string)value).Equals("Panel2")) {
                    fixedPanel = FixedPanel.Panel2;
                } else {
                    fixedPanel = FixedPanel.None;
                }
                return fixedPanel;

                //PictureBoxSizeMode
            } else if (type == typeof(PictureBoxSizeMode)) {
                // Any value not listed leaves `Normal`.
                PictureBoxSizeMode pictureBoxSizeMode = PictureBoxSizeMode.Normal;
                if (value.Equals("AutoSize")) {
                    pictureBoxSizeMode = PictureBoxSizeMode.AutoSize;
                } else if (value.Equals("CenterImage")) {
                    pictureBoxSizeMode = PictureBoxSizeMode.CenterImage;
                } else if (value.Equals("Normal")) {
                    pictureBoxSizeMode = PictureBoxSizeMode.Normal;
                } else if (value.Equals("StretchImage")) {
                    pictureBoxSizeMode = PictureBoxSizeMode.StretchImage;
                } else if (value.Equals("Zoom")) {
                    pictureBoxSizeMode = PictureBoxSizeMode.Zoom;
                }
                return pictureBoxSizeMode;

                //LinkBehavior
            } else if (type == typeof(LinkBehavior)) {
                // Any value not listed leaves `SystemDefault`.
                LinkBehavior linkBehavior = LinkBehavior.SystemDefault;
                if (value.Equals("AlwaysUnderline")) {
                    linkBehavior = LinkBehavior.AlwaysUnderline;
                } else if (value.Equals("HoverUnderline")) {
                    linkBehavior = LinkBehavior.HoverUnderline;
                } else if (value.Equals("NeverUnderline")) {
                    linkBehavior = LinkBehavior.NeverUnderline;
                } else if (value.Equals("SystemDefault")) {
                    linkBehavior = LinkBehavior.SystemDefault;
                }
                return linkBehavior;

                //FormBorderStyle
            } else if (type == typeof(FormBorderStyle)) {
                // Any value not listed leaves `None`.
                FormBorderStyle formBorderStyle = FormBorderStyle.None;
                if (value.Equals("Fixed3D")) {
                    formBorderStyle = FormBorderStyle.Fixed3D;
                } else if (value.Equals("FixedSingle")) {
                    formBorderStyle = FormBorderStyle.FixedSingle;
                } else if (value.Equals("FixedDialog")) {
                    formBorderStyle = FormBorderStyle.FixedDialog;
                } else if (value.Equals("FixedToolWindow")) {
                    formBorderStyle = FormBorderStyle.FixedToolWindow;
                } else if (value.Equals("None")) {
                    formBorderStyle = FormBorderStyle.None;
                } else if (value.Equals("Sizable")) {
                    formBorderStyle = FormBorderStyle.Sizable;
                } else if (value.Equals("SizableToolWindow")) {
                    formBorderStyle = FormBorderStyle.SizableToolWindow;
                }
                return formBorderStyle;

                //IButtonControl
            } else if (type == typeof(IButtonControl)) {
                // The value is the numeric id of another item, such as "12", which is looked up
                // through the top item's `GUIViewLayer`. `topItem` must be set, the value must
                // parse as an integer, and that item's component must be a `Button`.
                System.Windows.Forms.IButtonControl buttonControl = (System.Windows.Forms.Button)((GUIViewLayer)topItem.component).getItemById(System.Int32.Parse((string)value)).component;
                return buttonControl;

                //DialogResult
            } else if (type == typeof(DialogResult)) {
                DialogResult dialogResult = DialogResult.None;
                if (value.Equals("")) {
                    dialogResult = DialogResult.Abort;
                } else if (value.Equals("Cancel")) {
                    dialogResult = DialogResult.Cancel;
                } else if (value.Equals("Ignore")) {
                    dialogResult = DialogResult.Ignore;
                } else if (value.Equals("No")) {
                    dialogResult = DialogResult.No;
                } else if (value.Equals("OK")) {
                    dialogResult = DialogResult.OK;
                } else if (value.Equals("Retry")) {
                    dialogResult = DialogResult.Retry;
                } else if (value.Equals("Yes")) {
                    dialogResult = DialogResult.Yes;
                }
                return dialogResult;

                //Icon
            } else if (type == typeof(Icon)) {
                // The file name is appended to the executing assembly's directory. Only a missing
                // file is logged and returns null; other load errors propagate.
                Icon icon = null;
                try {
                    string exePath = Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location) + "\\";
                    icon = new Icon(exePath + ((string)value));
                }
                catch (FileNotFoundException exc) {
                    Diagnostics.LogManager.Error(this, de.mirinia.quaberen.mobile.silverline2.presentation.Diagnostics.LogMessages.Error.fileNotFound(pname), exc);
                }
                return icon;

                //Default
            } else {
                // For example, "120" becomes 120 for an int property. An unsupported conversion
                // throws, and the exception leaves `setProperty`.
                return Convert.ChangeType(value, type);
            }
        }

        /// <summary>
        /// Parses "family;size;styles", where an empty part keeps the old family or size. Styles
        /// start from Regular, and the old styles are kept only when a third part is present. So
        /// "Arial;12;Bold" on an italic font gives Arial 12 Bold Italic, while ";14" gives the old
        /// family at 14 Regular. A parse error is logged, and the font is still built from the
        /// parts read so far.
        /// </summary>
        private Font convertFontByValue(string value, Font oldFont) {
            string[] splitString = value.Split(';');

            FontFamily fontfamily = oldFont.FontFamily;
            float size = oldFont.Size;
            FontStyle fontStyle = System.Drawing.FontStyle.Regular;
            try {
                if (splitString[0] != "") {
                    fontfamily = new FontFamily(splitString[0]);
                }

                if (splitString.Length > 1 && splitString[1] != "") {
                    size = float.Parse(splitString[1]);
                }

                if (splitString.Length > 2 && splitString[2] != "") {
                    string attributes = splitString[2];
                    if (attributes.Contains("Bold") || oldFont.Bold) {
                        fontStyle |= FontStyle.Bold;
                    }
                    if (attributes.Contains("Italic") || oldFont.Italic) {
                        fontStyle |= FontStyle.Italic;
                    }
                    if (attributes.Contains("Strikeout") || oldFont.Strikeout) {
                        fontStyle |= FontStyle.Strikeout;
                    }
                    if (attributes.Contains("Underline") || oldFont.Underline) {
                        fontStyle |= FontStyle.Underline;
                    }
                }
            } catch (Exception exc) {
                Diagnostics.LogManager.Error(this, "Font " + value + " couldn't be set fully to item " + id + ".", exc);
            }
            return new Font(fontfamily, size, fontStyle);
        }

        /// <summary>
        /// Controls implementing `IPropertyGetable` answer themselves; all other objects are read
        /// by walking the name with reflection.
        /// </summary>
        public static Object getProperty(Object source, string pname) {
            Object result = null;

            if (typeof(IPropertyGetable).IsInstanceOfType(source)) {
                result = ((IPropertyGetable)source).getProperty(pname);
            } else {
                result = getStandardProperty(source, pname);
            }

            return result;
        }

        /// <summary>
        /// Reads each dotted segment as a field or property of the previous result. For "Font.Size"
        /// it reads `Font` and then that font's `Size`. Errors in the leading segments propagate. A
        /// `MissingMethodException` on the last segment is logged, and the value reached so far is
        /// returned, which is null for an undotted name.
        /// </summary>
        public static Object getStandardProperty(Object source, string pname) {
            Object result = null;
            Object current = source;

            while (pname.Contains(".")) {
                result = current.GetType().
                        InvokeMember(pname.Split('.')[0],
                        System.Reflection.BindingFlags.GetField | System.Reflection.BindingFlags.GetProperty,
                        null, current, null);
                pname = pname.Substring(pname.IndexOf('.') + 1);
                current = result;
            }

            if (pname != string.Empty) {
                try {
                    result = current.GetType().
                        InvokeMember(pname.Split('.')[0],
                        System.Reflection.BindingFlags.GetField | System.Reflection.BindingFlags.GetProperty,
                        null, current, null);
                } catch (MissingMethodException exc) {
                    string controlname = "";
                    if (source.GetType() == typeof(Control)) {
                        controlname = " for item \"" + ((Control)source).Name + "\"";
                    }
                    Diagnostics.LogManager.Error(string.Empty, "getStandardProperty(): Property " + pname + " in type " + source.GetType() + controlname + " caused MissingMethodException.", exc);
                }
            }

            return result;
        }

        /// <summary>
        /// Passes no creation parameter, so the instance is created through an `ObjectHandle`.
        /// </summary>
        public static Object getDynamicObject(string type) {
            return getDynamicObject(type, null);
        }

        /// <summary>
        /// `createParam` only chooses which creation path is used. In both paths the type's
        /// parameterless constructor builds the object, and `createParam` is not passed to it. Any
        /// failure, such as an unknown type or a missing file, is logged, and the method returns
        /// null.
        /// </summary>
        public static Object getDynamicObject(string type, Object createParam) {
            try {
                string filePath = "";
                string assemblyFullName = "";

                // System.Windows.Forms types are loaded from System.Windows.Forms.dll in the same
                // framework folder as mscorlib, found by swapping the file name in mscorlib's code
                // base and taking the local path of that file URI. All other types come from
                // Silverline2GUIViewLayer.dll in the current directory.
                if (type.StartsWith("System.Windows.Forms")) {
                    filePath = typeof(Object).Assembly.CodeBase.Replace("mscorlib.dll", "System.Windows.Forms.dll");
                    filePath = new Uri(filePath).LocalPath;
                    assemblyFullName = System.Reflection.AssemblyName.GetAssemblyName(filePath).FullName;
                } else {
                    assemblyFullName = System.Reflection.Assembly.LoadFile(Environment.CurrentDirectory + "\\Silverline2GUIViewLayer.dll").FullName;
                }

                if (createParam == null) {
                    System.Runtime.Remoting.ObjectHandle objectHandle = Activator.CreateInstance(assemblyFullName, type);
                    return objectHandle.Unwrap();
                } else {
                    Type objectType = Type.GetType(System.Reflection.Assembly.CreateQualifiedName(assemblyFullName, type));
                    return Activator.CreateInstance(objectType);
                }

            } catch (Exception exc) {
                Diagnostics.LogManager.Error(string.Empty, "getDynamicObject(): Error initializing object" + exc.Message);
                return null;
            }
        }
    }

    /// <summary>
    /// An item whose action list always starts empty and whose component can be created from a type
    /// name.
    /// </summary>
    public class ComponentItem : Item {
        public ComponentItem()
            : base() {

            // The actions list is created here because the base class leaves it null.
            this.actions = new List<Action>();
        }

        public ComponentItem(string type)
            : base() {
            this.actions = new List<Action>();
            // A null from `getDynamicObject` leaves the component null. An object that is not a
            // `Component` throws an `InvalidCastException`.
            this.component = (System.ComponentModel.Component)getDynamicObject(type, null);
        }

        public ComponentItem(string type, Object createParam)
            : base() {

            this.actions = new List<Action>();
            // Uses the other creation path of `getDynamicObject`, which still calls the
            // parameterless constructor.
            this.component = (System.ComponentModel.Component)getDynamicObject(type, createParam);
        }
    }
}
