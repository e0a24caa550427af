/*
 * Gives access to system information, Wi-Fi, the launcher, crypto and cookie helpers, battery and
 * camera checks, and contact picking.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using IXVEVO.Jarvis.Logger;

namespace IXVEVO.Jarvis.SysUtils
{
    /// <summary>
    /// The platform's services, in one place.
    /// </summary>
    public interface IHPSystemUtilities
    {
        ISystemInfo SystemInfo { get; }

        IWifiAdapter WifiAdapter { get; }

        IHPLauncher Launcher { get; }

        /// <summary>
        /// The crypto and cookie helpers are fetched per call with a logger, not held as
        /// properties.
        /// </summary>
        ICryptoUtils GetCryptoUtils(ILogHelper logger);

        IHpCookieManager GetCookieMgr(ILogHelper logger);

        Task<bool> IsBatteryOnSystemAsync();

        Task<bool> IsCameraAvailable();

        Task<bool> IsCameraEnabled();

        Task<ContactInfo> PickContact(IEnumerable<ContactInfoType> types = null);
    }
}
