/*
 * Defines the item that wraps a Windows Forms control obtained from a type name, with a register
 * property that Config fills from the item-info element. A second class carries the Action being
 * performed together with the original event arguments.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace de.mirinia.quaberen.mobile.silverline2.presentation.gui.view_layer
{
    public class ControlItem : Item
    {
        private String m_registerProperty = "";

        public String registerProperty
        {
            get
            {
                return m_registerProperty;
            }
            set
            {
                m_registerProperty = value;
            }
        }

        public ControlItem()
        {
            // Both constructors start with an empty action list, which Config's readActions fills.
            actions = new List<Action>();
        }

        public ControlItem(String type)
        {
            actions = new List<Action>();
            // The cast throws InvalidCastException when the object for the type is not a Control;
            // Config only calls this constructor after that check.
            component = (Control)getDynamicObject(type);
        }

        public virtual void Dispose() { component.Dispose(); }

    }  // end of class ControlItem

    #region dynamic arguments for invoked methods

    /// <summary>
    /// the class that asks GUIViewLayer once again, if an event bubbles
    /// </summary>
    class GUIViewLayerEventArgs : EventArgs
    {
        private Action m_action;
        private EventArgs m_args;

        public GUIViewLayerEventArgs(Action action, EventArgs args)
        {
            m_action = action;
            m_args = args;
        }

        public Action action
        {
            get
            {
                return m_action;
            }
        }
        public EventArgs args
        {
            get
            {
                return m_args;
            }
        }
    }
    #endregion
}
