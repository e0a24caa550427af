/*
 * Answers questions about the OS, screen, app bundle, region, processor and network. The
 * SystemInfo instance forwards OS version, display size, app version and app name to
 * SystemInfoStatic. It answers region, processor, connectivity and platform itself.
 * SystemInfoStatic reads NSProcessInfo, the main screen and the main bundle's Info.plist keys. Its
 * connectivity probe uses WifiAdapter, trying Wi-Fi interfaces before Ethernet. The instance
 * GetNetworkConnectivityType returns eUnknown without calling that probe.
 */
using System;
using System.Threading.Tasks;
using AppKit;
using CoreGraphics;
using CoreWlan;
using Foundation;

namespace IXVEVO.Jarvis.SysUtils
{
    public class SystemInfo : SystemInfo_Base, ISystemInfo
    {
        public async Task<string> GetOsVersion()
        {
            return await SystemInfoStatic.GetOsVersion();
        }

        public DisplaySize GetDisplaySize()
        {
            return SystemInfoStatic.GetDisplaySize();
        }

        /// <summary>
        /// The default here is true while the static method defaults to false; the string the
        /// static method builds does not use the flag.
        /// </summary>
        public string GetAppVersion(bool isFourPart = true)
        {
            return SystemInfoStatic.GetAppVersion(isFourPart);
        }

        public string GetAppName()
        {
            return SystemInfoStatic.GetAppName();
        }

        public string GetCurrentRegion()
        {
            // CountryCode can be null for some locales; an empty region is returned then.
            return NSLocale.CurrentLocale.CountryCode?.ToUpper() ?? string.Empty;
        }

        public Processor GetProcessorArchitecture()
        {
            var retVal = Processor.Unknown;

            // On a Unix platform ID the choice rests only on the OS being 64-bit. Any other
            // platform ID leaves Unknown.
            if (Environment.OSVersion.Platform == PlatformID.Unix)
            {
                if (Environment.Is64BitOperatingSystem)
                {
                    retVal = Processor.X64;
                }
                else
                {
                    retVal = Processor.X86;
                }
            }

            return retVal;
        }

        public ConnectivityType GetNetworkConnectivityType()
        {
            return ConnectivityType.eUnknown;
        }

        public HP_Platform GetPlatform()
        {
            return HP_Platform.OSX;
        }

    }

    public static class SystemInfoStatic
    {
        public static async Task<string> GetOsVersion()
        {
            await Task.Delay(0);

            return NSProcessInfo.ProcessInfo.OperatingSystemVersion.ToString();
        }

        public static DisplaySize GetDisplaySize()
        {
            // When there is no main screen, width and height keep DisplaySize's defaults.
            var retVal = new DisplaySize();

            var screen = NSScreen.MainScreen;
            if (screen != null)
            {
                var displaySize = screen.Frame.Size;

                // Frame sizes are in points, not pixels, and the cast truncates, so 1440.0 gives
                // 1440.
                retVal.Width = (int)displaySize.Width;
                retVal.Height = (int)displaySize.Height;
            }

            return retVal;
        }

        public static string GetAppVersion(bool isFourPart = false)
        {
            string nameFromBundle = GetAppName();
            string versionFromBundle = GetAppMarketingVersion();
            string buildFromBundle = GetAppBuildNumber();

            // With bundle name "App", version "2.1" and build "45", the result is "App.2.1.45".
            return $"{nameFromBundle}.{versionFromBundle}.{buildFromBundle}";
        }

        public static string GetAppVersionForDisplay()
        {
            string versionFromBundle = GetAppMarketingVersion();
            string buildFromBundle = GetAppBuildNumber();

            // The same bundle values give "2.1 (45)".
            return $"{versionFromBundle} ({buildFromBundle})";
        }

        public static string GetAppCopyrightString()
        {
            return NSBundle.MainBundle.InfoDictionary["NSHumanReadableCopyright"].ToString();
        }

        public static string GetAppName()
        {
            return NSBundle.MainBundle.InfoDictionary["CFBundleName"].ToString();
        }

        private static string GetAppMarketingVersion()
        {
            return NSBundle.MainBundle.InfoDictionary["CFBundleShortVersionString"].ToString();
        }

        private static string GetAppBuildNumber()
        {
            return NSBundle.MainBundle.InfoDictionary["CFBundleVersion"].ToString();
        }

        public static ConnectivityType GetNetworkConnectivityType()
        {
            var retVal = ConnectivityType.eUnknown;
            WifiAdapter wifiAdapterInfo = new WifiAdapter();

            var wifiInterfaces = wifiAdapterInfo.GetWifiInterfaces();
            if (wifiInterfaces != null)
            {
                foreach (var wifiInterface in wifiInterfaces)
                {
                    // A Wi-Fi interface counts only if it is powered, attached and has a non-empty
                    // SSID, and the first such interface ends the search.
                    if ((wifiInterface.PowerOn) && (wifiInterface.DeviceAttached) && (!String.IsNullOrEmpty(wifiInterface.Ssid)))
                    {
                        retVal = ConnectivityType.eWireless;
                        break;
                    }
                }
            }

            // Ethernet is checked only when no Wi-Fi interface qualified, and any non-null
            // connection info counts as wired.
            if ((retVal == ConnectivityType.eUnknown) && (wifiAdapterInfo.GetEthernetConnectionInfo() != null))
            {
                // Couldn't find wireless, try wired
                retVal = ConnectivityType.eEthernet;
            }

            return retVal;
        }
    }
}
