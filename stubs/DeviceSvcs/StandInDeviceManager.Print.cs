// Stand-in for the printer protocol stack (IXVEVO.Jarvis.DeviceSvcs / Discovery): a printer's print
// capabilities, and the status of the user's printers read again by id.
using System;
using System.Linq;
using System.Threading.Tasks;
using IXVEVO.Jarvis.DeviceSvcs.Definitions;
using IXVEVO.Jarvis.DeviceSvcs.HpConnected;
using IXVEVO.Jarvis.DeviceSvcs.StandIn;

namespace IXVEVO.Jarvis.DeviceSvcs
{
    public partial class StandInDeviceManager
    {
        /// <summary>
        /// The device manager made last, the one the program works with.
        /// </summary>
        public static StandInDeviceManager Current { get; private set; }

        /// <summary>
        /// Reads again the connections and status of the user's printers (and the selected one)
        /// with the id.
        /// </summary>
        public Task RefreshPrinterStatus(string deviceId)
        {
            var devices = AppUserDevices.Append(SelectedItem).Where(d => d != null && d.DeviceId == deviceId).Distinct().ToList();
            return Task.WhenAll(devices.Select(RefreshAsync));
        }

        /// <summary>
        /// As UpdateIsClaimedPrinter: a remote printer is one the user claimed.
        /// </summary>
        public Task<bool> UpdateIsRemotePrinter(DeviceDataContract device, Action<IConnectedRemotePrinter> setRemotePrinter)
        {
            return UpdateIsClaimedPrinter(device, setRemotePrinter);
        }

        /// <summary>
        /// Copies where it speaks IPP, colour where it has a colour supply, duplex where it has
        /// the unit.
        /// </summary>
        private static PrintCapabilities PrintCapabilitiesOf(StandInPrinter printer)
        {
            return new PrintCapabilities
            {
                Copies = new CopiesCapability { SupportsCopies = printer.IppSupported },
                SupportsColor = printer.Supplies.Any(s => s.SupplyCode != SupplyCodes.BLACK),
                Duplex = new DuplexCapability { SupportsDuplex = printer.DuplexSupported }
            };
        }
    }
}
