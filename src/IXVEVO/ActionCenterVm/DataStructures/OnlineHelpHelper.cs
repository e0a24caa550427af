namespace IXVEVO.ActionCenterVm.DataStructures
{
	using System;
	using System.Threading.Tasks;
	using System.Collections.Generic;
	using System.Globalization;

	using IXVEVO.CoreVm;
	using IXVEVO.ExtensionsVm.Abstractions;
	using IXVEVO.Jarvis.Logger;
	using IXVEVO.Jarvis.SysUtils;
	using IXVEVO.Jarvis.DeviceSvcs.Definitions;
	using IXVEVO.Jarvis.DeviceSvcs;
	using IXVEVO.Jarvis.Storage;
	using IXVEVO.ExtensionsVm.Conventions;


    /// <summary>
    /// Convenience class for managing online help links for ActionCenter and Diagnostic alerts.
    /// Contains some legacy copied from Chimera and IXVEVO SMART for backwards compatibility.
    /// </summary>
    public class OnlineHelpHelper
	{
		/// <summary>
		/// define online help information for each possible IORef/StatusType type
		/// </summary>
		public class OnlineHelpRec
		{
			/// <summary>
			/// The issue type defaults to empty for records that go straight to SFS.
			/// </summary>
			public OnlineHelpRec(OnlineSupportLinkType primaryLinkType, OnlineSupportLinkType secondaryLinkType, string issueType = "")
			{
				PrimaryLinkType = primaryLinkType;
				SecondaryLinkType = secondaryLinkType;
				IssueType = issueType;
			}


			public OnlineSupportLinkType PrimaryLinkType;	// indicates type 
			public OnlineSupportLinkType SecondaryLinkType; // indicates type 
			public string IssueType;		// support topic

			// list of allowed supported Language Codes
			public static List<string> SupportedLanguageCodes = new List<string>() {
				"de",
				"en",
				"es",
				"fr",
				"ja",
				"nl",
				"pt",
				"zh-hans"
				};
		};

		/// <summary>
		/// This dictionary provides a list of predefined default help topics for each enum type,
		/// and whether it should go to chatbot or status-based url.
		/// </summary>
		static Dictionary<StatusType, OnlineHelpRec> OnlineHelpXRef = new Dictionary<StatusType, OnlineHelpRec>()
		{
			// "Carriage error" 
			{StatusType.STATE_SHELL_JAM_CARRIAGE_ERROR,               	new OnlineHelpRec(OnlineSupportLinkType.ChatBot, OnlineSupportLinkType.SFS, "Carriage Jam") },

			// "Cartridge Failure"
			{StatusType.STATE_SHELL_CARTRIDGE_FAILURE, 					new OnlineHelpRec(OnlineSupportLinkType.ChatBot, OnlineSupportLinkType.SFS, "Cartridge Failure") },

			// "Low on ink"
			{StatusType.STATE_SHELL_LOW_INK, 							new OnlineHelpRec(OnlineSupportLinkType.ChatBot, OnlineSupportLinkType.SFS,"Low on Ink") },
			{StatusType.STATE_SHELL_CARTRIDGE_CHANGED, 					new OnlineHelpRec(OnlineSupportLinkType.ChatBot, OnlineSupportLinkType.SFS,"Low on Ink") },

			// "Missing cartridge"
			{StatusType.STATE_SHELL_CARTRIDGE_MISSING, 					new OnlineHelpRec(OnlineSupportLinkType.ChatBot, OnlineSupportLinkType.SFS,"Cartridge Missing") },

			// "Incompatible cartridge"
			{StatusType.STATE_SHELL_CLEANOUT_NEEDED, 					new OnlineHelpRec(OnlineSupportLinkType.ChatBot, OnlineSupportLinkType.SFS,"Incompatible Consumable") },

			// "Paper jam"
			{StatusType.STATE_SHELL_JAM, 								new OnlineHelpRec(OnlineSupportLinkType.ChatBot, OnlineSupportLinkType.SFS,"Paper Jam") },

			// "Paper mismatch errors"
			{StatusType.STATE_SHELL_MEDIA_SIZE_MISMATCH, 				new OnlineHelpRec(OnlineSupportLinkType.ChatBot, OnlineSupportLinkType.SFS,"Paper Mismatch") },
			{StatusType.STATE_SHELL_MEDIA_TYPE_MISMATCH, 				new OnlineHelpRec(OnlineSupportLinkType.ChatBot, OnlineSupportLinkType.SFS,"Paper Mismatch") },
			{StatusType.STATE_SHELL_MEDIA_SIZE_AND_TYPE_MISMATCH, 		new OnlineHelpRec(OnlineSupportLinkType.ChatBot, OnlineSupportLinkType.SFS,"Paper Mismatch") },

			// "ADF jam"
			{StatusType.STATE_SHELL_SCANNER_JAM, 						new OnlineHelpRec(OnlineSupportLinkType.ChatBot, OnlineSupportLinkType.SFS,"ADF Jam") },

			// non-chatbot, go straight to SFS
			{StatusType.STATE_EVENT_CALIBRATION_REQUIRED,				new OnlineHelpRec(OnlineSupportLinkType.SFS, OnlineSupportLinkType.SFS) },
			{StatusType.STATE_SHELL_NEEDS_CALIBRATION_PAGE,				new OnlineHelpRec(OnlineSupportLinkType.SFS, OnlineSupportLinkType.SFS) },
			{StatusType.STATUS_ATTENTION,								new OnlineHelpRec(OnlineSupportLinkType.SFS, OnlineSupportLinkType.SFS) },
			{StatusType.STATE_SHELL_SCANNER_DOC_EXPECTED, 				new OnlineHelpRec(OnlineSupportLinkType.SFS, OnlineSupportLinkType.SFS) },
			{StatusType.STATE_SHELL_INVALID_COLOR_CONFIG, 				new OnlineHelpRec(OnlineSupportLinkType.SFS, OnlineSupportLinkType.SFS) },
			{StatusType.STATE_SHELL_UNSUPPORTED_CARTRIDGE, 				new OnlineHelpRec(OnlineSupportLinkType.SFS, OnlineSupportLinkType.SFS) },
			{StatusType.INOP_SERIAL_NUMBER, 							new OnlineHelpRec(OnlineSupportLinkType.SFS, OnlineSupportLinkType.SFS) },
			{StatusType.STATE_SHELL_SCAN_COVER_OPEN,					new OnlineHelpRec(OnlineSupportLinkType.SFS, OnlineSupportLinkType.SFS) },
			{StatusType.STATE_SHELL_SCANNING_LIGHT_FAILURE,				new OnlineHelpRec(OnlineSupportLinkType.SFS, OnlineSupportLinkType.SFS) },
			{StatusType.STATE_SHELL_SCAN_CONVEY_FAILURE,				new OnlineHelpRec(OnlineSupportLinkType.SFS, OnlineSupportLinkType.SFS) },
			{StatusType.STATE_SHELL_SCAN_LAMP_WARMUP_FAILURE,			new OnlineHelpRec(OnlineSupportLinkType.SFS, OnlineSupportLinkType.SFS) },
			{StatusType.STATE_SHELL_SCANNING_LIGHTING_CALIBRATION_FAILURE,	new OnlineHelpRec(OnlineSupportLinkType.SFS, OnlineSupportLinkType.SFS) },
			{StatusType.STATE_SHELL_SCAN_BLACK_CALIBRATION_FAILURE,		new OnlineHelpRec(OnlineSupportLinkType.SFS, OnlineSupportLinkType.SFS) },
		};

		/// <summary>
		/// Returns a string with the ID substring extracted from an enum.
		/// To produce the string, the method will split the input string on the first '_', it will return the second half.
		/// for example "State_CloseCover" results in "CloseCover"
		/// </summary>
		public static string ExtractIDFromEnum(object enumeration)
		{
			// With no '_' the result is empty, not the whole name, so callers get an empty ID.
			string idStr = string.Empty;
			string enumStr = enumeration.ToString();
			int separatorIndex = enumStr.IndexOf('_');
			if (separatorIndex >= 0)
			{
				// Only the first '_' splits, so later underscores stay: STATE_SHELL_JAM gives
				// "SHELL_JAM".
				idStr = enumStr.Substring(separatorIndex + 1);
			}
			return idStr;
		}

		/// <summary>
		/// Composes an encoded URL string from a base host and a list of parameters.
		/// A trailing '/' on the base host is removed.
		/// </summary>
		public static string ComposeEncodedURLString(string baseHost, Dictionary<string, string> parms)
		{
            string url = baseHost;
			// The first kept parameter gets '?' and every later one '&'; s changes only after a
			// parameter is written.
			string s = "?";

			// Only one trailing '/' is removed, so "host//" becomes "host/".
			if (!String.IsNullOrEmpty(url) && url[url.Length - 1] == '/') {
				url = url.Substring(0, url.Length - 1);
			}

			if (parms != null)
			{
				foreach (var p in parms)
				{
					// Null values are dropped along with their key; empty strings are kept as
					// "key=".
					if (p.Value != null)
					{
						// Only values are escaped; keys are written as they are, so a key must not
						// contain '&', '=' or '?'.
						url = url + s + p.Key + "=" + Uri.EscapeDataString(p.Value);
						s = "&";
					}
				}
			}
			return url;
		}


		/// <summary>
		/// Convert ConnectivityType to a string for URL reporting
		/// </summary>
		/// <returns>The human readable version of the connection type.</returns>
		/// <param name="connectionType">Connection type.</param>
		static string GetConnectionTypeString(ConnectivityType connectionType)
		{
			switch (connectionType)
			{
				case ConnectivityType.Mobile:
					return "Mobile";
				case ConnectivityType.Wifi:
					return "Wi-Fi";
				case ConnectivityType.Ethernet:
					return "Ethernet";
				case ConnectivityType.Bluetooth:
					return "Bluetooth";
				case ConnectivityType.Network:
					return "Network";
				case ConnectivityType.USB:
					return "USB";
				// None, Unknown and any value not listed all report "Unknown".
				case ConnectivityType.None:
				case ConnectivityType.Unknown:
				default:
					return "Unknown";
			}
		}

		/// <summary>
		/// Get the OnlineHelp record for a status type.
		/// </summary>
		public static OnlineHelpRec GetOnlineHelpInfo(StatusType categoryID)
		{
			// These two states have no help record, so null is returned before the table lookup.
			OnlineHelpRec rec = null;
			if ((categoryID == StatusType.STATE_SHELL_NORMAL) ||
				 (categoryID == StatusType.STATE_GENERICINTERVENTION))
			{
				// there's no SFS support page for this, so just return null
				return rec;
			}

			// A status not in OnlineHelpXRef leaves rec null, which callers treat as "no help
			// record".
			OnlineHelpXRef.TryGetValue(categoryID, out rec);
			return rec;
		}

		/// <summary>
		/// Returns the corresponding support URL based on the passed in OnlineSupportLinkType.
		/// </summary>
		public async static Task<string> GetSupportURL(
			OnlineSupportLinkType  linkType, 
			SmartAppDeviceDataContract deviceInfo, 
			ISystemInfo systemInfo, 
			IAppSettings appSettings, 
			StatusType categoryID = StatusType.STATE_SHELL_NORMAL, 
			string launchPoint = "alert", 
			uint ioRef = 0,
			bool bPsdrRan = false,
			bool bTestMode = false,
			ILogHelper logHelper = null)
		{
			string url = string.Empty;
			string appLang = systemInfo?.GetCurrentLanguage();

			// StatusBased is resolved here to a concrete type, which may be SupportPage; that case
			// produces no base URL, so the method returns an empty string.
			if (linkType == OnlineSupportLinkType.StatusBased)
			{
				linkType = GetSupportURLType(deviceInfo, systemInfo, ioRef, logHelper);
			}

			logHelper?.LogEnter($"categoryID: {categoryID}");

			// Without systemInfo no parameters can be gathered and the result is always an empty
			// string, whatever the link type.
			if (systemInfo != null)
			{
				// ENABLE_SFS subClient is deprecated and will always pass "mac" or "win" based on build target PR_16419846
				string subClient = (systemInfo?.GetPlatform() == HP_Platform.Mac) ? "mac" : "win";

				string osCountry = systemInfo?.GetCurrentRegion();
				string osVersion = await systemInfo.GetOsVersion();
				string appVersion = systemInfo?.GetAppVersion(true);

				// STATE_SHELL_NORMAL and STATE_GENERICINTERVENTION leave this empty, so no
				// statusCategory parameter is sent for them.
				string categoryIDstr = string.Empty;
				if ((categoryID != StatusType.STATE_SHELL_NORMAL) &&
					 (categoryID != StatusType.STATE_GENERICINTERVENTION))
				{
					categoryIDstr = IXVEVO.ActionCenterVm.DataStructures.OnlineHelpHelper.ExtractIDFromEnum(categoryID);
				}

				Dictionary<string, string> urlParms = new Dictionary<string, string>();

				// check whether user has optin for app usage information
				string appSettingsFilename = systemInfo?.GetPlatform() == HP_Platform.Mac
					? "HPSmartSettings.xml"
					: "HPPrinterControlSettings.xml";
				Setting appUsageDataProvided = await appSettings.GetAppSetting(appSettingsFilename, "AppUsageDataOptin");

				string url_base = string.Empty;
				switch (linkType)
				{
					case OnlineSupportLinkType.SFS:
						url_base = CommonConventionsPerServer.Singleton.SFS_BASE_URL;
						urlParms["cc"] = osCountry;
						urlParms["lc"] = appLang;                 		// optional (url will pick up defaults)
						urlParms["Client"] = "HPSmart";
						urlParms["SubClient"] = subClient;        		// ENABLE_SFS subClient is deprecated and will always pass "mac" or "win" based on build target PR_16419846
						urlParms["OSVer"] = osVersion;
						urlParms["SWVer"] = appVersion;

						// ioref used by downstream (Device IP, ExD connector, etc) to identify printer's state, only present for Issue alerts
						urlParms["StsIORef"] = ioRef.ToString();

						// Device fields are skipped when deviceInfo is null; a null property value
						// is also dropped later by ComposeEncodedURLString.
						if (deviceInfo != null)
						{
							urlParms["ProductNumber"] = deviceInfo.ProductNumber;
							urlParms["ProductName"] = deviceInfo.ModelName;
							urlParms["FWVer"] = deviceInfo.FirmwareVersion;
							urlParms["ServiceId"] = deviceInfo.ServiceId;
						}

						break;
				
                    case OnlineSupportLinkType.ChatBot:
						url_base = CommonConventionsPerServer.Singleton.CHATBOT_BASE_URL;
						urlParms["botclient"] = "hpsmart";
						urlParms["botsubclient"] = subClient;
						urlParms["LaunchPoint"] = launchPoint;   // either 'alert',  'dashboard', 'status', 'setup', 'message', or 'unknown'
						urlParms["DevOSVer"] = osVersion;
						urlParms["AppVer"] = appVersion;
						// systemInfo is known to be non-null here because of the check on the
						// enclosing block.
						urlParms["ConnectNetwork"] = GetConnectionTypeString(systemInfo.GetNetworkConnectivityType());
						urlParms["lc"] = appLang;
						urlParms["cc"] = osCountry;
						if (deviceInfo != null)
						{
							string connectionType = deviceInfo.IsNetworkConnected ? "Network" : "USB";

							urlParms["ConnectPrinter"] = connectionType;   // is either "Network" or "USB" 
							urlParms["FWVer"] = deviceInfo.FirmwareVersion;
							urlParms["ProductNumber"] = deviceInfo.ProductNumber;
							urlParms["ProductSeriesName"] = deviceInfo.ModelSeriesName;
						}

						if (bPsdrRan)
						{
							urlParms["diag"] = "PSDR_ran";    // optional:  "PSDR_ran"
						}

						break;

                    // SupportPage leaves url_base empty, so the final check below skips composing
                    // and the result stays empty.
                    case OnlineSupportLinkType.SupportPage:
						/// there's no direct link to SFS, so we just return empty string here
						break;
				}

				// if it's a support link, add categoryID and testMode
				if ((linkType == OnlineSupportLinkType.SFS) || (linkType == OnlineSupportLinkType.ChatBot))
				{
					if (!string.IsNullOrEmpty(categoryIDstr))
					{
						urlParms["statusCategory"] = categoryIDstr;
					}

					/// pass the option for internal/test/monitoring traffic if in test mode
					if (bTestMode)
					{
						urlParms["testOrMonitoringTraffic"] = "true";
					}
				}

				// An empty base means there is no link at all, so a bare query string is never
				// returned.
				if (!string.IsNullOrEmpty(url_base))
				{
					url = ComposeEncodedURLString(url_base, urlParms);
				}
			}

			logHelper?.LogExit("Url (encoded): " + url);
			return url;
		}

		/// <summary>
		/// Compile a comma-delimited list of each supply's label code that is missing supplies
		/// </summary>
		private static string GetLabelCodes(DeviceDataContract deviceInfo, bool bTestMode)
		{
			string labelCodes = string.Empty;
			// deviceInfo is dereferenced without a null check, so a null device throws here.
			foreach (SupplyData supply in deviceInfo.Supplies)
			{
				/// in test mode we always return the full set of label codes.  Otherwise we only want the ones
				/// with a current problem
				if (bTestMode || (supply.PendingActionData.SupportMsg != 0))
				{
					labelCodes += supply.SupplyLabelCode + ",";
				}
			}

			/// remove the extra comma
			if (!string.IsNullOrEmpty(labelCodes))
			{
				labelCodes = labelCodes.Remove(labelCodes.Length - 1);
			}

			return labelCodes;
		}


		/// <summary>
		/// Compile a comma-delimited list of each installed supply's corresponding selectibility number.  
		/// </summary>
		private static string GetSelectabilityNumbers(DeviceDataContract deviceInfo, bool bTestMode)
		{
			string selectabilityNumbers = string.Empty;
			foreach (SupplyData supply in deviceInfo.Supplies)
			{
				/// in test mode we always return the full set of label codes.  Otherwise we only want the ones
				/// with a current problem
				if (bTestMode || (supply.PendingActionData.SupportMsg != 0))
				{
					selectabilityNumbers += supply.SupplyInstalled + ",";
				}
			}

			/// remove the extra comma
			if (!string.IsNullOrEmpty(selectabilityNumbers))
			{
				selectabilityNumbers = selectabilityNumbers.Remove(selectabilityNumbers.Length - 1);
			}

			return selectabilityNumbers;
		}

		/// <summary>
		/// assemble a string that contains a list of BTM codes relevant to the issue
		/// </summary>
		private static string GetBTMCodes(DeviceDataContract deviceInfo, bool bTestMode)
		{
			int obfuscator = 0;
			string btmCodes = string.Empty;
			// Uses the same filter as GetLabelCodes and GetSelectabilityNumbers, so the three
			// lists stay aligned by position.
			foreach (SupplyData supply in deviceInfo.Supplies)
			{
				/// in test mode we want to iterate through all of the BTM codes, so we create a dynamically obfuscated value
				/// when in test mode
				if (bTestMode || (supply.PendingActionData.SupportMsg != 0))
				{
					// In test mode the supply's real code is replaced by a running count, so three
					// supplies give "1,2,3".
					btmCodes += (bTestMode ? ((int)(obfuscator = obfuscator + 1)).ToString() : ((int)supply.PendingActionData.SupportMsg).ToString()) + ",";
				}
			}

			/// remove the extra comma
			if (!string.IsNullOrEmpty(btmCodes))
			{
				btmCodes = btmCodes.Remove(btmCodes.Length - 1);
			}

			return btmCodes;
		}

		/// <summary>
		/// This URL triggers a special BIT page, and is specific to the issue/ioref of the printer.
		/// The URL needs to be in a WebBrowser control, NOT a Safari external browser app.
		/// </summary>
		public async static Task<string> GetBitTriggerURL(
			DeviceDataContract deviceInfo,
			ISystemInfo systemInfo,
			IAppSettings appSettings,
			uint ioRef,
			bool bTestMode = false,
			ILogHelper logHelper = null)
		{
			string url = string.Empty;
			string appLang = systemInfo?.GetCurrentLanguage();

			logHelper?.LogEnter("");
			if (systemInfo != null)
			{
				string osCountry = systemInfo?.GetCurrentRegion();
				string osVersion = await systemInfo.GetOsVersion();
				string appVersion = systemInfo?.GetAppVersion(true);

				Dictionary<string, string> urlParms = new Dictionary<string, string>();

				// check whether user has optin for app usage information
				string appSettingsFilename = systemInfo?.GetPlatform() == HP_Platform.Mac
					? "HPSmartSettings.xml"
					: "HPPrinterControlSettings.xml";

				Setting appUsageDataProvided = await appSettings.GetAppSetting(appSettingsFilename, "AppUsageDataOptin");

				string url_base = string.Empty;
				url_base = "http://diagnostics.example/ediags/solutions/document";
				urlParms["Client"] = "01-BTM";
				urlParms["StringID"] = ioRef.ToString();
				urlParms["cc"] = osCountry;
				urlParms["lc"] = appLang;

				// These helpers need a non-null deviceInfo; without one the lists are empty.
				urlParms["BTMCode"] = deviceInfo != null ? GetBTMCodes(deviceInfo, bTestMode) : string.Empty;
				urlParms["ConsumableLabelCode"] = deviceInfo != null ? GetLabelCodes(deviceInfo, bTestMode) : string.Empty;
				urlParms["ConsumableSelectabilityNumber"] = deviceInfo != null ? GetSelectabilityNumbers(deviceInfo, bTestMode) : string.Empty;

				if (deviceInfo != null)
                {
					urlParms["ProductNumber"] = deviceInfo.ProductNumber;
				}

				if (!string.IsNullOrEmpty(url_base))
				{
					url = ComposeEncodedURLString(url_base, urlParms);
				}

				/// pass the option for internal/test/monitoring traffic if in test mode
				if (!string.IsNullOrEmpty(url_base) && bTestMode)
				{
					url += "&TESTACCESS";
				}
			}
			logHelper?.LogExit("Url (encoded): " + url);
			return url;
		}

		/// <summary>
		/// Returns the encoded StatusType corresponding to the provided ioRef
		/// </summary>
		private static StatusType GetStatusTypeFromIORef(uint ioRef, ILogHelper logHelper = null)
		{
			StatusType categoryID = StatusType.STATE_SHELL_NORMAL;
			// ioRef 0 means no alert, so the default normal state is returned without decoding.
			if (ioRef != 0)
			{
				// The uint is cast to int; values above int.MaxValue become negative.
				var alertID = new IXVEVO.ExtensionsVm.ActionCenter.IORefRec((int)ioRef);
				categoryID = IXVEVO.ExtensionsVm.ActionCenter.IORefRec.CategoryIDFromAlertID(alertID.alertID);
				logHelper?.LogInfo(LogLevel.Info, $"ioRef: {ioRef}, alertID: {alertID.alertID}, categoryID: {categoryID}");
			}
			return categoryID;
		}

		/// <summary>
		/// Use this routine internally to get the "right" categoryID we should use for anything that needs
		/// it that's external.  This routine will start with any categoryID garnered from the ioRef, and then
		/// use the device State_Reason if the state is a generic type.  This way we can use a more detailed
		/// State_Reason when available.
		/// </summary>
		/// <param name="deviceInfo">device information</param>
		/// <param name="ioRef"></param>
		/// <returns>StatusType based on external ioRef, preferred over detailed device data</returns>
		private static StatusType GetReportableCategoryID(
			SmartAppDeviceDataContract deviceInfo,
            uint ioRef = 0, ILogHelper logHelper = null)
		{
			StatusType categoryID = GetStatusTypeFromIORef(ioRef, logHelper);

			if ((deviceInfo != null))
			{
				// A specific state from the ioRef wins; only a missing or generic one falls back
				// to the device's StateReasons.
				if ((categoryID == StatusType.STATE_SHELL_NORMAL) || ((categoryID == StatusType.STATE_GENERICINTERVENTION)))
				{
					categoryID = deviceInfo.Status.StateReasons;
				}
			}
			return categoryID;
		}

		/// <summary>
		/// Returns true if the chatbot or the cortana bot is supported in the current OS language
		/// </summary>
		public static bool IsChatbotSupported(ISystemInfo systemInfo)
		{
			var osLanguage = systemInfo?.GetCurrentLanguage();
			string cultureName = CultureInfo.CurrentCulture.Name;

			// Only the bare "zh" is narrowed by the current culture; zh-CN/zh-CHS map to the
			// supported "zh-hans", while zh-TW/zh-CHT map to "zh-hant", which is not in the list.
			if (osLanguage != null && osLanguage.Equals("zh"))
			{
				osLanguage = cultureName.Equals("zh-TW") || cultureName.Equals("zh-CHT") ? "zh-hant" : osLanguage;
				osLanguage = cultureName.Equals("zh-CN") || cultureName.Equals("zh-CHS") ? "zh-hans" : osLanguage;
			}

			// The match is exact and case-sensitive, so "en-US" or "EN" is not supported, and a
			// null language gives false.
			return OnlineHelpHelper.OnlineHelpRec.SupportedLanguageCodes.Contains(osLanguage);
		}

		/// <summary>
		/// Returns which support link type will be used based on the device state. Typically the chatbot is used first, but in some cases
		/// the StatusBased link (SFS) will be used first.
		/// </summary>
		public static OnlineSupportLinkType GetSupportURLType(SmartAppDeviceDataContract deviceInfo, ISystemInfo systemInfo, uint ioRef = 0, ILogHelper logHelper = null)
		{
			// This default remains when the category has no help record, so unknown states go to
			// the support page.
			OnlineSupportLinkType linkType = OnlineSupportLinkType.SupportPage;

			// Decide between chatbot or SFS link
			StatusType categoryID = GetReportableCategoryID(deviceInfo, ioRef, logHelper);
			switch (categoryID)
			{
				case StatusType.STATE_SHELL_NORMAL:                             // generally should not be triggered, but provide support page
				case StatusType.STATE_GENERICINTERVENTION:                      // for unkonwn StateReason (e.g. generic), just return support page
					linkType = OnlineSupportLinkType.SupportPage;
					break;

				default:
					// check if this StateReason is in the list for chatbot or cortana bot
					OnlineHelpRec helpRec = GetOnlineHelpInfo(categoryID);
					if (helpRec != null)
					{
						// there IS a chatbot or cortana virtual agent for this OnlineHelpID
						linkType = IsChatbotSupported(systemInfo) ? helpRec.PrimaryLinkType : helpRec.SecondaryLinkType;
					}
					break;
			}

			return linkType;
		}

		/// <summary>
		/// Exists to pass through the appropriate external categoryID to the Cognitive service for SmartAppVm
		/// This makes our work with them a little easier.
		/// 
		/// return as a wrapper to our chatbot (glia) or virtual agent (cortana)
		/// from exchange of printer-details/printer-status-descriptions
		/// </summary>
		public async static Task<string> GetVirtualAgentURL(
			SmartAppDeviceDataContract deviceInfo,
			ISystemInfo systemInfo, 
			IAppSettings appSettings,
			string launchPoint = "alert", 
			uint ioRef = 0,
			bool bPsdrRan = false,
			bool bTestMode = false,
			ILogHelper logHelper = null)
		{
			logHelper?.LogEnter($"ioRef: {ioRef}, bPsdrRan {bPsdrRan}");

			// Decide between chatbot or SFS link
			StatusType categoryID = GetReportableCategoryID(deviceInfo, ioRef, logHelper);

			// ChatBot is forced, so language support and the help table are not checked for this
			// link.
			string url = await GetSupportURL(OnlineSupportLinkType.ChatBot,
				deviceInfo, systemInfo, appSettings, categoryID, launchPoint, ioRef, bPsdrRan, bTestMode, logHelper);
			logHelper?.LogExit("Url (encoded): " + url);
			return url;
		}


		/// <summary>
		/// Use this call when knowing if chatbot/cortana bot URL request succeed to return online help
		/// from exchange of printer-details/printer-status-descriptions
		/// </summary>
		public async static Task<string> GetOnlineHelpURL(
			string launchPoint, 
			uint ioRef, 
			SmartAppDeviceDataContract deviceInfo,
			ISystemInfo systemInfo,
			IAppSettings appSettings,
			bool bTestMode = false, 
			ILogHelper logHelper = null)
		{
			logHelper?.LogEnter($"ioRef: {ioRef}");

			// Only the ioRef decides the category sent; the device StateReason affects only the
			// link type chosen inside GetSupportURL.
			StatusType categoryID = GetStatusTypeFromIORef(ioRef, logHelper);

			string url = await GetSupportURL(OnlineSupportLinkType.StatusBased, deviceInfo,
				systemInfo, appSettings, categoryID, launchPoint, ioRef, false, bTestMode, logHelper);
			logHelper?.LogExit("Url (encoded): " + url);
			return url;
		}
	}
}
