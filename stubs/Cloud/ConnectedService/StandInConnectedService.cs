// Stand-in for the vendor's cloud printer service (IXVEVO.Jarvis.DeviceSvcs.HpConnected): the cloud's claims are the
// stand-in printers' claim state (the account each is claimed by); it keeps the claimed printers it last read for a user.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Linq;
using IXVEVO.Jarvis.Auth;
using IXVEVO.Jarvis.DeviceSvcs.StandIn;

namespace IXVEVO.Jarvis.DeviceSvcs.HpConnected
{
    public partial class StandInConnectedService : IConnectedService
    {
        private readonly StandInDeviceManager _deviceManager;

        public StandInConnectedService(StandInDeviceManager deviceManager)
        {
            _deviceManager = deviceManager ?? throw new ArgumentNullException(nameof(deviceManager));
            ClaimedPrinters = new List<StandInRemotePrinter>();
        }

        /// <summary>
        /// The claimed printers GetAuthorizedClaimedPrinters last read.
        /// </summary>
        public IReadOnlyList<StandInRemotePrinter> ClaimedPrinters { get; private set; }

        public async Task<bool> GetAuthorizedClaimedPrinters(ILogonService logonService)
        {
            var signedIn = logonService != null && await logonService.IsUserLoggedIn();
            ClaimedPrinters = signedIn ? ClaimedBy(logonService).Select(p => new StandInRemotePrinter(p)).ToList() : new List<StandInRemotePrinter>();
            return signedIn;
        }

        public Task<string> GetCloudPrinters(ILogonService logonService)
        {
            if (string.IsNullOrEmpty(logonService?.AccessCode))
            {
                return Task.FromResult<string>(null);
            }
            var printers = new XElement("CloudPrinters", ClaimedBy(logonService).Select(p => new XElement("CloudPrinter",
                new XElement("EmailAddress", p.PrinterEmail),
                new XElement("PrinterSerialNumber", p.SerialNumber))));
            return Task.FromResult(printers.ToString(SaveOptions.DisableFormatting));
        }

        /// <summary>
        /// The printer as the signed-in user's account holds it, or null when the user did not claim
        /// it or nobody is signed in.
        /// </summary>
        public StandInRemotePrinter ClaimedPrinter(StandInPrinter printer, ILogonService logonService)
        {
            if (printer == null || string.IsNullOrEmpty(logonService?.AccessCode) || !ClaimedBy(logonService).Contains(printer))
            {
                return null;
            }
            return new StandInRemotePrinter(printer);
        }

        private IEnumerable<StandInPrinter> ClaimedBy(ILogonService logonService)
        {
            return _deviceManager.Printers.Where(p => p.ClaimedBy != null && string.Equals(p.ClaimedBy, logonService.EmailAddress, StringComparison.OrdinalIgnoreCase));
        }
    }
}
