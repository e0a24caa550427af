// Stand-in for the printer protocol stack (IXVEVO.Jarvis.DeviceSvcs / Discovery): what the cloud keeps of a claimed printer.
namespace IXVEVO.Jarvis.DeviceSvcs.HpConnected
{
    public partial class ClaimedPrinterInfo
    {
        /// <summary>
        /// The printer's own e-mail address in the cloud.
        /// </summary>
        public string email_address { get; set; }
    }
}
