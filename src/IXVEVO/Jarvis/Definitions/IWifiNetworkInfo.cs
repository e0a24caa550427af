/*
 * A scanned Wi-Fi network's identifiers, radio details, signal and security, all settable.
 */
namespace IXVEVO.Jarvis.Definitions
{
    /// <summary>
    /// A Wi-Fi network seen by a scan.
    /// </summary>
    public interface IWifiNetworkInfo
    {
        string SSID { get; set; }

        string BSSID { get; set; }

        WifiCommunicationMode CommunicationMode { get; set; }

        /// <summary>
        /// Channel number, held as an unsigned long.
        /// </summary>
        ulong Channel { get; set; }

        WifiSignalStrength SignalStrength { get; set; }

        /// <summary>
        /// Raw signal level in dBm, beside the banded SignalStrength above.
        /// </summary>
        int DbmSignalStrength { get; set; }

        WifiCompatibility Compatibility { get; set; }

        WifiEncryptionType EncryptionType { get; set; }

        bool Is5GhzSupported { get; set; }

        bool IsCurrentWifiNetwork { get; set; }

        bool IsDualBandNetwork { get; set; }
    }
}
