namespace de.mirinia.quaberen.mobile.silverline2.presentation.gui.process_layer {
    /// <summary>
    /// Empty interface that gives an implementing set no members.
    /// </summary>
    public interface ISystemSet {
    }
}
