// Stand-in for the printer protocol stack (IXVEVO.Jarvis.DeviceSvcs / Discovery): a claimed printer for printing to it through the
// cloud: its print settings and status as the cloud last read them, its IPP address in the cloud, the user's role.
namespace IXVEVO.Jarvis.DeviceSvcs.HpConnected
{
    public partial interface IConnectedRemotePrinter
    {
        /// <summary>
        /// Null until IConnectedService.UpdateDeviceSettings reads them.
        /// </summary>
        ClaimedPrinterSettings claimedPrinterSettings { get; set; }

        /// <summary>
        /// The printer's status; null until IConnectedService.UpdateDeviceDetailedStatus reads it.
        /// </summary>
        string claimedPrinterDetailedStatus { get; set; }

        string LinkIppEndpoint { get; }

        AuthorizedRoles GetRole();
    }
}
