using System.Collections.Generic;
using System.Windows.Forms;

namespace de.mirinia.quaberen.mobile.silverline2.presentation.gui.view_layer
{
    /// <summary>
    /// Container Item
    /// </summary>
    public class ItemContainer : ControlItem
    {
        public ItemContainer()
        { 
            m_controlItems = new List<ControlItem>();
            m_componentItems = new List<ComponentItem>();
        }

        public ItemContainer(string type)
        {
            m_controlItems = new List<ControlItem>();
            m_componentItems = new List<ComponentItem>();

            // The component is created from the type name through Item.getDynamicObject and cast
            // to Control; registerItems and Dispose rely on it being a Control.
            this.component = (Control)Item.getDynamicObject(type);
        }
        
        /// <summary>
        /// The setters replace the whole list, so assigning null makes registerItems and Dispose
        /// throw when they enumerate it.
        /// </summary>
        private IList<ControlItem> m_controlItems;
        public IList<ControlItem> controlItems
        {
            get { return m_controlItems; }
            set { m_controlItems = value; }
        }
        private IList<ComponentItem> m_componentItems;
        public IList<ComponentItem> componentItems
        {
            get { return m_componentItems; }
            set { m_componentItems = value; }
        }

        /// <summary>
        /// Registers all subitems at the component-objects-child-list.
        /// </summary>

        public void registerItems()
        {
            //Registration of direct ControlItems:

            foreach (ControlItem item in controlItems)
            {
                //Recursive processing of Containter-Items as containers can contain containers:

                if (item.GetType() == typeof(ItemContainer))
                {
                    ((ItemContainer)item).registerItems();

                    // Only a nested ItemContainer is checked for a registerProperty, so any other
                    // item always goes straight into this component's own Controls. Children are
                    // registered before the nested container is added here, so its whole subtree
                    // is built first.
                    if (item.registerProperty != "")
                        ((Control)this.getProperty(item.registerProperty)).Controls.Add((Control)item.component);
                    else
                        ((Control)this.component).Controls.Add((Control)item.component);
                }
                else
                    ((Control)this.component).Controls.Add((Control)item.component);
            }
        }

        /// <summary>
        /// Disposes this object.
        /// Will be treated as a root node, when it comes 
        /// to dispose all children.
        /// </summary>
        override public void Dispose()
        {
            // Each child disposes itself first (a nested container disposes its own children in
            // turn), then this container's own component is disposed last.
            foreach (ControlItem item in controlItems)
            {
                item.Dispose();
            }

            base.component.Dispose();
        }
    }
}
