/*
 * Builds the device set for one tool. The tool-name constructor matches a display name against
 * fixed constants and creates the matching set over a COMAdapter that this ProcessLayer creates
 * for itself, passing the COM device class that set queries. ConcreteSet exposes the result, and
 * Dispose drops both references.
 */
using System;
using System.Collections.Generic;

using de.mirinia.quaberen.mobile.silverline2.presentation.Diagnostics;
using de.mirinia.quaberen.mobile.silverline2.presentation.exceptions;
using de.mirinia.quaberen.mobile.silverline2.presentation.gui.com_adapter;

namespace de.mirinia.quaberen.mobile.silverline2.presentation.gui.process_layer {
    public class ProcessLayer: IProcessLayer {

        #region Constants
            private const String _ApplicationButtonClass = "APP_BUTTON";
            /// <summary>
            /// Fan Control and Power Saving Utility both use ENERGY_CONTROL, so their sets query
            /// the same device class.
            /// </summary>
            private const String _FanClass = "ENERGY_CONTROL";
            private const String _GSensorClass = "SHOCK_SENSOR";
            private const String _PowerSavingUtilityClass = "ENERGY_CONTROL";
            private const String _WirelessClass = "WIRELESS";
            private const String _GeneralClass = "GENERAL";
            private const String _SystemClass = "SYSTEM";
            private const String _ImpersonaterClass = "IMPERSONATOR";

            /// <summary>
            /// Tool names are compared exactly, including case, by the switch in the constructor.
            /// </summary>
            private const String _ApplicationButtonName = "Application Button Utility";
            private const String _GSensorName = "Shock Sensor Utility";
            private const String _PowerSavingUtilityName = "Power Saving Utility";
            private const String _WirelessName = "Wireless Selector";
            private const String _FanName = "Fan Control";
            private const String _GeneralName = "General";
            private const String _SystemName = "System";
            private const String _ImpersonaterName = "Impersonater";

        #endregion

        // The COM adapter is the dependency of this Process Layer implementation
        private COMAdapter _comAdapter = null;

        // Each process layer must have a set.
        private ISet _ConcreteSet = null;
        /// <summary>
        /// Null if only the parameterless constructor ran, or after Dispose.
        /// </summary>
        public ISet ConcreteSet
        {
            get { return _ConcreteSet; }
        }

        /// <summary>
        /// Each ProcessLayer creates its own COMAdapter; no set is created here.
        /// </summary>
        public ProcessLayer() {
            LogManager.Debug(this, "Entering standard ctor of process layer ...");
            _comAdapter = new COMAdapter();
            LogManager.Debug(this, "Leaving standard ctor of process-layer.");
        }

        /// <summary>
        /// Chains to the parameterless constructor so the adapter exists before any set receives
        /// it.
        /// </summary>
        public ProcessLayer(string toolName) : this() {
            LogManager.Debug(this, "Entering ctor of process layer with toolname: " + toolName);

            switch (toolName) {
                case (_ApplicationButtonName):
                    _ConcreteSet = new ApplicationButtonSet(_comAdapter, _ApplicationButtonClass);
                    break;
                case (_FanName):
                    _ConcreteSet = new FanSet(_comAdapter, _FanClass);
                    break;
                case (_GSensorName):
                    _ConcreteSet = new GSensorSet(_comAdapter, _GSensorClass);
                    break;
                case (_PowerSavingUtilityName):
                    _ConcreteSet = new PowerSavingUtilitySet(_comAdapter, _PowerSavingUtilityClass);
                    break;
                case (_WirelessName):
                    _ConcreteSet = new WirelessSet(_comAdapter, _WirelessClass);
                    break;

                case (_SystemName):
                    _ConcreteSet = new SystemSet(_comAdapter, _SystemClass);
                    break;

                case (_GeneralName):
                    _ConcreteSet = new GeneralSet(_comAdapter, _GeneralClass);
                    break;

                case (_ImpersonaterName):
                    _ConcreteSet = new ImpersonaterSet(_comAdapter, _ImpersonaterClass);
                    break;
                default:
                    // An unknown name throws after the adapter has already been created.
                    throw new ToolnameNotFoundException();
            }

            LogManager.Debug(this, "Leaving ctor of process layer.");
        }

        public void Dispose()
        {
            // Only clears the references; no method of the adapter or set is called.
            _comAdapter = null;
            _ConcreteSet = null;
        }

    }
}
