/*
 * Decides whether a site's cookie banner still needs handling and, if so, writes consent cookies
 * for that site through the cookie manager from sysUtils. CheckAndUpdateCookieBanner reads the
 * cookies stored for the URI's scheme and host, and returns early if an unexpired
 * OptanonAlertBoxClosed cookie is present. Otherwise it asks ReadPeptoOptInSetting for the
 * AppUsageDataOptin setting and, when that setting exists, builds an OptanonConsent cookie from
 * it. It then writes an OptanonAlertBoxClosed cookie, each written cookie lasting one day, and
 * logs the stored cookies again.
 */
using System;
using System.Net.Http;
using System.Net;
using System.Threading.Tasks;
using System.Linq;
using IXVEVO.Jarvis.SysUtils;
using IXVEVO.Jarvis.Storage;
using IXVEVO.Jarvis.Logger;
using IXVEVO.Jarvis.Auth;
using IXVEVO.Jarvis.DeviceSvcs;
using IXVEVO.Jarvis.Discovery;
using IXVEVO.Jarvis.Definitions;

namespace IXVEVO.CoreVm
{
	public class Utilities
	{
		/// <summary>
		/// Chaecks if cookie banner popup needs to be shown , if true prepares and updtate the new cookies
		/// </summary>
		public static async Task CheckAndUpdateCookieBanner(string uri, IHPSystemUtilities sysUtils, IAppSettings appSettings, ILogHelper logger)
		{
            logger?.LogEnter("URI = " + uri);
			if (null != sysUtils)
			{
				// Stays a blank cookie unless no OptanonAlertBoxClosed cookie exists and an
				// OptanonConsent cookie does, in which case that cookie is reused and keeps its
				// own Domain and Path.
				HpCookie updatedCookie = new HpCookie();
				var cookieMgr = sysUtils.GetCookieMgr(logger);
				if (null != cookieMgr)
				{
					var weburi = new Uri(uri);
					var cookieUri = weburi.Scheme + "://" + weburi.Host;
					var cookies = cookieMgr.GetCookies(cookieUri);
					if (null != cookies && cookies.Count > 0)
                    {
                        logger?.LogInfo(LogLevel.INFORMATION, $"Existing cookies count {cookies.Count}");

                        foreach (var c in cookies)
                        {
                            logger?.LogInfo(LogLevel.INFORMATION, $"{c.Name} - {c.Domain} - {c.Expiry} ");
                        }

                        var optAlertbox = cookies.Where((HpCookie cookie) => { return cookie != null && cookie.Name == "OptanonAlertBoxClosed"; });
						if (null != optAlertbox && optAlertbox.Any())
						{
							var expiresOn = optAlertbox.First().Expiry;
							// The expiry is compared with local time, and an expired alert cookie
							// falls through to rewriting. Because the else branch is then skipped,
							// the consent cookie is rebuilt from a blank cookie rather than the
							// stored one.
							if ( expiresOn > DateTime.Now)
							{
								logger?.LogInfo (LogLevel.INFORMATION, $"Cookie popup is closed {(optAlertbox.First().ToString())} expires:{optAlertbox.First().Expiry} Now:{DateTime.Now}");
								return;
							}
						}
                        else
                        {
							var optConsentbox = cookies.Where((HpCookie cookie) => { return cookie != null && cookie.Name == "OptanonConsent"; });
							if (null != optConsentbox && optConsentbox.Any())
							{
								logger?.LogInfo(LogLevel.INFORMATION, $"Cookie consent {(optConsentbox.First().ToString())} expires:{optConsentbox.First().Expiry} Now:{DateTime.Now}");
								updatedCookie = optConsentbox.First();
							}
						}
                    }
                    else
                    {
                        logger?.LogInfo(LogLevel.INFORMATION, "No Existing Cookies found");
                    }
                    var success = false;


					/// OptanonConsent
					var peptostatus = await ReadPeptoOptInSetting(appSettings, logger);
					// Null when appSettings is null or the lookup fails, so no consent cookie is
					// written, but the alert-box cookie below is still written.
					if ( null != peptostatus )
					{
						updatedCookie.Name = "OptanonConsent";
						if (string.IsNullOrEmpty(updatedCookie.Domain))
						{
							updatedCookie.Domain = weburi?.Host;
						}

						if (string.IsNullOrEmpty(updatedCookie.Path))
						{
							updatedCookie.Path = "/";
						}
						// A one-day lifetime means a later call made after expiry rewrites both
						// cookies again.
						updatedCookie.Expiry = DateTime.Now.AddDays(1);



						//Construct consent value from App Settings 
						string settings_optOut = null;
						// Boolean.TrueString is "True" and the comparison is ordinal, so only that
						// exact text selects value 1 for group 2. Any other text, including
						// "true", selects 0.
						if (Boolean.TrueString == peptostatus.SettingValue)
						{// group:true  , group 2: true  
							settings_optOut = "1:1,2:1,4:0,3:0";
						}
						else
						{// group:false  , group 2: false  
							settings_optOut = "1:1,2:0,4:0,3:0"; ;
						}
						// WebUtility.UrlEncode turns "1:1,2:1,4:0,3:0" into
						// "1%3A1%2C2%3A1%2C4%3A0%2C3%3A0", giving
						// "groups=1%3A1%2C2%3A1%2C4%3A0%2C3%3A0".
						updatedCookie.Value = $"groups={WebUtility.UrlEncode(settings_optOut)}"; ;

						success = cookieMgr.UpdateCookie(cookieUri, updatedCookie);
                        logger?.LogInfo (LogLevel.INFORMATION, $"UpdateCookie {(updatedCookie.ToString())} expires:{updatedCookie.Expiry} returned:{success} Now:{DateTime.Now}");
					}

					/// OptanonAlertBoxClosed
					var optAlertBox = new HpCookie ();
					optAlertBox.Name = "OptanonAlertBoxClosed";
					if (string.IsNullOrEmpty(optAlertBox.Domain))
					{
						optAlertBox.Domain = weburi?.Host;
					}

					if (string.IsNullOrEmpty(optAlertBox.Path))
					{
						optAlertBox.Path = "/";
					}
					optAlertBox.Expiry = DateTime.Now.AddDays(1);
                    
					// This overwrites the consent write's result, and the value is only logged,
					// never returned.
					success = cookieMgr.UpdateCookie(cookieUri, optAlertBox);
					logger?.LogInfo(LogLevel.INFORMATION, $"UpdateCookie {(optAlertBox.ToString())} expires:{optAlertBox.Expiry} returned:{success} Now:{DateTime.Now}");

					logger?.LogInfo(LogLevel.INFORMATION, "Checking updated cookies");
					// The cookies are read again only so the stored result can be logged.
					cookies = cookieMgr.GetCookies(cookieUri);
					if (null != cookies && cookies.Count > 0)
					{
						logger?.LogInfo(LogLevel.INFORMATION, $"After setting : cookies count = {cookies.Count}");
						foreach (var c in cookies)
						{
							logger?.LogInfo(LogLevel.INFORMATION, $"{c.Name} - {c.Domain} - {c.Expiry} ");
						}
					}
					else
					{
						logger?.LogInfo(LogLevel.INFORMATION, "After setting : No Cookies found");
					}
				}
			}

            logger?.LogExit("");
		}

		/// <summary>
		/// Returns the AppUsageDataOptin setting read from HPSmartSettings.xml, or null when
		/// appSettings is null or the lookup returns nothing. An error is logged in both null
		/// cases.
		/// </summary>
		public async static Task<Setting> ReadPeptoOptInSetting( IAppSettings appSettings, ILogHelper logger)
		{
			logger?.LogEnter("");

			if (null != appSettings)
			{
				logger?.LogInfo(LogLevel.INFORMATION, $"GetAppSetting AppUsageDataOptin ");


				//Bypassing app settings for Pepto Topaz experiments
				string fileName = "HPPrinterControlSettings.xml";
				fileName = "HPSmartSettings.xml";

				var optInVal = await appSettings.GetAppSetting(fileName, "AppUsageDataOptin");

				if (null == optInVal)
				{
					logger?.LogError($"Failed to get app settings for AppUsageDataOptin from {fileName}");
				}

				logger?.LogExit("ret " + optInVal?.SettingValue);

				return optInVal;
			}
			else
			{
				logger?.LogError($"Failed _appSettings is null");
				logger?.LogExit("ret null");

				return null;
			}



		}


	}

}
