// Stand-in for the printer protocol stack (IXVEVO.Jarvis.DeviceSvcs / Discovery): answers connection checks from the stand-in printers' state; the
// vendor's services are this machine's internet, so the internet is there while the stand-in server answers.
using System;
using System.Linq;
using System.Net.Sockets;
using System.Threading.Tasks;
using IXVEVO.ExtensionsVm.Conventions;
using IXVEVO.Jarvis.DeviceSvcs;

namespace IXVEVO.Jarvis.Discovery
{
    public class StandInConnectionHelper : IConnectionHelper
    {
        private readonly StandInDeviceManager _deviceManager;

        public StandInConnectionHelper(StandInDeviceManager deviceManager)
        {
            if (deviceManager == null)
            {
                throw new ArgumentNullException(nameof(deviceManager));
            }
            _deviceManager = deviceManager;
        }

        public bool IsInternetAvailable(string host = "")
        {
            var services = new Uri(CommonConventionsPerServer.Singleton.HPC3_BASE_URI);
            using (var client = new TcpClient())
            {
                try
                {
                    return client.ConnectAsync(services.Host, services.Port).Wait(TimeSpan.FromSeconds(1)) && client.Connected;
                }
                catch (AggregateException)
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// True when the device's printer is on, on the network, and at the address the device
        /// has (IP address, else host name).
        /// </summary>
        public Task<bool> VerifyNetworkConnection(DeviceDataContract device, bool updateDevice = false)
        {
            var answers = false;
            var printer = device == null ? null : _deviceManager.FindPrinter(device);
            if (printer != null && printer.Online && printer.Network != null && device.IsNetworkConnected)
            {
                answers = !string.IsNullOrEmpty(device.IpAddress)
                    ? device.IpAddress == printer.Network.IpAddress
                    : string.Equals(device.HostName, printer.Network.HostName, StringComparison.OrdinalIgnoreCase);
            }
            if (updateDevice && device != null)
            {
                if (device.Discovery.Network == null)
                {
                    device.Discovery.Network = new NetworkDiscoveryInfo();
                }
                device.Discovery.Network.IsOnline = answers;
            }
            return Task.FromResult(answers);
        }

        /// <summary>
        /// True when the device's printer is on and attached at the USB address the device has.
        /// </summary>
        public Task<bool> VerifyUsbConnection(DeviceDataContract device)
        {
            var answers = false;
            var printer = device == null ? null : _deviceManager.FindPrinter(device);
            var address = device?.Discovery?.Usb?.Address;
            if (printer != null && printer.Online && printer.Usb != null && !string.IsNullOrEmpty(address))
            {
                answers = address == printer.Usb.Address;
            }
            return Task.FromResult(answers);
        }

        public Task<bool> VerifyRemoteConnection(string ipAddress)
        {
            var answers = !string.IsNullOrEmpty(ipAddress)
                && _deviceManager.Printers.Any(p => p.Online && p.Network != null && p.Network.IpAddress == ipAddress);
            return Task.FromResult(answers);
        }

        public async Task<bool> VerifyDeviceConnection(DiscoveredDevice device, bool updateDevice = false)
        {
            var contract = new DeviceDataContract(device);
            if (contract.IsNetworkConnected)
            {
                return await VerifyNetworkConnection(contract, updateDevice);
            }
            var answers = await VerifyUsbConnection(contract);
            if (updateDevice && device.Usb != null)
            {
                device.Usb.IsConnected = answers;
                device.Usb.IsOnline = answers;
            }
            return answers;
        }
    }
}
