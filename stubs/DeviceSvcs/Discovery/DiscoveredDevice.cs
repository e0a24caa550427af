// Stand-in for the printer protocol stack (IXVEVO.Jarvis.DeviceSvcs / Discovery): a printer as discovery found it, merged over the providers that saw it.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Sockets;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using IXVEVO.Jarvis.Definitions;
using Newtonsoft.Json;

namespace IXVEVO.Jarvis.Discovery
{
    public class DiscoveredDevice
    {
        public DiscoveredDevice()
        {
            Network = new NetworkDiscoveryInfo();
            Usb = new UsbDiscoveryInfo();
            WiFi = new WiFiDiscoveryInfo();
            Bluetooth = new BluetoothDiscoveryInfo();
            SystemDevices = new List<SystemDeviceInfo>();
        }

        /// <summary>
        /// The provider that first reported the device.
        /// </summary>
        public Guid ProviderGuid { get; set; }

        public string ModelName { get; set; }

        public string ModelSeriesName { get; set; }

        public string DisplayName { get; set; }

        public string SerialNumber { get; set; }

        public string Uuid { get; set; }

        /// <summary>
        /// Whether this computer has a print queue for the printer.
        /// </summary>
        public bool IsAssociated { get; set; }

        public NetworkDiscoveryInfo Network { get; set; }

        public UsbDiscoveryInfo Usb { get; set; }

        public WiFiDiscoveryInfo WiFi { get; set; }

        public BluetoothDiscoveryInfo Bluetooth { get; set; }

        public List<SystemDeviceInfo> SystemDevices { get; set; }

        [XmlIgnore]
        [JsonIgnore]
        [IgnoreDataMember]
        public bool IsNetworkConnected
        {
            get
            {
                return Network != null
                    && (!string.IsNullOrEmpty(Network.IpAddress)
                        || !string.IsNullOrEmpty(Network.DnsHostName)
                        || !string.IsNullOrEmpty(Network.DnsServiceName));
            }
        }

        [XmlIgnore]
        [JsonIgnore]
        [IgnoreDataMember]
        public bool IsUsbConnected
        {
            get { return Usb != null && Usb.IsConnected; }
        }

        [XmlIgnore]
        [JsonIgnore]
        [IgnoreDataMember]
        public bool IsOnline
        {
            get { return (Network != null && Network.IsOnline) || (Usb != null && Usb.IsOnline); }
        }

        /// <summary>
        /// The network address of a network printer, else the USB address.
        /// </summary>
        [XmlIgnore]
        [JsonIgnore]
        [IgnoreDataMember]
        public string Address
        {
            get
            {
                if (IsNetworkConnected)
                {
                    return !string.IsNullOrEmpty(Network.IpAddress) ? Network.IpAddress : Network.DnsHostName;
                }
                return Usb?.Address;
            }
        }

        /// <summary>
        /// Adds what another report of the same printer knows: empty fields are filled, connection
        /// parts the other report has replace missing ones, and print queues are joined. With
        /// preferIpv4 an IPv4 address replaces an IPv6 one.
        /// </summary>
        public void InitializeFrom(DiscoveredDevice other, bool preferIpv4 = false)
        {
            Merge(other, preferIpv4, false);
        }

        /// <summary>
        /// As InitializeFrom; with force every field the other report has replaces ours.
        /// </summary>
        internal void Merge(DiscoveredDevice other, bool preferIpv4, bool force)
        {
            if (other == null || ReferenceEquals(other, this))
            {
                return;
            }

            ModelName = Pick(ModelName, other.ModelName, force);
            ModelSeriesName = Pick(ModelSeriesName, other.ModelSeriesName, force);
            DisplayName = Pick(DisplayName, other.DisplayName, force);
            SerialNumber = Pick(SerialNumber, other.SerialNumber, force);
            Uuid = Pick(Uuid, other.Uuid, force);
            IsAssociated = IsAssociated || other.IsAssociated;
            if (ProviderGuid == Guid.Empty)
            {
                ProviderGuid = other.ProviderGuid;
            }

            if (other.Network != null)
            {
                Network = Network ?? new NetworkDiscoveryInfo();
                var takeIp = string.IsNullOrEmpty(Network.IpAddress)
                    || (force && !string.IsNullOrEmpty(other.Network.IpAddress))
                    || (preferIpv4 && IsIpv4(other.Network.IpAddress) && !IsIpv4(Network.IpAddress));
                if (takeIp && !string.IsNullOrEmpty(other.Network.IpAddress))
                {
                    Network.IpAddress = other.Network.IpAddress;
                }
                Network.Address = Pick(Network.Address, other.Network.Address, force);
                Network.DnsHostName = Pick(Network.DnsHostName, other.Network.DnsHostName, force);
                Network.DnsServiceName = Pick(Network.DnsServiceName, other.Network.DnsServiceName, force);
                Network.IsOnline = force ? other.Network.IsOnline : Network.IsOnline || other.Network.IsOnline;
            }

            if (other.Usb != null)
            {
                Usb = Usb ?? new UsbDiscoveryInfo();
                Usb.Address = Pick(Usb.Address, other.Usb.Address, force);
                Usb.IsConnected = force ? other.Usb.IsConnected : Usb.IsConnected || other.Usb.IsConnected;
                Usb.IsOnline = force ? other.Usb.IsOnline : Usb.IsOnline || other.Usb.IsOnline;
            }

            if (other.WiFi != null)
            {
                WiFi = WiFi ?? new WiFiDiscoveryInfo();
                WiFi.Ssid = Pick(WiFi.Ssid, other.WiFi.Ssid, force);
                if (force || WiFi.Mode == default(DeviceSsidChecker.WirelessMode))
                {
                    WiFi.Mode = other.WiFi.Mode;
                }
                if (force || WiFi.AwcType == default(DeviceSsidChecker.AwcVersion))
                {
                    WiFi.AwcType = other.WiFi.AwcType;
                }
                WiFi.Is5GhzSupported = WiFi.Is5GhzSupported || other.WiFi.Is5GhzSupported;
                if (other.WiFi.Info != null && (force || WiFi.Info == null))
                {
                    WiFi.Info = other.WiFi.Info;
                }
            }

            if (other.Bluetooth != null && other.Bluetooth.DeviceId != Guid.Empty)
            {
                Bluetooth = Bluetooth ?? new BluetoothDiscoveryInfo();
                if (force || Bluetooth.DeviceId == Guid.Empty)
                {
                    Bluetooth.DeviceId = other.Bluetooth.DeviceId;
                }
            }

            if (other.SystemDevices != null)
            {
                SystemDevices = SystemDevices ?? new List<SystemDeviceInfo>();
                foreach (var queue in other.SystemDevices)
                {
                    if (!SystemDevices.Any(q => q.Name == queue.Name && q.PrinterPort == queue.PrinterPort))
                    {
                        SystemDevices.Add(new SystemDeviceInfo { Name = queue.Name, PrinterPort = queue.PrinterPort });
                    }
                }
            }
        }

        /// <summary>
        /// Two reports are of the same printer when their UUIDs match, else their serial numbers,
        /// else their network or USB addresses.
        /// </summary>
        public override bool Equals(object obj)
        {
            var other = obj as DiscoveredDevice;
            if (other == null)
            {
                return false;
            }
            if (ReferenceEquals(other, this))
            {
                return true;
            }
            if (!string.IsNullOrEmpty(Uuid) && !string.IsNullOrEmpty(other.Uuid))
            {
                return string.Equals(Uuid, other.Uuid, StringComparison.OrdinalIgnoreCase);
            }
            if (!string.IsNullOrEmpty(SerialNumber) && !string.IsNullOrEmpty(other.SerialNumber))
            {
                return string.Equals(SerialNumber, other.SerialNumber, StringComparison.OrdinalIgnoreCase);
            }
            if (!string.IsNullOrEmpty(Network?.IpAddress) && !string.IsNullOrEmpty(other.Network?.IpAddress))
            {
                return Network.IpAddress == other.Network.IpAddress;
            }
            if (!string.IsNullOrEmpty(Usb?.Address) && !string.IsNullOrEmpty(other.Usb?.Address))
            {
                return Usb.Address == other.Usb.Address;
            }
            return false;
        }

        /// <summary>
        /// Devices are matched on whichever id both sides have, so no single id can feed the hash.
        /// </summary>
        public override int GetHashCode()
        {
            return 0;
        }

        public override string ToString()
        {
            return $"{DisplayName ?? ModelName} ({Address})";
        }

        private static string Pick(string ours, string theirs, bool force)
        {
            if (string.IsNullOrEmpty(theirs))
            {
                return ours;
            }
            return force || string.IsNullOrEmpty(ours) ? theirs : ours;
        }

        private static bool IsIpv4(string address)
        {
            System.Net.IPAddress ip;
            return System.Net.IPAddress.TryParse(address, out ip) && ip.AddressFamily == AddressFamily.InterNetwork;
        }
    }
}
