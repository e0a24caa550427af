// Stand-in for the printer protocol stack (IXVEVO.Jarvis.DeviceSvcs / Discovery): the cloud side of the stand-in printers: a printer is claimed by the user Printers.json names for it.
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
        private readonly StandInDeviceManager _deviceManager;

        public StandInConnectedService(StandInDeviceManager deviceManager)
        {
            if (deviceManager == null)
            {
                throw new ArgumentNullException(nameof(deviceManager));
            }
            _deviceManager = deviceManager;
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
        public IConnectedRemotePrinter ClaimedPrinter(StandInPrinter printer, ILogonService logonService)
        {
            if (printer == null || string.IsNullOrEmpty(logonService?.AccessCode) || !ClaimedBy(logonService).Contains(printer))
            {
                return null;
            }
            return new StandInConnectedRemotePrinter
            {
                claimedPrinter = printer.Uuid,
                claimedPrinterInfo = new ClaimedPrinterInfo { email_address = printer.PrinterEmail }
            };
        }

        private IEnumerable<StandInPrinter> ClaimedBy(ILogonService logonService)
        {
            return _deviceManager.Printers.Where(p => string.Equals(p.ClaimedBy, logonService.EmailAddress, StringComparison.OrdinalIgnoreCase));
        }
    }
}
