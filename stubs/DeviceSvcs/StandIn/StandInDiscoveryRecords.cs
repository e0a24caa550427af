// Stand-in for the printer protocol stack (IXVEVO.Jarvis.DeviceSvcs / Discovery): what each discovery provider learns of a stand-in printer.
using System;
using System.Collections.Generic;
using System.Linq;
using IXVEVO.Jarvis.Definitions;
using IXVEVO.Jarvis.Discovery;
using IXVEVO.Jarvis.SysUtils;

namespace IXVEVO.Jarvis.DeviceSvcs.StandIn
{
    public static class StandInDiscoveryRecords
    {
        /// <summary>
        /// The providers a search runs by default, in the order they report.
        /// </summary>
        public static readonly IReadOnlyList<Guid> SearchProviders = new List<Guid>
        {
            DeviceProviderId.Bonjour,
            DeviceProviderId.Wsd,
            DeviceProviderId.Usb,
            DeviceProviderId.IppUsb,
            DeviceProviderId.Associated,
            DeviceProviderId.WiFiAP,
            DeviceProviderId.BluetoothLe
        };

        /// <summary>
        /// The record the provider makes of the printer, or null when the provider does not see
        /// it (switched off, not on that connection, no print queue, not in setup mode).
        /// </summary>
        public static DiscoveredDevice Describe(StandInPrinter printer, Guid providerId)
        {
            if (printer == null)
            {
                return null;
            }

            DiscoveredDevice device = null;
            if (providerId == DeviceProviderId.Bonjour)
            {
                if (printer.Online && printer.Network != null && !string.IsNullOrEmpty(printer.Network.BonjourName))
                {
                    device = NewDevice(printer, providerId, printer.Network.BonjourName);
                    device.Network = NetworkOf(printer, true);
                    device.Network.DnsServiceName = printer.Network.BonjourName;
                }
            }
            else if (providerId == DeviceProviderId.Wsd)
            {
                if (printer.Online && printer.Network != null && printer.Network.Wsd)
                {
                    device = NewDevice(printer, providerId, printer.ModelName);
                    device.Network = NetworkOf(printer, true);
                }
            }
            else if (providerId == DeviceProviderId.Usb || providerId == DeviceProviderId.IppUsb)
            {
                if (printer.Online && printer.Usb != null && (providerId == DeviceProviderId.Usb || printer.Usb.IppUsb))
                {
                    device = NewDevice(printer, providerId, printer.ModelName);
                    device.Usb = new UsbDiscoveryInfo { Address = printer.Usb.Address, IsConnected = true, IsOnline = true };
                }
            }
            else if (providerId == DeviceProviderId.Associated)
            {
                if (printer.SystemDevices != null && printer.SystemDevices.Count > 0)
                {
                    device = NewDevice(printer, providerId, printer.SystemDevices[0].Name);
                    device.IsAssociated = true;
                    device.SystemDevices = printer.SystemDevices
                        .Select(q => new SystemDeviceInfo { Name = q.Name, PrinterPort = q.PrinterPort })
                        .ToList();
                    if (printer.Network != null)
                    {
                        device.Network = NetworkOf(printer, printer.Online);
                    }
                    if (printer.Usb != null)
                    {
                        device.Usb = new UsbDiscoveryInfo { Address = printer.Usb.Address, IsConnected = printer.Online, IsOnline = printer.Online };
                    }
                }
            }
            else if (providerId == DeviceProviderId.WiFiAP)
            {
                if (printer.Online && printer.WiFi != null && printer.WiFi.Mode == DeviceSsidChecker.WirelessMode.AccessPoint)
                {
                    device = NewDevice(printer, providerId, printer.WiFi.Ssid);
                    device.WiFi = WiFiOf(printer);
                }
            }
            else if (providerId == DeviceProviderId.BluetoothLe)
            {
                if (printer.Online && printer.WiFi != null && printer.WiFi.BluetoothId != Guid.Empty)
                {
                    device = NewDevice(printer, providerId, printer.WiFi.BeaconName);
                    device.Bluetooth = new BluetoothDiscoveryInfo { DeviceId = printer.WiFi.BluetoothId };
                    // The beacon tells the setup generation and mode, not the network name.
                    device.WiFi = new WiFiDiscoveryInfo { AwcType = printer.WiFi.AwcType, Mode = printer.WiFi.Mode };
                }
            }
            return device;
        }

        /// <summary>
        /// The record of the printer merged over every provider that sees it; a printer no
        /// provider sees gets its identity only.
        /// </summary>
        public static DiscoveredDevice DescribeAll(StandInPrinter printer, bool preferIpV4)
        {
            DiscoveredDevice merged = null;
            foreach (var providerId in SearchProviders)
            {
                var device = Describe(printer, providerId);
                if (device == null)
                {
                    continue;
                }
                if (merged == null)
                {
                    merged = device;
                }
                else
                {
                    merged.InitializeFrom(device, preferIpV4);
                }
            }
            return merged ?? NewDevice(printer, Guid.Empty, printer.ModelName);
        }

        private static DiscoveredDevice NewDevice(StandInPrinter printer, Guid providerId, string displayName)
        {
            return new DiscoveredDevice
            {
                ProviderGuid = providerId,
                ModelName = printer.ModelName,
                ModelSeriesName = printer.ModelSeriesName,
                DisplayName = string.IsNullOrEmpty(displayName) ? printer.ModelName : displayName,
                SerialNumber = printer.SerialNumber,
                Uuid = printer.Uuid
            };
        }

        private static NetworkDiscoveryInfo NetworkOf(StandInPrinter printer, bool online)
        {
            return new NetworkDiscoveryInfo
            {
                IpAddress = printer.Network.IpAddress,
                Address = printer.Network.MacAddress,
                DnsHostName = printer.Network.HostName,
                IsOnline = online
            };
        }

        private static WiFiDiscoveryInfo WiFiOf(StandInPrinter printer)
        {
            var setup = printer.WiFi;
            var info = new WifiNetworkInfo(setup.Ssid, setup.Bssid, WifiCommunicationMode.AccessPoint, setup.Is5GhzSupported ? 36UL : 6UL,
                SignalOf(setup.Rssi), WifiCompatibility.NotSet, WifiEncryptionType.NoEncryption);
            info.DbmSignalStrength = setup.Rssi;
            info.Is5GhzSupported = setup.Is5GhzSupported;
            return new WiFiDiscoveryInfo
            {
                Ssid = setup.Ssid,
                Mode = setup.Mode,
                AwcType = setup.AwcType,
                Is5GhzSupported = setup.Is5GhzSupported,
                Info = info
            };
        }

        private static WifiSignalStrength SignalOf(int rssi)
        {
            if (rssi >= -50)
            {
                return WifiSignalStrength.Excellent;
            }
            if (rssi >= -60)
            {
                return WifiSignalStrength.VeryGood;
            }
            if (rssi >= -70)
            {
                return WifiSignalStrength.Good;
            }
            if (rssi >= -80)
            {
                return WifiSignalStrength.Low;
            }
            return rssi >= -90 ? WifiSignalStrength.VeryLow : WifiSignalStrength.NoSignal;
        }
    }
}
