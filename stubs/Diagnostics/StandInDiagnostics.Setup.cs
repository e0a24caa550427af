// Stand-in for the macOS print system and the vendor's diagnostics service (IXVEVO.Diagnostics.Abstractions.IHPDiagnostics):
// the members the printer setup calls. A driver install adds the printer's print queue (named after its model) to the
// print-queue store; the Wi-Fi passphrase is the one the Mac's Wi-Fi networks (CoreWlan/WifiNetworks.json) give the
// network it is joined to.
using System;
using System.Linq;
using System.Threading.Tasks;
using IXVEVO.Diagnostics.Abstractions;
using IXVEVO.Jarvis.DeviceSvcs;
using IXVEVO.Jarvis.DeviceSvcs.StandIn;

namespace IXVEVO.Diagnostics
{
    public partial class StandInDiagnostics
    {
        private bool _smartDriverInstallPending;

        public bool IsPsdrInstalling { get; set; }

        public event EventHandler<DriverInstallResult> PsdrDriverInstalled;

        public bool CanRunDiagnostics()
        {
            return true;
        }

        public bool GetSmartDriverInstallFlag()
        {
            return _smartDriverInstallPending;
        }

        public void SetSmartDriverInstallFlag(bool bSet = false)
        {
            _smartDriverInstallPending = bSet;
        }

        /// <summary>
        /// Installs the print queue of the device's printer, named after its model, when the
        /// printer answers at the device's address.
        /// </summary>
        public async Task<InstallPrinterResponse> AutoInstallDriver(DeviceDataContract currentDevice, string launchFrom = "")
        {
            IsPsdrInstalling = true;
            var response = new InstallPrinterResponse { Result = DriverInstallResult.DeviceDiscoveryFailed };
            var printer = _deviceManager.FindPrinter(currentDevice);
            var answers = printer != null && (await _deviceManager.ConnectionHelper.VerifyNetworkConnection(currentDevice) || await _deviceManager.ConnectionHelper.VerifyUsbConnection(currentDevice));
            if (answers)
            {
                var queue = printer.ModelName;
                StandInPrintQueues.Add(queue);
                response = new InstallPrinterResponse { Result = DriverInstallResult.Success, PrintQueueName = queue, Done = true };
            }
            _deviceManager.Logger?.LogInfo(IXVEVO.Jarvis.Logger.LogLevel.Info, $"driver install for {currentDevice} from {launchFrom}: {response.Result} {response.PrintQueueName}");
            IsPsdrInstalling = false;
            PsdrDriverInstalled?.Invoke(this, response.Result);
            return response;
        }

        public Task<WifiPassphraseResponse> GetWirelessPassPhrase()
        {
            var ssid = CoreWlan.CWInterface.MainInterface.Ssid;
            var network = ssid == null ? null : StandInWifiNetworks.Named(ssid).FirstOrDefault();
            var response = network == null ? new WifiPassphraseResponse { result = WirelessPassphraseStatus.WirelessNetworkNotConnected, statusMessage = "no Wi-Fi network joined" }
                : network.Password == null ? new WifiPassphraseResponse { result = WirelessPassphraseStatus.WirelessNetworkNotEncrypted, statusMessage = ssid + " is open" }
                : new WifiPassphraseResponse { result = WirelessPassphraseStatus.Success, passphrase = network.Password };
            return Task.FromResult(response);
        }
    }
}
