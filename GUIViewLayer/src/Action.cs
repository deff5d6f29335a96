using System;
using System.Reflection;
using System.Windows.Forms;

namespace de.mirinia.quaberen.mobile.silverline2.presentation.gui.view_layer
{
    // action struct holds all information for (user event)-invoked methods
    // example:
    // item 1 has an action, that invokes on user-event of the kind invokingEvent (="click")
    // the method is invoked on an arbitrary object, that is determined by the sourceId-Attribute
    //     - if the sourceId is -1 the method will be asked 
    //           first call in GUIViewLayer,
    //           second in ProcessLayer.ConcreteSet,
    //           third in the action source item
    //     - if the sourceId is a valid item-id, the method will be asked only in the item with the id sourceId
    //           the method will be invoked on this object
    // if a return value is given via targetId and targetProperty, the item with the targetId will get the corresponding property value
    // the input-argument is meant to be the value corresponding by the argumentSourceId and argumentSourceProperty
    // one can also specify the handling of theses value to pick
    // alternatively to the argument source one may define a const argument value as string (argumentValue)
    // a condition can be set to determine, that the action will be handled if the std-equal of the value of the sourceId and input value equals the conditions value
    // in this case the attributes conditionSource1Id = -1,  conditionSource1Property="beepmode" and conditionValue="8" means
    // only in beepmode 8 the action will be taken
    public class Action
    {
        #region attribute
        /// <summary>
        /// A value of -1 on any id field means "not set". The owner item, or the default lookup
        /// chain, is used instead.
        /// </summary>
        private int m_argumentSourceId = -1;
        private string m_argumentSourceProperty = string.Empty;
        private string m_argumentValue = string.Empty;
        private string m_conditionValue = string.Empty;
        private MethodInfo m_methodInfo;
        private object m_methodSourceObject;
        private EventArgs m_performingArgs;

        private int m_conditionSource1Id = -1;
        private string m_conditionSource1Property = string.Empty;

        private int m_conditionSource2Id = -1;
        private string m_conditionSource2Property = string.Empty;

        /// <summary>
        /// This is the default handling mode passed to setProperty when the configuration gives
        /// none.
        /// </summary>
        private string m_handling = "default-append";
        private string m_invokingEvent;
        private string m_method = string.Empty;
        private Item m_ownerItem;
        /// <summary>
        /// Defaults to true. readActions overrides it only when register-at-startup is present.
        /// </summary>
        private bool m_registerAtStartup = true;
        private bool m_registered;
        private int m_sourceId = -1;
        private string m_sourceProperty = string.Empty;
        private int m_targetId = -1;
        private string m_targetProperty = string.Empty;
        private string m_value = string.Empty;
        #endregion attribute

        #region constructors
        public Action()
        {

        }

        public Action(Item ownerItem, string sourceEvent, string method)
        {
            this.m_ownerItem = ownerItem;
            this.m_invokingEvent = sourceEvent;
            this.m_method = method;
        }

        public Action(Item ownerItem, string sourceEvent, string method, int targetId, string targetProperty)
        {
            this.m_ownerItem = ownerItem;
            this.m_invokingEvent = sourceEvent;
            this.m_method = method;
            this.m_targetId = targetId;
            this.m_targetProperty = targetProperty;
        }

        public Action(Item ownerItem, string sourceEvent, string method, int targetId, string targetProperty, bool registerAtStartup)
        {
            this.m_ownerItem = ownerItem;
            this.m_invokingEvent = sourceEvent;
            this.m_method = method;
            this.m_targetId = targetId;
            this.m_targetProperty = targetProperty;
            this.m_registerAtStartup = registerAtStartup;
        }
        #endregion constructors

        #region properties of action
        public int argumentSourceId
        {
            get
            {
                return this.m_argumentSourceId;
            }
            set
            {
                this.m_argumentSourceId = value;
            }
        }

        public string argumentSourceProperty
        {
            get
            {
                return this.m_argumentSourceProperty;
            }
            set
            {
                this.m_argumentSourceProperty = value;
            }
        }

        public string argumentValue
        {
            get
            {
                return this.m_argumentValue;
            }
            set
            {
                this.m_argumentValue = value;
            }
        }

        public string conditionValue
        {
            get
            {
                return this.m_conditionValue;
            }
            set
            {
                this.m_conditionValue = value;
            }
        }

        public int conditionSource1Id
        {
            get
            {
                return this.m_conditionSource1Id;
            }
            set
            {
                this.m_conditionSource1Id = value;
            }
        }

        public string conditionSource1Property
        {
            get
            {
                return this.m_conditionSource1Property;
            }
            set
            {
                this.m_conditionSource1Property = value;
            }
        }

        public int conditionSource2Id
        {
            get
            {
                return this.m_conditionSource2Id;
            }
            set
            {
                this.m_conditionSource2Id = value;
            }
        }

        public string conditionSource2Property
        {
            get
            {
                return this.m_conditionSource2Property;
            }
            set
            {
                this.m_conditionSource2Property = value;
            }
        }

        public string invokingEvent
        {
            get
            {
                return this.m_invokingEvent;
            }
            set
            {
                this.m_invokingEvent = value;
            }
        }

        public string method
        {
            get
            {
                return this.m_method;
            }
            set
            {
                this.m_method = value;
            }
        }

        public MethodInfo methodInfo
        {
            get
            {
                return this.m_methodInfo;
            }
            set
            {
                this.m_methodInfo = value;
            }
        }

        public object methodSourceObject
        {
            get
            {
                return this.m_methodSourceObject;
            }
            set
            {
                this.m_methodSourceObject = value;
            }
        }

        public Item ownerItem
        {
            get
            {
                return this.m_ownerItem;
            }
            set
            {
                this.m_ownerItem = value;
            }
        }
        
        public string handling
        {
            get
            {
                return this.m_handling;
            }
            set
            {
                this.m_handling = value;
            }
        }

        public EventArgs performingArgs
        {
            get
            {
                return this.m_performingArgs;
            }
            set
            {
                this.m_performingArgs = value;
            }
        }

        public bool registerAtStartup
        {
            get
            {
                return this.m_registerAtStartup;
            }
            set
            {
                this.m_registerAtStartup = value;
            }
        }

        public bool registered
        {
            get
            {
                return this.m_registered;
            }
            set
            {
                m_registered = value;
            }
        }

        public int sourceId
        {
            get
            {
                return this.m_sourceId;
            }
            set
            {
                this.m_sourceId = value;
            }
        }

        public string sourceProperty
        {
            get
            {
                return this.m_sourceProperty;
            }
            set
            {
                this.m_sourceProperty = value;
            }
        }

        public int targetId
        {
            get
            {
                return this.m_targetId;
            }
            set
            {
                this.m_targetId = value;
            }
        }

        public string targetProperty
        {
            get
            {
                return this.m_targetProperty;
            }
            set
            {
                this.m_targetProperty = value;
            }
        }

        public string value
        {
            get
            {
                return this.m_value;
            }
            set
            {
                this.m_value = value;
            }
        }

        #endregion properties

        /// <summary>
        /// validate the action to be performable
        /// </summary>
        /// <remarks>it is checked:
        /// - there is a sourceProperty of value specified
        /// - the source-item of the method-action is available
        /// - the corresponding method is available via getMethod</remarks>
        /// <returns>action is valid or not</returns>
        /// 
        public bool validate()
        {
            // value only action?
            if (this.method == string.Empty)
            {
                if (value == string.Empty && sourceProperty == string.Empty)
                {
                    presentation.Diagnostics.LogManager.Error(this,
                        Diagnostics.LogMessages.Error.configValidateActionFailed(
                        ownerItem.id,
                        invokingEvent,
                        " No value reachable"));
                    return false;
                }
                return true;
            }

            // set-method-action
            object methodSource = null;
            MethodInfo method = null;

            try
            {
                if (sourceId != -1)
                {
                    Item source = ((GUIViewLayer)ownerItem.topItem.component).getItemById(sourceId);
                    // A parameterless overload is tried first, so a name with several overloads
                    // resolves without ambiguity. If none exists, the lookup falls back to a
                    // search by name alone, which can throw AmbiguousMatchException; the catch
                    // below logs it.
                    method = source.component.GetType().GetMethod(this.method, BindingFlags.Public | BindingFlags.Instance,
                                                                  null, new Type[] { }, new ParameterModifier[]{ });
                    // let GetType try to resolve ambiguity of methods by name of the method (GetType doc -> ambiguity resolve)
                    if (method == null)
                    {
                        method = source.component.GetType().GetMethod(this.method,
                                                                      BindingFlags.Public | BindingFlags.Instance);
                    }


                    methodSource = source.component;
                }
                else
                {
                    // With no sourceId, the lookup order is GUIViewLayer, then the process layer's
                    // ConcreteSet, then the owner item's component, and finally the controller's
                    // DerivedInstance. The first match fixes both the method and the object it is
                    // invoked on.
                    method = typeof(GUIViewLayer).GetMethod(this.method, BindingFlags.Public | BindingFlags.Instance);
                    methodSource = ownerItem.topItem.component;
                    if (method == null)
                    {
                        method = ((GUIViewLayer)ownerItem.topItem.component).Controller.ProcessLayer.ConcreteSet.GetType().
                            GetMethod(this.method, BindingFlags.Public | BindingFlags.Instance);
                        methodSource = ((GUIViewLayer)ownerItem.topItem.component).Controller.ProcessLayer.ConcreteSet;
                        if (method == null)
                        {
                            method = ownerItem.component.GetType().GetMethod(this.method, BindingFlags.Public | BindingFlags.Instance);
                            methodSource = ownerItem.component;
                            if (method == null)
                            {
                                method = ((GUIViewLayer)ownerItem.topItem.component).Controller.DerivedInstance.GetType().
                                    GetMethod(this.method, BindingFlags.Public | BindingFlags.Instance);
                                methodSource = ((GUIViewLayer)ownerItem.topItem.component).Controller.DerivedInstance;
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                presentation.Diagnostics.LogManager.Error(this,
                    Diagnostics.LogMessages.Error.configValidateActionFailed(
                    ownerItem.id,
                    invokingEvent,
                    "method-action for method \"" + this.method + "\" caused exception "),
                    e);
            }

            // After an exception, method may still be null, and the method-not-found error is
            // logged as well.
            if (method != null)
            {
                methodInfo = method;
                methodSourceObject = methodSource;
                return true;
            }
            else
            {
                presentation.Diagnostics.LogManager.Error(this,
                    Diagnostics.LogMessages.Error.configValidateActionFailed(
                    ownerItem.id,
                    invokingEvent,
                    "method \"" + this.method + "\" not found")
                    );
            }
            return false;
        }


        /// <summary>
        /// decides if the action is to be performend or not by checking the condition (conditionValue) if defined
        /// </summary>
        public bool checkCondition()
        {
            bool result = true;
            if (this.conditionSource1Property != string.Empty)
            {
                object sourceValue = getProperty(this.conditionSource1Property, this.conditionSource1Id);
                object condValue = getProperty(this.conditionSource2Property, this.conditionSource2Id);
                if (condValue == null)
                    condValue = this.conditionValue;

                // A source value that cannot be read (null) meets no condition.
                result = sourceValue != null && sourceValue.Equals(condValue);

                // extra check for different value types but equal string values
                try
                {
                    if (!result
                        && sourceValue != null
                        && sourceValue.GetType().GetMethod("ToString", new Type[] { }) != null
                        && condValue.GetType().GetMethod("ToString", new Type[] { }) != null
                        && sourceValue.ToString().Equals(condValue.ToString()))
                    {
                        result = true;
                    }
                }
                catch (System.Reflection.AmbiguousMatchException e)
                { // here for extra developer information purpose
                    presentation.Diagnostics.LogManager.Error(this,
                        "AmbiguousMatchException", e);
                }

            }
            return result;
        }

        public void performValueAction()
        {
            // Copies either the constant value or the source item's property into the target. A
            // target id that resolves to no item falls back to the owner item. Every failure is
            // logged and swallowed.
            try
            {
                object val = this.value;

                if (this.sourceProperty != string.Empty)
                {
                    Item source;
                    if (this.sourceId != -1)
                    {
                        source = ((GUIViewLayer)ownerItem.topItem.component).getItemById(this.sourceId);
                    }
                    else
                    {
                        source = ownerItem;
                    }
                    val = source.getProperty(this.sourceProperty);
                }

                Item target = ((GUIViewLayer)ownerItem.topItem.component).getItemById(targetId);
                if (target == null)
                {
                    target = ownerItem;
                }

                target.setProperty(this.targetProperty, val, this.handling);
            }
            catch (Exception e)
            {
                presentation.Diagnostics.LogManager.Error(this, "performValueAction() Error: " + e.Message);
            }
        }

        /// <summary>
        /// performs the predefined action
        /// </summary>
        /// <remarks>before performing the action a check is done, if a condition for performing the action is given and if the conditions are met.
        /// if they are met the method is invoked.</remarks>
        /// 
        public void performMethodAction()
        {
            object methodSource = this.methodSourceObject;
            object[] parameter = new object[] { };

            // are there parameter for the method we have to take into account?
            if (this.methodInfo.GetParameters().Length > 0)
            {
                ParameterInfo[] parameterInfos = this.methodInfo.GetParameters();
                if (parameterInfos.Length == 1)
                {
                    object argValue = this.argumentValue;

                    if (this.argumentSourceProperty != string.Empty)
                    {
                        argValue = this.getProperty(this.argumentSourceProperty, this.argumentSourceId);
                    }
                    try
                    {
                        // Converts the argument to the parameter type; for example, "8" becomes
                        // int 8. A value that does not convert (null for a value type, text that is
                        // no number, a number out of range) is logged and the method is not called.
                        parameter = new object[] { Convert.ChangeType(argValue, parameterInfos[0].ParameterType) };
                    }
                    catch (Exception e)
                    {
                        presentation.Diagnostics.LogManager.Error(this,
                            "Invalid cast for argument of method " + method + ".",
                            e);
                        return;
                    }
                }
            }

            try
            {
                if (this.targetProperty.Equals(string.Empty))
                {
                    if (this.methodInfo.ReturnType == typeof(bool))
                    {
                        // The call goes through InvokeMember by name, not through the cached
                        // methodInfo, so overload resolution follows the runtime arguments.
                        if (!((bool)methodSource.GetType().InvokeMember(this.method,
                                     BindingFlags.InvokeMethod, null,
                                     methodSource, parameter)))
                        {
                            presentation.Diagnostics.LogManager.Warn(methodSource,
                                "Invoking method " + method + " returned fail value");
                        }
                    }
                    else
                    {
                        methodSource.GetType().InvokeMember(this.method,
                                    BindingFlags.InvokeMethod, null,
                                    methodSource, parameter);
                    }
                }
                else
                {
                    // The return value is written to the target, falling back to the owner item. A
                    // void method gives null.
                    object returnValue = methodSource.GetType().InvokeMember(this.method,
                                                            BindingFlags.InvokeMethod, null,
                                                            methodSource, parameter);
                    Item target = ((GUIViewLayer)ownerItem.topItem.component).getItemById(targetId);
                    if (target == null)
                    {
                        target = ownerItem;
                    }
                    target.setProperty(this.targetProperty, returnValue, this.handling);
                }
            }
            catch (Exception e)
            {
                presentation.Diagnostics.LogManager.Error(methodSource,
                    "Failed invoking method " + method + ".", e);
            }
        }


        #region private Help methods
        /// <summary>
        /// checks at first if the search is constrained to a specific item (optionalItemId)
        /// then asks the source item for the property or the performing args that deliver all other information
        /// </summary>
        /// <param name="pname"></param>
        /// <param name="optionalItemId"></param>
        /// <returns></returns>
        public object getProperty(string pname, int optionalItemId)
        {
            object result = null;
            Item item = this.ownerItem;
            if (optionalItemId != -1)
            {
                item = ((GUIViewLayer)this.ownerItem.topItem.component).getItemById(optionalItemId);
            }

            result = item.getProperty(pname);

            if (result == null)
            {
                result = Item.getProperty(this.performingArgs, pname);
            }

            return result;
        }
        #endregion private Help methods
    }  // end of class Action
}
