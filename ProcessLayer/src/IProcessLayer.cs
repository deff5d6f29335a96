/*
 * A process layer exposes one ISet through ConcreteSet.
 */
namespace de.mirinia.quaberen.mobile.silverline2.presentation.gui.process_layer {
    public interface IProcessLayer {
       ISet ConcreteSet { get; }
    }
}
