// Stand-in for the printer protocol stack (IXVEVO.Jarvis.DeviceSvcs / Discovery): a stand-in printer's state in the vendor's cloud, read from Printers.json.
namespace IXVEVO.Jarvis.DeviceSvcs.StandIn
{
    public partial class StandInPrinter
    {
        /// <summary>
        /// The e-mail address of the user whose cloud account the printer is claimed in; null when
        /// it is claimed in none.
        /// </summary>
        public string ClaimedBy { get; set; }

        /// <summary>
        /// The printer's id in the vendor's cloud.
        /// </summary>
        public string CloudId => "cloud-" + SerialNumber;

        public bool SmartSecuritySupported { get; set; }
    }
}
