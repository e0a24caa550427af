/*
 * Wraps the Instant Ink web service and a printers XML document for one signed-in user. Plan
 * prices and the dashboard address are fetched through the private GetAsync helper, which
 * reconfigures the shared HTTP provider before every request. GetAvailablePlans builds the offers
 * query string for the price lookup. GetCloudPrinterId and IsDeviceSubscribed both pass the
 * printers XML to ParsePrintersList. The remaining methods only build fixed web addresses from the
 * configured Instant Ink base address.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using System.Xml.Linq;
using IXVEVO.CoreVm;
using IXVEVO.ExtensionsVm.Conventions;
using IXVEVO.Jarvis.Logger;
using Newtonsoft.Json.Linq;
using IXVEVO.Jarvis.Http;
using IXVEVO.Jarvis.SysUtils;
using IXVEVO.Jarvis.Storage.Credentials;
using System.Threading;

namespace IXVEVO.HpConnected
{
	/// <summary>
	/// Network and parse errors are logged and turned into default results (0, null or false)
	/// rather than thrown to callers.
	/// </summary>
	public class HpcInstantInk : IHpcInstantInk
	{
		private readonly ILogHelper _logger;
		private readonly IHttpProvider _httpProvider;
		private readonly IHPSystemUtilities _hpSystemUtilities;

		public HpcInstantInk(IHttpProvider httpProvider, 
			IHPSystemUtilities hpSystemUtilities, 
			ILogHelper logger = null)
		{
			_httpProvider = httpProvider ?? throw new ArgumentNullException(nameof(_httpProvider));
			_hpSystemUtilities = hpSystemUtilities ?? throw new ArgumentNullException(nameof(_hpSystemUtilities));
			// The logger is optional, so every logging call uses the null-conditional operator.
			_logger = logger;
		}

		/// <summary>
		/// Returns the lowest priceCents over every plan of every offer, or 0 when there are no
		/// credentials, the request fails or the JSON cannot be read.
		/// </summary>
		public async Task<int> GetLeastCostPlanPriceInCents(string region=null, UserCredential user=null)
		{
			_logger?.LogEnter($"GetLeastCostPlanPriceInCents region = {region}");
			int minOffer = 0;

			// GetAvailablePlans returns null without a user; parsing null then throws, and the
			// catch leaves minOffer at 0.
			string availablePlans = await GetAvailablePlans(region, "consumer", user);
			try
			{
				var availableOffers = JObject.Parse(availablePlans);
				if (availableOffers != null)
				{
					// The JSONPath wildcard between offer[*] and plan[*] takes every child of each
					// offer, so plans under any property name are compared.
					minOffer = (int)availableOffers.SelectTokens("$.offerInfo.offer[*].*.plan[*].priceCents").Min();
				}
			}
			catch (Exception ex)
			{
				_logger?.LogException("GetLeastCostPlanPriceInCents : Exception parsing GetAvailablePlans", ex);
			}

			_logger?.LogExit($"GetLeastCostPlanPriceInCents minOffer = {minOffer}");
			return minOffer;
		}

		/// <summary>
		/// An auth pair that equals the default value, with null key and null value, counts as
		/// missing credentials.
		/// </summary>
		public async Task<string> GetInstantInkDashboard(KeyValuePair<string, string> auth)
		{
			_logger?.LogEnter($"GetInstantInkDashboard ");
			string dashboardUri = string.Empty;

			if (!auth.Equals(default(KeyValuePair<string, string>)))
			{
				// The app's short version string from the main bundle is appended to the client
				// id, giving a requester value such as clientid_1.2.
				var bundleVersion = Foundation.NSBundle.MainBundle.InfoDictionary["CFBundleShortVersionString"].ToString();
				string getDashboardUri = $"{CommonConventionsPerServer.Singleton.INSTANT_INK_BASE_URL}api/users/dashboard?requester={CommonConventionsPerServer.Singleton.HPC_CLIENT_ID}_{bundleVersion}";
				// The result is the raw response body; if the request fails it becomes null, not
				// the empty string.
				dashboardUri = await GetAsync(auth, getDashboardUri);
			}
			else
			{
				_logger?.LogError($"cannot GetInstantInkDashboard no credentials");
			}

			_logger?.LogExit($"GetInstantInkDashboard dashboardUri = {dashboardUri}");
			return dashboardUri;
		}

		/// <summary>
		/// Returns an empty string when either input is empty, and null when the XML is parsed but
		/// no matching ID is found.
		/// </summary>
		public string GetCloudPrinterId(string serialNumber, string printersList)
		{
			_logger?.LogEnter($"GetCloudPrinterId matching serialNumber = {serialNumber} from a list");
			string printerCloudId = string.Empty;

			if (!string.IsNullOrEmpty(serialNumber) &&
				!string.IsNullOrEmpty(printersList))
			{
				ParsePrintersList(printersList, serialNumber, out printerCloudId);		
			}
			_logger?.LogExit($"GetCloudPrinterId printerCloudId={printerCloudId}");
			return printerCloudId;
		}

		/// <summary>
		/// Besides returning the subscription flag, this writes any cloud ID it finds into
		/// currentDevice.PrinterCloudId.
		/// </summary>
		public bool IsDeviceSubscribed(SmartAppDeviceDataContract currentDevice, string printersList)
		{
			_logger?.LogEnter("IsDeviceSubscribed ");
			bool isSubscribed = false;

			if (currentDevice != null &&
				!string.IsNullOrEmpty(printersList) &&
				!string.IsNullOrEmpty(currentDevice.SerialNumber))
			{
				_logger?.LogInfo(LogLevel.Inform, $"IsDeviceSubscribed  matching currentDevice = {currentDevice.SerialNumber} from a list");
				isSubscribed = ParsePrintersList(printersList, currentDevice.SerialNumber, out var printerCloudId);

				// An existing PrinterCloudId is kept when the XML gives none, so an earlier value
				// is not wiped.
				if(!string.IsNullOrEmpty(printerCloudId))
				{
					currentDevice.PrinterCloudId = printerCloudId;
				}

				_logger?.LogInfo(LogLevel.Inform, $"IsDeviceSubscribed returns currentDevice.PrinterCloudId = {currentDevice.PrinterCloudId}");
			}
			else
			{
				_logger?.LogError($"cannot get IsDeviceSubscribed no serial number or empty printerslist");
			}

			_logger?.LogExit($"IsDeviceSubscribed is {isSubscribed}");
			return isSubscribed;
		}

		public string GetLearnMoreUri(string baseInstantInkUri, bool isPrompt, bool triggeredByInstantInkTile = true)
		{
			_logger?.LogEnter($"GetLearnMoreUri base = {baseInstantInkUri} coming from {(isPrompt ? "LOI Prompt" : "tile click")}");

			// A null or empty base falls back to the configured Instant Ink base address.
			if (string.IsNullOrEmpty(baseInstantInkUri))
			{
				baseInstantInkUri = CommonConventionsPerServer.Singleton.INSTANT_INK_BASE_URL;
			}

			string learnMoreUriMaxUrl;
			// isPrompt is checked first, so triggeredByInstantInkTile only decides between the
			// tile and menu links when this is not a prompt.
			if (isPrompt)
			{
				learnMoreUriMaxUrl = $"{baseInstantInkUri}?jumpid=in_r11549_win10suppliespopup_040116&loi=true";
			}
			else if (triggeredByInstantInkTile)
			{
				learnMoreUriMaxUrl = $"{baseInstantInkUri}?jumpID=in_r11549_ii2_winhpsmart_tile_062018";
			}
			else
			{
				learnMoreUriMaxUrl = $"{baseInstantInkUri}?jumpID=in_r11549_ii2_winhpsmart_menu_062018";
			}

			_logger?.LogExit($"GetLearnMoreUri returns {learnMoreUriMaxUrl}");
			return learnMoreUriMaxUrl;
		}

		public string GetEnrollmentWebpageUri(string baseInstantInkUri)
		{
			_logger?.LogEnter($"GetEnrollmentWebpageUri base = {baseInstantInkUri}");

			if (string.IsNullOrEmpty(baseInstantInkUri))
			{
				baseInstantInkUri = CommonConventionsPerServer.Singleton.INSTANT_INK_BASE_URL;
			}

			var learnMoreUriMaxUrl = $"{baseInstantInkUri}?jumpID=in_r11549_hpc_ii2_Win8tile_100914";

			_logger?.LogExit($"GetEnrollmentWebpageUri returns {learnMoreUriMaxUrl}");
			return learnMoreUriMaxUrl;
		}

		public string GetDisclaimersUri()
		{
			return "http://www.ink-plans.example/disclaimers";
		}

		public string GetPromotionUri(bool isPromotion)
		{
			_logger?.LogEnter($"GetLearnMoreUri base = {CommonConventionsPerServer.Singleton.INSTANT_INK_BASE_URL} coming from {(isPromotion ? "Promo popup" : "supply details link click")}");

			if(isPromotion)
			{
				return $"{CommonConventionsPerServer.Singleton.INSTANT_INK_BASE_URL}?jumpid=in_r11549_win10suppliespopup_040116&loi=true";
			}
			else
			{
				return $"{CommonConventionsPerServer.Singleton.INSTANT_INK_BASE_URL}?jumpid=in_r11549_win10suppliespermanentlink_040116&loi=true";
			}
		}

		/// <summary>
		/// Sets protocol, port, a 30-second timeout and the auth header on the injected provider
		/// before every call, because that provider is shared state. It returns the body as text,
		/// or null on a non-success status, a missing response or body, or any exception.
		/// </summary>
		private async Task<string> GetAsync(KeyValuePair<string, string> authorization, string uriString, bool isXml = false)
		{
			string returnStringValue = null;
			_logger?.LogEnter($"GetAsync {uriString}");
			var uri = new Uri(uriString);
			_httpProvider.InitializeProtocolCapability(uri, true);
			_httpProvider.Port = 80;
			_httpProvider.Timeout = new TimeSpan(0, 0, 30);
			_httpProvider.ExpectContinueHeader = false;

			// With an empty key the header is left unchanged, so a header from an earlier call may
			// still be in place.
			if (!string.IsNullOrEmpty(authorization.Key))
			{
				_httpProvider.AuthorizationHeader = authorization;
			}

			// Any leftover ContentType default header is removed so it does not go out with this
			// GET.
			if(_httpProvider.DefaultRequestHeaders.ContainsKey("ContentType"))
			{
				_httpProvider.DefaultRequestHeaders.Remove("ContentType");
			}
			try
			{
				using (var response = await _httpProvider.GetAsync(uri, CancellationToken.None))
				{
					if (response != null)
					{
						// Throws if the server returned a non-success status
						response.EnsureSuccessStatusCode();
						_logger?.LogInfo(LogLevel.Inform, "GetAsync:GetAsync():  success ");

						if (response.Content != null)
						{
							returnStringValue = await response.Content.ReadAsStringAsync();
						}
					}
				}
			}
			catch (Exception ex2)
			{
				_logger?.LogException($"GetAsync not successful", ex2);
			}
			_logger?.LogExit($"GetAsync {returnStringValue}");
			return returnStringValue;
		}

		/// <summary>
		/// Adds each query parameter with ? or &amp;. For example, region GB and type consumer give
		/// base/api/offers?region=UK&amp;type=consumer&amp;default=true.
		/// </summary>
		private async Task<string> GetAvailablePlans(string region = null, string planType = null, UserCredential user=null)
		{
			if (user != null)
			{
				string availablePlansUri = $"{CommonConventionsPerServer.Singleton.INSTANT_INK_BASE_URL}api/offers";

				if (!String.IsNullOrEmpty(region))
				{
					// The service is addressed with UK instead of the GB code.
					if (region == "GB")
					{
						region = "UK";
					}
					availablePlansUri = $"{availablePlansUri}?region={region}";
				}

				if (!String.IsNullOrEmpty(planType))
				{
					availablePlansUri = $"{availablePlansUri}{(availablePlansUri.Contains("?") ? "&" : "?")}type={planType}";
				}

				availablePlansUri = availablePlansUri + (availablePlansUri.Contains("?") ? "&" : "?") + "default=true";

				// The user credential's Value is sent as a Bearer token.
				return await GetAsync(new KeyValuePair<string, string>("Bearer", user.Value), availablePlansUri);
			}
			else
			{
				_logger?.LogError("GetAvailablePlans no credentials");
			}

			return null;
		}

		/// <summary>
		/// Finds the Printer elements whose PrinterSerialNumber equals the serial exactly. It takes
		/// the first PrinterId under them as the cloud ID and reads the first InkSubscriptionV2 as
		/// the flag. XML without a default namespace is skipped and yields false.
		/// </summary>
		private bool ParsePrintersList(string printersList, string serialNumber, out string printerCloudId)	
		{
			bool isSubscribed = false;
			printerCloudId = null;

			if(!string.IsNullOrEmpty(printersList) &&
			   !string.IsNullOrEmpty(serialNumber))
			{
				try
				{
					XElement xmlRoot = XElement.Parse(printersList);

					XNamespace ns = xmlRoot.GetDefaultNamespace();
					if (!string.IsNullOrEmpty(ns.ToString()))
					{
						// A Printer element without a PrinterSerialNumber child throws here, and
						// the catch returns false.
						var item = xmlRoot.Descendants(ns + "Printer")
							.Where(printers => printers.Element(ns + "PrinterSerialNumber").Value.Equals(serialNumber))
							.ToList();

						List<string> ids = item.Descendants(ns + "PrinterId").Select(id => id.Value).ToList();

						// First() throws when no printer matched; the catch then returns false
						// with printerCloudId still null.
						if (ids != null && !string.IsNullOrEmpty(ids.First()))
						{
							printerCloudId = ids.First();
						}

						// If a PrinterId was found but no InkSubscriptionV2 exists, First() throws
						// after printerCloudId is set, so callers get the ID together with false.
						var value = item.Descendants(ns + "InkSubscriptionV2").Select(config => config.Value)
							.First();
						// Both sides are lower-cased, so True, TRUE and true all count as
						// subscribed.
						if (string.Compare(value.ToLowerInvariant(), bool.TrueString.ToLowerInvariant(),
								StringComparison.Ordinal) == 0)
						{
							isSubscribed = true;
						}
					}
				}
				catch (Exception ex)
				{
					_logger?.LogException($"Exception occurs in ParsePrintersList", ex);
				}
			}
			else
			{
				_logger?.LogError("ParsePrintersList empty printers list or serial number");
			}
			return isSubscribed;
		}
	}
}
