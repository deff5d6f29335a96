namespace de.mirinia.quaberen.mobile.silverline2.presentation.context.domain
{
    /// <summary>
    /// Ids of the configuration items ControllerPSU looks up; ConfigDefault_de.xml and
    /// ConfigDefault_en.xml give the items these ids.
    /// </summary>
    public enum EnumIDStore
    {
        PSU_AboutBox = 5,
        TrayIconMenu = 11,
        PSU_DefaultSettings = 606,
        PSU_DefaultSettingsResult = 652,
        PSU_DefaultSettingsResultImage = 656,
        PSU_ViewDevices = 821,
        PSU_AskBeforeSwitchCheck = 823,
        PSU_InitSwitchCheck = 824,
        PSU_INFO_AND_HELP = 831,
        PSU_INFO_AND_HELP1 = 832,
        PSU_ViewSummaryDevices = 841,
        PSU_SummaryResult = 842,
        PSU_SummaryResultImage = 846,
        PSU_InfoPageVersionText = 1014
    }
}
