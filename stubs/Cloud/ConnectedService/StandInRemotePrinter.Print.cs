// Stand-in for the vendor's cloud printer service (IXVEVO.Jarvis.DeviceSvcs.HpConnected): a claimed printer's print settings and
// status as the cloud read them, its IPP address in the cloud; the user who claimed it owns it.
using IXVEVO.Jarvis.DeviceSvcs.StandIn;

namespace IXVEVO.Jarvis.DeviceSvcs.HpConnected
{
    public partial class StandInRemotePrinter
    {
        public ClaimedPrinterSettings claimedPrinterSettings { get; set; }

        public string claimedPrinterDetailedStatus { get; set; }

        public string LinkIppEndpoint => StandInDeviceOperationService.CloudIppScheme + Uuid;

        public AuthorizedRoles GetRole()
        {
            return AuthorizedRoles.Owner;
        }
    }
}
