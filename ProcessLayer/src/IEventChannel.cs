/*
 * Lets callers set and read whether the event channel is opened.
 */
namespace de.mirinia.quaberen.mobile.silverline2.presentation.gui.process_layer {
    public interface IEventChannel {
        bool setEventChannelState(bool eventChannelOpened);
        bool EventChannelOpenedState { get; set; }
    }
}
