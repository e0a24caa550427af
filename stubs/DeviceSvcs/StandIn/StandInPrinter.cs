// Stand-in for the printer protocol stack (IXVEVO.Jarvis.DeviceSvcs / Discovery): one stand-in printer and its current state, read from Printers.json.
using System.Collections.Generic;
using IXVEVO.Jarvis.DeviceSvcs.Definitions;
using IXVEVO.Jarvis.Discovery;

namespace IXVEVO.Jarvis.DeviceSvcs.StandIn
{
    public partial class StandInPrinter
    {
        public StandInPrinter()
        {
            SystemDevices = new List<SystemDeviceInfo>();
            Alerts = new List<StandInAlert>();
            Supplies = new List<SupplyData>();
            ProductSettings = new Dictionary<string, string>();
            EventLog = new List<string>();
        }

        public string Manufacturer { get; set; }

        public string ModelName { get; set; }

        public string ModelSeriesName { get; set; }

        public string SerialNumber { get; set; }

        public string ProductNumber { get; set; }

        public string Uuid { get; set; }

        /// <summary>
        /// "Inkjet" or "Laser".
        /// </summary>
        public string Technology { get; set; }

        /// <summary>
        /// Powered on and reachable over its connections.
        /// </summary>
        public bool Online { get; set; }

        /// <summary>
        /// Null for a printer that is not on the network.
        /// </summary>
        public StandInNetworkConnection Network { get; set; }

        /// <summary>
        /// Null for a printer that is not attached by USB.
        /// </summary>
        public StandInUsbConnection Usb { get; set; }

        /// <summary>
        /// Null for a printer that is not in setup mode.
        /// </summary>
        public StandInWifiSetup WiFi { get; set; }

        /// <summary>
        /// The print queues this computer has for the printer.
        /// </summary>
        public List<SystemDeviceInfo> SystemDevices { get; set; }

        /// <summary>
        /// The state the printer reports while online.
        /// </summary>
        public StatusType Status { get; set; }

        public List<StandInAlert> Alerts { get; set; }

        public List<SupplyData> Supplies { get; set; }

        public bool ScanSupported { get; set; }

        public bool CaptureAppSupported { get; set; }

        public bool IppSupported { get; set; }

        /// <summary>
        /// Whether the printer can give an anonymous copy of its configuration.
        /// </summary>
        public bool PrivacySupported { get; set; }

        public UserConsentEnum UsageDataConsent { get; set; }

        /// <summary>
        /// Pages printed over the printer's life.
        /// </summary>
        public int PageCount { get; set; }

        /// <summary>
        /// The printer's own settings (AssetNumber, CompanyName, FriendlyName, ...).
        /// </summary>
        public Dictionary<string, string> ProductSettings { get; set; }

        /// <summary>
        /// What happened on the printer, oldest first.
        /// </summary>
        public List<string> EventLog { get; set; }

        public override string ToString()
        {
            return $"{ModelName} ({SerialNumber})";
        }
    }
}
