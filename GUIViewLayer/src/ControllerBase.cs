using System;
using System.Diagnostics;

using System.Windows.Forms;
using de.mirinia.quaberen.mobile.silverline2.presentation.gui.process_layer;

namespace de.mirinia.quaberen.mobile.silverline2.presentation.gui.view_layer
{
    public class ControllerBase
    {
        #region Properties

        /// <summary> 
        /// Gets the context instance pointing to this controller.
        /// </summary> 
        /// <value> 
        /// Contex: Facade of viewlayer toward processlayer
        /// Provides specific services and operations needed to realize 
        /// functionality for singular views of the viewlayer.
        /// Represents the specific facade of GUIViewLayer for
        /// any single view.
        /// </value> 

        private GUIViewLayer m_viewLayer;
        public GUIViewLayer ViewLayer
        {
            get { return m_viewLayer; }
        }

        /// <summary>
        /// This field is protected so derived controllers can use it directly, while the view layer
        /// is reachable only through its read-only property.
        /// </summary>
        protected presentation.gui.process_layer.ProcessLayer m_processLayer;
        public presentation.gui.process_layer.ProcessLayer ProcessLayer
        {
            get { return m_processLayer; }
        }

        private object m_derivedInstance;
        public object DerivedInstance
        {
            get { return m_derivedInstance; }
            set { m_derivedInstance = value; }
        // end properties
        }
        #endregion
        /// <summary>
        /// Both layers are stored as given, with no null check, so a null argument only shows up
        /// later when a member dereferences it.
        /// </summary>
        public ControllerBase(GUIViewLayer p_viewLayer, presentation.gui.process_layer.ProcessLayer p_processLayer)
        { 
            this.m_viewLayer = p_viewLayer;
            this.m_processLayer = p_processLayer;
        // end: ControllerBase()
        }

        /// <summary>
        /// Provides the need to add furtherations, before module can act successfully.
        /// It is mainly intended to implement on initialisation of abstract view-controler-relation.
        /// E.g. Register processlayer-events.
        /// </summary>
        public virtual void Init()
        {

        // end member: Init()
        }

        /// <summary>
        /// Generic event handler for all processlayer events.
        /// Dependent raising-viewlayers have to register any own defined event, similar to following example:
        ///    ProcessLayer.EventRegistrationData(EVENT_CODE_xyz, this.ProcessLayerEventHandler);
        /// </summary>
        /// <param name="sender">DataProcessor</param>
        /// <param name="processLayerEventArg"></param>
        public virtual void ProcessLayerEventHandler(Object sender, ProcessLayerEventArgs processLayerEventArg)
        {
            ViewLayer.handleEvent(processLayerEventArg.nameOfDevice, processLayerEventArg.nameOfEvent, processLayerEventArg.valueOfEvent);
        // end member: ProcessLayerEventHandler(Object sender, ProcessLayerEventArgs processLayerEventArg)
        }

        /// <summary>
        /// Opens Systeminformation view.
        /// </summary>
        public virtual void SystemInfoMenu_Clicked()
        {
        }

        #region internal methods

        /// <summary>
        /// Returns the current item,
        /// which is related to given itemId.
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        protected Item getItemById(int id)
        {
            // Gives back whatever the view layer returns for the id, with no type check; use the
            // generic overload to get the component as a given control type.
            return m_viewLayer.getItemById(id);
        // end member: getItemById(int id)
        } 

        /// <summary>
        /// Returns the current item of type T,
        /// which is related to given itemId.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="id">id related to retrieved item.</param>
        /// <returns>explicit given item. default(T) - if not found or
        /// datatypes don't fit.
        /// E.g. search for Label, but coordinated item is a button </returns>
        protected T getItemById<T>(int id)
        {
            Item item = m_viewLayer.getItemById(id);

            //if searched component was found and datatypes matches:
            if (item != null && item.component.GetType() == typeof(T))
            {
                // The match is on the exact runtime type, so a subclass of T does not match and
                // gives default(T). The cast through object is needed because T has no constraint.
                return (T)(object)item.component;                
            }

            // The same default(T) is returned both when no item has this id and when the type
            // differs, so callers cannot tell the two apart.
            return default(T);
        // end member: getItemById<T>(int id)
        } 

        #endregion

        #region dispose concept

        /// <summary>
        /// Dispose only drops the references; it disposes nothing they point to. Calling ViewLayer,
        /// getItemById or getReferenceValue afterwards throws a NullReferenceException because
        /// m_viewLayer is null.
        /// </summary>
        public void Dispose()
        {
            m_derivedInstance = null;
            m_viewLayer = null;
            m_processLayer = null;
        // end member: Dispose()
        }
        #endregion

        /// <summary>
        /// Returns a related reference value of the selected application language file.
        /// </summary>
        /// <param name="key">The name of the searched expression.</param>
        /// <returns>Value of expression related to key name. Empty value if key doesn't exists.</returns>
        public string getReferenceValue(string key)
        {
            // This goes through the ViewLayer property, so it needs the view layer passed to the
            // constructor to be non-null and Dispose not yet called.
            return ViewLayer.getReferenceValue (key);
        }

        # region Page Events

        /// <summary>
        /// Handles Mouse Enter Event on the logo
        /// to show a hand cursor.
        /// </summary>
        public void PelvitiaSiemens_MouseEnter()
        {
            this.getItemById<Panel>(403).Cursor = Cursors.Hand;
        // end member: PelvitiaSiemens_MouseEnter()
        }

        /// <summary>
        /// Handles click events on the logo.
        /// Opens internet browser showing the vendor's
        /// company site.
        /// </summary>
        public void Pelvitia_Siemens_MouseClick()
        {
            // Process.Start hands the address to the shell, so the system's default browser opens
            // the page and this call returns without waiting for it.
            Process.Start("http://www.vendor-site.example");
        // end member: Pelvitia_Siemens_MouseClick()
        }
        # endregion
    }

    /// <summary>
    /// Gets an explicit property from a component.
    /// </summary>
    internal interface IPropertyGetable
    {
        /// <summary>
        /// returns an explicit added property from component.
        /// </summary>
        /// <param name="pname">name of property.</param>
        /// <returns>needed value of property.</returns>
        object getProperty(String pname);

    // interface: IPropertyGetable
    }
}
