// Stand-in for the printer protocol stack (IXVEVO.Jarvis.DeviceSvcs / Discovery): the cloud side of the printers, the user's claimed printers.
using System.Threading.Tasks;
using IXVEVO.Jarvis.Auth;

namespace IXVEVO.Jarvis.DeviceSvcs.HpConnected
{
    public interface IConnectedService
    {
        /// <summary>
        /// The printers the signed-in user claimed, as XML: an element each with its EmailAddress and
        /// PrinterSerialNumber; null when nobody is signed in.
        /// </summary>
        Task<string> GetCloudPrinters(ILogonService logonService);
    }
}
