// Stand-in for the vendor's cloud service for connected printers (IXVEVO.Jarvis.DeviceSvcs.HpConnected): each user's
// claimed printers are the stand-in printers claimed by that user's e-mail address ("claimedBy" in Printers.json);
// a signed-out logon service has none.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Linq;
using IXVEVO.Jarvis.Auth;
using IXVEVO.Jarvis.DeviceSvcs.StandIn;

namespace IXVEVO.Jarvis.DeviceSvcs.HpConnected
{
    public class StandInConnectedService : IConnectedService
    {
        private static readonly XNamespace CloudNamespace = "urn:stand-in:cloud-printers";

        private readonly StandInDeviceManager _deviceManager;

        public StandInConnectedService(StandInDeviceManager deviceManager)
        {
            _deviceManager = deviceManager;
        }

        /// <summary>
        /// The claimed printers GetAuthorizedClaimedPrinters fetched last.
        /// </summary>
        public IList<IConnectedRemotePrinter> ClaimedPrinters { get; private set; } = new List<IConnectedRemotePrinter>();

        public async Task<string> GetCloudPrinters(ILogonService logonService)
        {
            var printers = (await ClaimedBy(logonService)).Select(p => new XElement(CloudNamespace + "Printer",
                new XElement(CloudNamespace + "PrinterId", p.CloudId),
                new XElement(CloudNamespace + "PrinterSerialNumber", p.SerialNumber),
                new XElement(CloudNamespace + "InkSubscriptionV2", p.Supplies.Any(s => s.IsSubscription))));
            return new XElement(CloudNamespace + "Printers", printers).ToString();
        }

        public async Task<IList<IConnectedRemotePrinter>> GetAuthorizedClaimedPrinters(ILogonService logonService)
        {
            ClaimedPrinters = (await ClaimedBy(logonService)).Select(p => (IConnectedRemotePrinter)new StandInRemotePrinter(p)).ToList();
            return ClaimedPrinters;
        }

        private async Task<List<StandInPrinter>> ClaimedBy(ILogonService logonService)
        {
            var user = logonService != null && await logonService.IsUserLoggedIn() ? logonService.EmailAddress : null;
            return _deviceManager.Printers.Where(p => user != null && string.Equals(p.ClaimedBy, user, StringComparison.OrdinalIgnoreCase)).ToList();
        }
    }
}
