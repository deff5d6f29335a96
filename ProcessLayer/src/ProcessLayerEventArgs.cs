/*
 * Carries one device event upward as three strings: device name, event name and value.
 */
using System;

namespace de.mirinia.quaberen.mobile.silverline2.presentation.gui.process_layer {
   public class ProcessLayerEventArgs: EventArgs {

        public string nameOfDevice;
        public string nameOfEvent;
        /// <summary>
        /// The sets pass an empty string here, not null, when the event has no value.
        /// </summary>
        public string valueOfEvent;

        public ProcessLayerEventArgs(string nameOfDevice,
                                         string nameOfEvent,
                                         string valueOfEvent) {
            this.nameOfDevice = nameOfDevice;
            this.nameOfEvent = nameOfEvent;
            this.valueOfEvent = valueOfEvent;
        }

    }
}
