/*
 * Fills the shared list of known alert records and the map from alert ID to status type, once, in
 * the static constructor before the class is first used. Each record joins an IORef with its alert
 * ID, severity, priority, the resource names of its title, summary and full text, and the buttons
 * it offers. The texts are lists, so one alert can have several parts. Records whose alert ID is
 * None have no entry in CategoryXRef.
 */
namespace IXVEVO.ExtensionsVm.ActionCenter
{
    using System.Collections.Generic;

    using IXVEVO.Jarvis.DeviceSvcs.Definitions;

    /// <summary>
    ///     The table of the known IORefs: the alerts the printers raise, with their texts and
    ///     buttons.
    /// </summary>
    public partial class IORefRec
    {
        /// <summary>
        /// Runs once, before the first use of IORefRec, so both tables are filled before any reader
        /// sees them.
        /// </summary>
        static IORefRec()
        {
            // Each IORef appears once in this list, so a lookup by IORef finds at most one record.
            IORefData = new List<IORefRec>
            {
                new IORefRec
                {
                    // Buttons combine the e…Btn values with bitwise OR, so a record offers every
                    // button whose bit is set.
                    ioRef = 65557, alertID = ProductStatusAlertIDEnum.ConsumableLow, severity = AlertSeverity.Warning, priority = 20,
                    titleTextResID = "DeviceStatus_CartridgeLow",
                    summaryTextResIDs = new List<ResRec> { new ResRec("ActionCenter_InkLow_Summary") },
                    fullTextResIDs = new List<ResRec> { new ResRec("ActionCenter_InkLow_Full") },
                    buttons = eOKBtn | eEstInkLevelsBtn | eShopForSuppliesBtn | eHelpBtn
                },
                new IORefRec
                {
                    ioRef = 65560, alertID = ProductStatusAlertIDEnum.ReinstallCartridge, severity = AlertSeverity.Error, priority = 10,
                    titleTextResID = "DeviceStatus_CartridgeMissing",
                    summaryTextResIDs = new List<ResRec> { new ResRec("ActionCenter_CartridgeMissing_Summary") },
                    fullTextResIDs = new List<ResRec> { new ResRec("ActionCenter_CartridgeMissing_Full") },
                    buttons = eEstInkLevelsBtn | eHelpBtn
                },
                new IORefRec
                {
                    ioRef = 65570, alertID = ProductStatusAlertIDEnum.None, severity = AlertSeverity.Info, priority = 25,
                    titleTextResID = "DeviceStatus_AlignCartridges",
                    summaryTextResIDs = new List<ResRec> { new ResRec("ActionCenter_AlignCartridges_Summary") },
                    fullTextResIDs = new List<ResRec> { new ResRec("ActionCenter_AlignCartridges_Full") },
                    buttons = eAlignBtn | eHelpBtn
                },
                new IORefRec
                {
                    ioRef = 65585, alertID = ProductStatusAlertIDEnum.PaperJam, severity = AlertSeverity.Error, priority = 5,
                    titleTextResID = "DeviceStatus_PrinterJam",
                    summaryTextResIDs = new List<ResRec> { new ResRec("ActionCenter_PaperJam_Summary") },
                    fullTextResIDs = new List<ResRec> { new ResRec("ActionCenter_PaperJam_Full"), new ResRec("ActionCenter_PaperJam_Ews", ActionCenterElement.idEWSLink) },
                    buttons = eOKBtn | eHelpBtn
                },
                new IORefRec
                {
                    ioRef = 65700, alertID = ProductStatusAlertIDEnum.None, severity = AlertSeverity.Info, priority = 30,
                    titleTextResID = "DeviceStatus_PrinterSetupIncomplete",
                    summaryTextResIDs = new List<ResRec> { new ResRec("ActionCenter_SetupIncomplete_Summary") },
                    fullTextResIDs = new List<ResRec> { new ResRec("ActionCenter_SetupIncomplete_Full") },
                    buttons = eHelpBtn
                }
            };

            // Maps only ConsumableLow, ReinstallCartridge and PaperJam; a lookup of any other
            // alert ID, such as None, finds nothing.
            CategoryXRef = new Dictionary<ProductStatusAlertIDEnum, StatusType>
            {
                { ProductStatusAlertIDEnum.ConsumableLow, StatusType.STATE_SHELL_LOW_INK },
                { ProductStatusAlertIDEnum.ReinstallCartridge, StatusType.STATE_SHELL_CARTRIDGE_MISSING },
                { ProductStatusAlertIDEnum.PaperJam, StatusType.STATE_SHELL_JAM }
            };
        }
    }
}
