// Stand-in for the printer protocol stack (IXVEVO.Jarvis.DeviceSvcs / Discovery): the device manager's part in a printer's
// online setup: firmware upgrades of the stand-in printers and their claims in the cloud stand-in.
using System;
using System.Linq;
using System.Threading.Tasks;
using IXVEVO.Jarvis.Auth;
using IXVEVO.Jarvis.DeviceSvcs.Definitions;
using IXVEVO.Jarvis.DeviceSvcs.HpConnected;
using IXVEVO.Jarvis.Logger;
using IXVEVO.Ows.Time;

namespace IXVEVO.Jarvis.DeviceSvcs
{
    public partial class StandInDeviceManager
    {
        private StandInConnectedService _connectedService;

        public IConnectedService ConnectedService
        {
            get { return CloudPrinters; }
        }

        private StandInConnectedService CloudPrinters
        {
            get { return _connectedService ?? (_connectedService = new StandInConnectedService(this)); }
        }

        public Task<bool> UpgradeFirmwareToLatest(DeviceDataContract device)
        {
            var printer = FindPrinter(device);
            if (printer == null || !printer.Online)
            {
                return Task.FromResult(false);
            }
            var newer = printer.LatestFirmwareVersion != null && printer.LatestFirmwareVersion != printer.FirmwareVersion;
            if (newer)
            {
                printer.FirmwareVersion = printer.LatestFirmwareVersion;
                printer.FirmwareUpdateStatus = FWUpdateStatus.Idle;
                printer.EventLog.Add($"{DateTime.UtcNow:yyyy-MM-ddTHH:mm:ssZ} firmware {printer.FirmwareVersion} installed");
            }
            device.FWUpdateInfo = new DeviceFirmwareUpdateInfo
            {
                UpgradeState = DeviceFirmwareUpdateInfo.UpgradeStateEnum.Idle,
                Text = newer ? $"firmware {printer.FirmwareVersion} installed" : $"firmware {printer.FirmwareVersion} is the newest"
            };
            Logger?.LogInfo(LogLevel.Info, $"{printer}: {device.FWUpdateInfo.Text}");
            return Task.FromResult(true);
        }

        /// <summary>
        /// Whether the signed-in user's account holds the device's printer.
        /// </summary>
        public Task<bool> UpdateIsClaimedPrinter(DeviceDataContract device, Action<IConnectedRemotePrinter> setRemotePrinter)
        {
            var remote = device == null ? null : CloudPrinters.ClaimedPrinter(FindPrinter(device), LogonServiceActive.Instance);
            if (device != null)
            {
                device.IsClaimedPrinter = remote != null;
            }
            if (remote != null)
            {
                setRemotePrinter?.Invoke(remote);
            }
            return Task.FromResult(remote != null);
        }

        public void UpdateDdcFromRemotePrinter(DeviceDataContract device, IConnectedRemotePrinter remotePrinter)
        {
            var remote = remotePrinter as StandInRemotePrinter;
            if (device == null || remote == null)
            {
                return;
            }
            device.IsClaimedPrinter = true;
            if (string.IsNullOrEmpty(device.ModelName))
            {
                device.ModelName = remote.ModelName;
            }
            if (string.IsNullOrEmpty(device.SerialNumber))
            {
                device.SerialNumber = remote.SerialNumber;
            }
        }
    }
}
