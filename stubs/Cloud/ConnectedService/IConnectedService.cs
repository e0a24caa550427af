// Stand-in for the vendor's cloud service for connected printers (IXVEVO.Jarvis.DeviceSvcs.HpConnected): the printers claimed in the signed-in user's account.
using System.Collections.Generic;
using System.Threading.Tasks;
using IXVEVO.Jarvis.Auth;

namespace IXVEVO.Jarvis.DeviceSvcs.HpConnected
{
    public interface IConnectedService
    {
        /// <summary>
        /// The user's cloud printers as the cloud lists them (an XML list of Printer elements, each
        /// with PrinterId, PrinterSerialNumber and InkSubscriptionV2).
        /// </summary>
        Task<string> GetCloudPrinters(ILogonService logonService);

        /// <summary>
        /// Fetches the printers claimed in the user's account; the device manager's claim checks read
        /// what was fetched last.
        /// </summary>
        Task<IList<IConnectedRemotePrinter>> GetAuthorizedClaimedPrinters(ILogonService logonService);
    }
}
