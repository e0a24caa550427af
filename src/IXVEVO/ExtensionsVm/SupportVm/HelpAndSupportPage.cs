/*
 * Pages of the help and support area: the base page and a page about scanning.
 */
namespace IXVEVO.ExtensionsVm.SupportVm
{
    public enum HelpAndSupportPage
    {
        BasePage,
        ScanFromHPSmartPage
    }
}
