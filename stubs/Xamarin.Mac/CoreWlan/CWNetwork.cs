// Stand-in for macOS CoreWlan: a Wi-Fi network seen in a scan, one access point (BSSID) on one channel.
using System;
using Foundation;

namespace CoreWlan
{
    public class CWNetwork : NSObject
    {
        internal CWNetwork(string ssid, string bssid, bool ibss, CWChannel wlanChannel, nint rssiValue, CWSecurity security)
        {
            Ssid = ssid;
            Bssid = bssid;
            Ibss = ibss;
            WlanChannel = wlanChannel;
            RssiValue = rssiValue;
            Security = security;
        }

        public string Ssid { get; }

        public string Bssid { get; }

        /// <summary>True for an ad hoc (computer-to-computer) network.</summary>
        public bool Ibss { get; }

        public CWChannel WlanChannel { get; }

        /// <summary>The signal strength in dBm.</summary>
        public nint RssiValue { get; }

        /// <summary>The security, as its CWSecurity number.</summary>
        public NSNumber SecurityMode => new NSNumber((long)Security);

        internal CWSecurity Security { get; }
    }
}
