namespace de.mirinia.quaberen.mobile.silverline2.presentation.gui.view_layer
{
    /// <summary>
    /// Ids of the fan tool's view items as the configuration files give them.
    /// </summary>
    public static class ViewItemIDs
    {
        public const int IDNotifyIcon = 11;
        public const int IDAssistenEnd_VersionNumber_Label = 52;
    }
}
