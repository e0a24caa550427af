// Stand-in for the vendor's cloud printer service (IXVEVO.Jarvis.DeviceSvcs.HpConnected): the cloud's claims are the
// stand-in printers' claim state (the account each is claimed by); it keeps the claimed printers it last read for a user.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using IXVEVO.Jarvis.Auth;

namespace IXVEVO.Jarvis.DeviceSvcs.HpConnected
{
    public class StandInConnectedService : IConnectedService
    {
        private readonly StandInDeviceManager _deviceManager;

        public StandInConnectedService(StandInDeviceManager deviceManager)
        {
            _deviceManager = deviceManager;
            ClaimedPrinters = new List<StandInRemotePrinter>();
        }

        /// <summary>
        /// The claimed printers GetAuthorizedClaimedPrinters last read.
        /// </summary>
        public IReadOnlyList<StandInRemotePrinter> ClaimedPrinters { get; private set; }

        public async Task<bool> GetAuthorizedClaimedPrinters(ILogonService logonService)
        {
            var signedIn = logonService != null && await logonService.IsUserLoggedIn();
            var account = signedIn ? logonService.EmailAddress : null;
            ClaimedPrinters = _deviceManager.Printers
                .Where(p => account != null && string.Equals(p.ClaimedBy, account, StringComparison.OrdinalIgnoreCase))
                .Select(p => new StandInRemotePrinter(p))
                .ToList();
            return signedIn;
        }
    }
}
