/*
 * Lazily creates and caches one instance each of the system info, Wi-Fi adapter, launcher, crypto
 * and cookie helpers. Caching is a plain null check with no locking. A static helper tests whether
 * an SSID matches a setup-network pattern.
 */
using System;
using IXVEVO.Jarvis.Logger;

namespace IXVEVO.Jarvis.SysUtils
{
	public class HPSystemUtilities_Base
	{
		private ISystemInfo _systemInfo;
		private IWifiAdapter _adapter;
		private IHPLauncher _launcher;
		private ICryptoUtils _cryptoUtils;
		private IHpCookieManager _cookieManager;

		public HPSystemUtilities_Base()
		{ }

		public ISystemInfo SystemInfo => _systemInfo ?? (_systemInfo = new SystemInfo());
		public IWifiAdapter WifiAdapter => _adapter ?? (_adapter = new WifiAdapter());
		public IHPLauncher Launcher => _launcher ?? (_launcher = new HPLauncher());

		/// <summary>
		/// The logger is used only on the first call; later calls return the cached instance built
		/// with the first logger.
		/// </summary>
		public ICryptoUtils GetCryptoUtils(ILogHelper logger) =>_cryptoUtils ?? (_cryptoUtils = new CryptoUtils(logger));

		public IHpCookieManager GetCookieMgr(ILogHelper logger) => _cookieManager ?? (_cookieManager = new HpCookieManager(logger));

		public static bool IsBeaconNetwork(string ssid)
		{
			// The pattern is unanchored and matches "hp", any one character, "setup", then four
			// more characters anywhere in the name. For example, "HP-Setup-1234" matches, but
			// "hp-setup" alone does not.
			System.Text.RegularExpressions.Regex rxBeacon = new System.Text.RegularExpressions.Regex("hp.setup....", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
			// A null ssid throws NullReferenceException here.
			var ssid_lower = ssid.ToLower();

			if (rxBeacon.IsMatch(ssid_lower))
				return true;
			return false;
		}
	}
}
