// Stand-in for the vendor's cloud printer service (IXVEVO.Jarvis.DeviceSvcs.HpConnected): the printers claimed in the
// user's cloud account.
using System.Threading.Tasks;
using IXVEVO.Jarvis.Auth;

namespace IXVEVO.Jarvis.DeviceSvcs.HpConnected
{
    public partial interface IConnectedService
    {
        /// <summary>
        /// Reads the printers the signed-in user's account has claimed; false when nobody is
        /// signed in.
        /// </summary>
        Task<bool> GetAuthorizedClaimedPrinters(ILogonService logonService);

        /// <summary>
        /// The printers the signed-in user claimed, as XML: an element each with its EmailAddress and
        /// PrinterSerialNumber; null when nobody is signed in.
        /// </summary>
        Task<string> GetCloudPrinters(ILogonService logonService);
    }
}
