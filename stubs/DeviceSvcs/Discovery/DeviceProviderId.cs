// Stand-in for the printer protocol stack (IXVEVO.Jarvis.DeviceSvcs / Discovery): the ids of the discovery providers.
using System;

namespace IXVEVO.Jarvis.Discovery
{
    public static class DeviceProviderId
    {
        /// <summary>
        /// Printers announced on the network by Bonjour (mDNS).
        /// </summary>
        public static readonly Guid Bonjour = new Guid("6f1d2a10-0b1e-4c55-9a01-000000000001");

        /// <summary>
        /// Printers answering Web Services for Devices probes on the network.
        /// </summary>
        public static readonly Guid Wsd = new Guid("6f1d2a10-0b1e-4c55-9a01-000000000002");

        /// <summary>
        /// Printers attached by USB.
        /// </summary>
        public static readonly Guid Usb = new Guid("6f1d2a10-0b1e-4c55-9a01-000000000003");

        /// <summary>
        /// USB printers that speak IPP over USB.
        /// </summary>
        public static readonly Guid IppUsb = new Guid("6f1d2a10-0b1e-4c55-9a01-000000000004");

        /// <summary>
        /// Printers this computer already has a print queue for.
        /// </summary>
        public static readonly Guid Associated = new Guid("6f1d2a10-0b1e-4c55-9a01-000000000005");

        /// <summary>
        /// Printers in setup mode, seen as a Wi-Fi access point of their own.
        /// </summary>
        public static readonly Guid WiFiAP = new Guid("6f1d2a10-0b1e-4c55-9a01-000000000006");

        /// <summary>
        /// Printers in setup mode, seen by their Bluetooth LE beacon.
        /// </summary>
        public static readonly Guid BluetoothLe = new Guid("6f1d2a10-0b1e-4c55-9a01-000000000007");

        /// <summary>
        /// A printer the user entered by address.
        /// </summary>
        public static readonly Guid Manual = new Guid("6f1d2a10-0b1e-4c55-9a01-000000000008");
    }
}
