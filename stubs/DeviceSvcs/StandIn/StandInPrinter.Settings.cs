// Stand-in for the printer protocol stack (IXVEVO.Jarvis.DeviceSvcs / Discovery): a stand-in printer's own settings, identity details and cloud claim, read from Printers.json.
namespace IXVEVO.Jarvis.DeviceSvcs.StandIn
{
    public partial class StandInPrinter
    {
        public string FirmwareVersion { get; set; }

        public string ServiceId { get; set; }

        /// <summary>
        /// The printer's country or region, language and auto-off; null for a printer that has none
        /// of them to set.
        /// </summary>
        public StandInSystemSettings Settings { get; set; }

        /// <summary>
        /// The administrator password of the printer's web pages; null when none is set.
        /// </summary>
        public string AdminPassword { get; set; }

        /// <summary>
        /// The e-mail address of the user who claimed the printer in the cloud; null when unclaimed.
        /// </summary>
        public string ClaimedBy { get; set; }

        /// <summary>
        /// The printer's own e-mail address in the cloud, once claimed.
        /// </summary>
        public string PrinterEmail { get; set; }
    }
}
