// Stand-in for the printer protocol stack (IXVEVO.Jarvis.DeviceSvcs / Discovery): the device manager's side of the vendor's cloud: the claimed printers and what the cloud tells of a printer.
using System;
using System.Linq;
using System.Threading.Tasks;
using IXVEVO.Jarvis.DeviceSvcs.HpConnected;

namespace IXVEVO.Jarvis.DeviceSvcs
{
    public partial class StandInDeviceManager
    {
        private StandInConnectedService _connectedService;

        public IConnectedService ConnectedService => _connectedService ?? (_connectedService = new StandInConnectedService(this));

        /// <summary>
        /// Whether the device is among the claimed printers the cloud service fetched last; hands on
        /// the claimed printer when it is.
        /// </summary>
        public Task<bool> UpdateIsClaimedPrinter(DeviceDataContract device, Action<IConnectedRemotePrinter> connectedPrinter)
        {
            var printer = FindPrinter(device);
            var claimed = ((StandInConnectedService)ConnectedService).ClaimedPrinters.OfType<StandInRemotePrinter>().FirstOrDefault(r => r.SerialNumber == printer?.SerialNumber);
            device.IsClaimedPrinter = claimed != null;
            if (claimed != null)
            {
                connectedPrinter?.Invoke(claimed);
            }
            return Task.FromResult(device.IsClaimedPrinter);
        }

        /// <summary>
        /// Fills what the device lacks of its identity from the cloud's record of it.
        /// </summary>
        public void UpdateDdcFromRemotePrinter(DeviceDataContract device, IConnectedRemotePrinter remotePrinter)
        {
            var remote = (StandInRemotePrinter)remotePrinter;
            device.SerialNumber = string.IsNullOrEmpty(device.SerialNumber) ? remote.SerialNumber : device.SerialNumber;
            device.Uuid = string.IsNullOrEmpty(device.Uuid) ? remote.Uuid : device.Uuid;
            device.ModelName = string.IsNullOrEmpty(device.ModelName) ? remote.ModelName : device.ModelName;
        }
    }
}
