// Stand-in for the printer protocol stack (IXVEVO.Jarvis.DeviceSvcs / Discovery): the Bluetooth LE provider, which hears the beacons of printers in setup mode.
using System.Threading.Tasks;

namespace IXVEVO.Jarvis.Discovery.Ble
{
    public interface IBleProvider : IDiscoveryProvider
    {
        /// <summary>
        /// Beacons not named by the printer are left out.
        /// </summary>
        bool IgnoreUnnamed { get; set; }

        /// <summary>
        /// Whether beacons of printers that are not in Wi-Fi setup are reported.
        /// </summary>
        bool IncludeNonWifiSetup { get; set; }

        Task<bool> IsSupported();

        /// <summary>
        /// Beacons weaker than this signal strength (dBm) are left out, unless they come from a
        /// preferred BSSID.
        /// </summary>
        void SetRssiLimit(int rssiLimit);

        void AddPreferredBssid(string bssid);

        /// <summary>
        /// Stops listening to the beacons.
        /// </summary>
        void Shutdown();
    }
}
