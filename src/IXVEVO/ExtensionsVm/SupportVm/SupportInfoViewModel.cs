/*
 * Builds support and help-center links for the device selected in the device manager and exposes
 * them to a view through bindable properties and commands. GenerateSupportUri refreshes
 * CurrentDevice and calls UpdateSupportInfo, which posts the product number to a
 * product-identification service. When that yields no link, it formats a resource string with the
 * escaped model name instead. Startup, when online, calls GenerateHelpCenterLink: it builds a
 * signed JSON payload that embeds the support link, posts it, and takes the 302 Location header as
 * PageUri. The error-dialog methods share _errorRetriesAvailable and the Show* flags, and a reload
 * reruns Startup with the arguments stored by the last Startup call, so Startup must run before
 * any retry.
 */
using System;
using System.Collections.Generic;
using System.Text;
using IXVEVO.ExtensionViewModels.CommonUi;
using IXVEVO.Jarvis.DeviceSvcs;
using HPResourceInstance.Abstractions;
using Newtonsoft.Json;
using IXVEVO.Jarvis.Http;
using System.Threading;
using System.Threading.Tasks;
using System.Net.Http;
using System.Net.Http.Headers;
using HttpContent = System.Net.Http.HttpContent;
using System.Net;
using System.Linq;
using IXVEVO.ExtensionsVm.Abstractions;
using IXVEVO.Jarvis.DeviceSvcs.Definitions;
using IXVEVO.ExtensionsVm.ExtensionBase;
using IXVEVO.Jarvis.Discovery;
using IXVEVO.Jarvis.Logger;
using IXVEVO.Jarvis.Storage;
using IXVEVO.Jarvis.SysUtils;
using System.Security.Cryptography;
using IXVEVO.CoreVm;

namespace IXVEVO.ExtensionsVm.SupportVm
{
	public class SupportInfoViewModel :  BindableBase, ISupportViewModel
	{
		private string _errorTitleText = string.Empty;
		private string _errorBodyText = string.Empty;
		/// <summary>
		/// Set to 2 by each NoError state and lowered by one on each Retried; it stays 0 until a
		/// NoError state arrives, so a Retried before that goes straight to NoMoreRetries.
		/// </summary>
		private int _errorRetriesAvailable;
		private readonly IHttpProvider _httpProvider;
		private readonly IDeviceManager _deviceManager;
		private readonly IAppSettings _appSettings;
		private readonly IHPLauncher _launcher;
		private readonly IResourceInstance _resourceInstance;
		private readonly IConnectionHelper _connectionHelper;
		private readonly IHPSystemUtilities _systemUtilities;
		private bool _waitingForData = false;
		private string _supportUriString;
		private string _downloadUriString;
		/// <summary>
		/// Fallback that GetSupportUrl and GetSoftwareDownloadUrl return when link generation
		/// leaves their value empty.
		/// </summary>
		const string NO_DEVICE_URI = "http://www.support.example/support";
		/// <summary>
		/// Stored by Startup so that the error handlers can rerun Startup with the same inputs on a
		/// reload.
		/// </summary>
		private ISystemInfo _systemInfo;
		IVirtualAgentVm _virtualAgentVm;
		private Uri _pageUri;
		private bool _showErrorModal;
		private bool _showOKBtn;
		private bool _showRetryBtn;
		private bool _showCancelBtn;


		public string SupportUriString
		{
			get { return _supportUriString; }
			set
			{
				// The equality check keeps LaunchCommand from re-evaluating when the value is
				// unchanged; the command's enabled state follows this value.
				if (_supportUriString != value)
				{
					SetProperty(ref _supportUriString, value);
					LaunchCommand.RaiseCanExecuteChanged();
				}
			}
		}

		public string SoftwareDownloadUriString
		{
			get { return _downloadUriString; }
			set
			{
				if (_downloadUriString != value)
				{
					SetProperty(ref _downloadUriString, value);
				}
			}
		}

		// Launch Command
		private BindableCommand _launchCommand;

		/// <summary>
		/// Created on first access and enabled only while the support link is non-empty; the
		/// SupportUriString setter re-raises CanExecuteChanged so the enabled state tracks each new
		/// value.
		/// </summary>
		public BindableCommand LaunchCommand => _launchCommand ?? (_launchCommand = new BindableCommand(LaunchSupportUrl, () => !string.IsNullOrEmpty(_supportUriString)));

		// Generate Command
		private BindableCommand _generateCommand;

		/// <summary>
		/// Enabled when a device is selected and no request is in flight; the lambda starts
		/// GenerateSupportUri without awaiting it, and the WaitingForData setter re-raises
		/// CanExecuteChanged.
		/// </summary>
		public BindableCommand GenerateCommand => _generateCommand ?? (_generateCommand = new BindableCommand(() => GenerateSupportUri().ConfigureAwait(false), () => CurrentDevice != null && !WaitingForData));

		// Logger
		public ILogHelper Logger { get; set; }


		public SmartAppDeviceDataContract CurrentDevice { get; set; }

		public bool WaitingForData
		{
			get { return _waitingForData; }
			// Re-raising CanExecuteChanged here disables GenerateCommand while LaunchUri or
			// GenerateHelpCenterLink is waiting, and re-enables it afterwards.
			private set
			{
				SetProperty(ref _waitingForData, value);
				GenerateCommand.RaiseCanExecuteChanged();
			}
		}

		/// <summary>
		/// Each read queries the connection helper and also hides the back button when offline, or
		/// shows it when online, as a side effect.
		/// </summary>
		public bool IsInternetConnected
		{
			get
			{
				bool connected = _connectionHelper.IsInternetAvailable();
				ShellTitleBar?.HideSwBackButton(!connected);
				return connected;
			}
		}

		public string AppSettingsXml { get; set; }

		public string OptInSettingName { get; set; }

		public string OptInVersionString { get; set; }

		public IShellTitleBar ShellTitleBar { get; set; }

		public Uri PageUri
		{
			get { return _pageUri; }
			set { SetProperty(ref _pageUri, value); }
		}

		public bool ShowErrorModal
		{
			get { return _showErrorModal; }
			set { SetProperty(ref _showErrorModal, value); }
		}

		public string ErrorTitleText
		{
			get { return _errorTitleText; }
			set { SetProperty(ref _errorTitleText, value); }
		}

		public string ErrorBodyText
		{
			get { return _errorBodyText; }
			set { SetProperty(ref _errorBodyText, value); }
		}

		public bool ShowOKBtn
		{
			get { return _showOKBtn; }
			set { SetProperty(ref _showOKBtn, value); }
		}

		public bool ShowRetryBtn
		{
			get { return _showRetryBtn; }
			set { SetProperty(ref _showRetryBtn, value); }
		}

		public bool ShowCancelBtn
		{
			get { return _showCancelBtn; }
			set { SetProperty(ref _showCancelBtn, value); }
		}

		/// <summary>
		/// All seven dependencies are checked for null. Assigning "" through the SupportUriString
		/// setter differs from the initial null, so LaunchCommand is created here.
		/// </summary>
		public SupportInfoViewModel(IDeviceManager deviceManager, IHttpProvider httpProvider, IAppSettings appSettings, IHPLauncher launcher, ILogHelper logger, IConnectionHelper connectionHelper, IHPSystemUtilities sysUtils) : base(PageId.Support, PageId.None)
		{
			if (deviceManager == null)
				throw new ArgumentNullException(nameof(deviceManager));
			if (httpProvider == null)
				throw new ArgumentNullException(nameof(httpProvider));
			if (appSettings == null)
				throw new ArgumentNullException(nameof(appSettings));
			if (logger == null)
				throw new ArgumentNullException(nameof(logger));
			if (launcher == null)
				throw new ArgumentNullException(nameof(launcher));
			if (connectionHelper == null)
				throw new ArgumentNullException(nameof(connectionHelper));
			if (sysUtils == null)
				throw new ArgumentNullException(nameof(sysUtils));

			_httpProvider = httpProvider;
			// The provider's logger is replaced with this one, so SendAsync, which reads
			// client.Logger, logs through the same logger.
			_httpProvider.Logger = logger;
			_deviceManager = deviceManager;
			_appSettings = appSettings;
			_launcher = launcher;
			_connectionHelper = connectionHelper;
			_systemUtilities = sysUtils;
			CurrentDevice = _deviceManager?.SelectedItem as SmartAppDeviceDataContract;
			SupportUriString = "";
			Logger = logger;
			_resourceInstance = ResourceModule.GetRegisteredInstance(ResourceModuleId.Support);
		}

		/// <summary>
		/// CurrentDevice is a plain auto-property that raises no notification, so both commands are
		/// told to re-check their enabled state after it is re-read.
		/// </summary>
		public void Initialize()
		{
			CurrentDevice = _deviceManager?.SelectedItem as SmartAppDeviceDataContract;
			GenerateCommand.RaiseCanExecuteChanged();
			LaunchCommand.RaiseCanExecuteChanged();
		}

        /// <summary>
        /// Declared async void, so callers cannot await it; it stores its arguments for later
        /// reloads and fetches a help-center link only when the internet is available.
        /// </summary>
        public async void Startup(ISystemInfo systemInfo, IVirtualAgentVm virtualAgentVm)
        {
			_systemInfo = systemInfo;
			_virtualAgentVm = virtualAgentVm;
 			if (IsInternetConnected)
            {
				Uri helpPageUri = await GenerateHelpCenterLink(systemInfo, virtualAgentVm);
				if (helpPageUri != null)
				{
					// Clearing PageUri before assigning the new link gives the view two distinct
					// assignments, so it sees a change even when the new link equals the old one.
					PageUri = null;
					PageUri = helpPageUri;
				}
			}
        }

		/// <summary>
		/// Actions are matched by substring anywhere in the URI. The launch action is the one
		/// embedded in the psdrLink built by GenerateHelpCenterPayload. Any other URI is only
		/// logged.
		/// </summary>
		public async Task HandleCallbackUri(string uri)
        {
			Logger?.LogEnter("uri: " + uri);

			if (uri.Contains("?Action=launchPSDr"))
			{
				var command = new ExtensionCommandEventArgs();
				command.LaunchFrom = "HelpCenter";
				command.Action = "StartPSDr";
				ShellTitleBar?.NavigateTo(PageId.DiagnoseAndFix, command);
			}
			else if (uri.Contains("?Action=acceptedCookies"))
            {
				await SetAcceptedCookiesSetting(true);
            }

		}

		/// <summary>
		/// Returns without touching the current links when no device with a model name is selected.
		/// Otherwise both links are cleared first, so that values from a previous device cannot
		/// survive a failed lookup.
		/// </summary>
		public async Task GenerateSupportUri()
		{
			CurrentDevice = _deviceManager?.SelectedItem as SmartAppDeviceDataContract;
			if (string.IsNullOrEmpty(CurrentDevice?.ModelName))
			{
				// No device, no work to do
				return;
			}
            Logger.LogEnter();
			string lang = _resourceInstance.GetString("SupportUriLangCode");
			SupportUriString = "";
			SoftwareDownloadUriString = "";
			await UpdateSupportInfo(lang);

			// If we didn't find a special link above, create a generic IXVEVO link based on Model Name
            if (string.IsNullOrEmpty(SupportUriString))
            {
                string uriString = _resourceInstance.GetString("HpProductSupportUrlId");
                if (!string.IsNullOrEmpty(uriString))
                {
                    try
                    {
                        // The resource string holds a {0} placeholder for the escaped model name,
                        // so a model "Laser 100" is inserted as "Laser%20100". A malformed format
                        // string is caught and logged, and the link stays empty.
                        SupportUriString = string.Format(uriString, Uri.EscapeUriString(CurrentDevice.ModelName));
                    }
                    catch (FormatException e)
                    {
                        Logger.LogException("exception caught:", e);
                    }
                }
            }
			Logger.LogExit(SupportUriString ?? "");

		}
	
		/// <summary>
		/// Requires CurrentDevice to be non-null, since DisplayName and ProductNumber are read
		/// without checks. When no product number is known, the device is queried first, and
		/// ProductNumber is then checked again before any request is sent.
		/// </summary>
		public async Task UpdateSupportInfo(string lang)
		{
			string localeCode = System.Globalization.RegionInfo.CurrentRegion.ToString();
			Logger.LogEnter(String.Format("Enter SupportViewModelsr:UpdateSupportInfo(): device = {0}lang:{1}country{2}", CurrentDevice.DisplayName, lang, localeCode));
			if (string.IsNullOrEmpty(CurrentDevice.ProductNumber))
			{
				try
				{
					bool password = true;
					string modelName = string.Empty;
					// The callback's values go only into locals. A false result or an exception is
					// logged, and execution continues to the ProductNumber check.
					bool pRes = await _deviceManager.DeviceOperationService.GetProductInfo(CurrentDevice, value =>
					{
						password = value.IsPasswordSet == PasswordStatusEnum.Yes;
						modelName = value.ModelName;
					});
					if (!pRes)
                    {
						Logger.LogError("Failed to perform GetProductInfo operation");
					}
				}
				catch (Exception e)
				{
                    Logger.LogException(e.Message, e);
				}
			}

			if (!string.IsNullOrEmpty(CurrentDevice.ProductNumber))
			{
				SupportInfoRequest supportInfo = new SupportInfoRequest(lang, localeCode, CurrentDevice.ProductNumber);

				try
				{
					string payload = JsonConvert.SerializeObject(supportInfo, Formatting.Indented);
					// The shared provider is set up with the product-identification base URL, port
					// 80 and a 30-second timeout. SendAsync later reconfigures the same provider
					// for its own request.
					_httpProvider.InitializeProtocolCapability(new Uri(Conventions.CommonConventionsPerServer.Singleton.PRODUCT_IDENTIFICATION_URL), true);
					_httpProvider.Port = 80;
					_httpProvider.Timeout = new TimeSpan(0, 0, 30);

					using (IXVEVO.Jarvis.Http.IHttpContent content = _httpProvider.CreateContent(payload))
					{
						content.ContentTypeHeader = "application/json";

						using (IHttpResponseMessage responseMessage = await _httpProvider.PostAsync("/ediags/solutions/Productidentification", content, CancellationToken.None))
						{
							var resultString = await responseMessage.Content.ReadAsStringAsync();
							if (!string.IsNullOrEmpty(resultString))
							{
								// Only the first element of the response array is read, and an
								// empty array makes ElementAt throw, which the outer catch logs.
								// Each link is taken from its "Uri" key and kept only when
								// IsWebUri accepts it.
								var supportInfoResponse = JsonConvert.DeserializeObject<List<SupportInfoResponse>>(resultString);

								if (supportInfoResponse.ElementAt(0).SupportLink != null)
								{
									if (supportInfoResponse.ElementAt(0).SupportLink.ContainsKey("Uri"))
									{
										string supportLink = supportInfoResponse.ElementAt(0).SupportLink["Uri"];
										if (IsWebUri(supportLink))
										{
											this.SupportUriString = supportLink;
										}
										else
										{
											Logger.LogError("Ignoring support link that is not an absolute http or https URI");
										}
									}
								}

								if (supportInfoResponse.ElementAt(0).SoftwareLink != null)
								{
									if (supportInfoResponse.ElementAt(0).SoftwareLink.ContainsKey("Uri"))
									{
										string softwareLink = supportInfoResponse.ElementAt(0).SoftwareLink["Uri"];
										if (IsWebUri(softwareLink))
										{
											this.SoftwareDownloadUriString = softwareLink;
										}
										else
										{
											Logger.LogError("Ignoring software link that is not an absolute http or https URI");
										}
									}
								}
							}
							else
							{
								Logger.LogError("Null or empty response from the server ");
							}
						}
					}
				}
				catch (Exception e)
				{
					Logger.LogException(@"UpdateSupportInfo exception thrown", e);
				}
			}
			else
            {
				Logger.LogError("ProductNumber is null for device = " + CurrentDevice.DisplayName);
			}
			Logger.LogExit($"Exit SupportViewModelsr:UpdateSupportInfo(): device = {CurrentDevice.DisplayName}SupportUriString: {SupportUriString}");
		}

		private static bool IsWebUri(string uriString)
		{
			return Uri.TryCreate(uriString, UriKind.Absolute, out Uri uri)
				&& (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps);
		}

		/// <summary>
		/// Sets OptInSettingName as a side effect; SetAcceptedCookiesSetting saves under that name,
		/// so this runs first unless the name is assigned elsewhere. AppSettingsXml comes from the
		/// caller.
		/// </summary>
		public async Task<Setting> GetAcceptedCookiesOptinSetting()
		{
			Setting optinSetting = null;

			OptInSettingName = "HelpAcceptedCookies";
			if (_appSettings != null)
			{
				optinSetting = await _appSettings.GetAppSetting(AppSettingsXml, OptInSettingName);
			}

			return optinSetting;
		}

		/// <summary>
		/// Saves the value as the text "True" or "False" under OptInSettingName and
		/// OptInVersionString. It returns false without saving when no settings service is present,
		/// and logs a failed save.
		/// </summary>
		public async Task<bool> SetAcceptedCookiesSetting(bool accepted)
		{
			bool result = false;

			if (_appSettings != null)
			{
				result = await _appSettings.SaveAppSetting(AppSettingsXml, OptInVersionString, OptInSettingName, accepted.ToString());

				if (!result)
				{
					Logger.LogError($"Failed to save app settings for {OptInSettingName} to {accepted}");
				}
			}

			return result;
		}

		/// <summary>
		/// Does nothing when no link is set, so a launch never receives an empty string.
		/// </summary>
		public void LaunchSupportUrl()
        {
			if (!string.IsNullOrEmpty(_supportUriString))
			{
				_launcher.Launch(_supportUriString);
			}
		}

		/// <summary>
		/// WaitingForData disables GenerateCommand while the link resolves; because GetSupportUrl
		/// falls back to NO_DEVICE_URI, the launch that follows always has a link.
		/// </summary>
		public async Task LaunchUri()
		{
			WaitingForData = true;
			await GetSupportUrl();
			WaitingForData = false;
			LaunchSupportUrl();
		}

		/// <summary>
		/// The fallback is assigned through the setter, so LaunchCommand becomes enabled even when
		/// no device-specific link was found.
		/// </summary>
		public async Task<string> GetSupportUrl()
		{
			await GenerateSupportUri();
			if (string.IsNullOrEmpty(SupportUriString))
			{
				SupportUriString = NO_DEVICE_URI;
			}
			return SupportUriString;
		}

		public async Task<string> GetSoftwareDownloadUrl()
		{
			await GenerateSupportUri();
			if (string.IsNullOrEmpty(SoftwareDownloadUriString))
			{
				SoftwareDownloadUriString = NO_DEVICE_URI;
			}
			return SoftwareDownloadUriString;
		}

		/// <summary>
		/// WaitingForData spans both building and posting the payload. The response is the redirect
		/// Location, or null on failure. Only an absolute URI is returned, and only then is the
		/// cookie banner updated from it.
		/// </summary>
		public async Task<Uri> GenerateHelpCenterLink(ISystemInfo systemInfo, IVirtualAgentVm virtualAgentVm, HelpAndSupportPage page = HelpAndSupportPage.BasePage)
        {
			if (systemInfo == null)
				throw new ArgumentNullException(nameof(systemInfo));

			if (virtualAgentVm == null)
				throw new ArgumentNullException(nameof(virtualAgentVm));

			WaitingForData = true;
			HttpContent content = new StringContent(await GenerateHelpCenterPayload(systemInfo, virtualAgentVm, page), Encoding.UTF8, "application/json");
			string response = await SendPOSTAsync(_httpProvider, CancellationToken.None, content);
			WaitingForData = false;

			// Response must be a valid Url string
			Uri ret = null;
			if (!string.IsNullOrEmpty(response))
			{
				// The response is a redirect location; a relative or malformed value is logged and
				// no page link is returned.
				if (Uri.TryCreate(response, UriKind.Absolute, out ret))
				{
					await Utilities.CheckAndUpdateCookieBanner(response, _systemUtilities, _appSettings, Logger);
				}
				else
				{
					Logger.LogError("Ignoring help center link that is not an absolute URI");
				}
			}
			return ret;
		}
		/// <summary>
		/// The base URL format takes the lowercased country as {0} and the lowercased language as
		/// {1}, so "US" and "EN" become "us" and "en". The chatbot, diagnostics and support links
		/// are serialized to JSON, URL-encoded, and appended as the hpSmartCustom query value.
		/// </summary>
		private async Task<string> GenerateHelpCenterPayload(ISystemInfo systemInfo, IVirtualAgentVm virtualAgentVm, HelpAndSupportPage page = HelpAndSupportPage.BasePage)
        {
			if (systemInfo == null)
				throw new ArgumentNullException(nameof(systemInfo));

			if (virtualAgentVm == null)
				throw new ArgumentNullException(nameof(virtualAgentVm));
			Logger.LogEnter();
			// Generate URI from current locale
			string lang = systemInfo.GetCurrentLanguage();
			string country = systemInfo.GetCurrentRegion();
			string baseUrl = String.Format(GetHelpAndSupportUrl(page), country.ToLower(), lang.ToLower());

			HelpCenterJsonObject jsonObject = new HelpCenterJsonObject();
			string chatbotUrl = await virtualAgentVm.GetVirtualAgentURL(CurrentDevice, systemInfo, _appSettings, "HelpCenter", 0, false, false, Logger);
			jsonObject.chatbotLink = new JsonObjectHref();
			jsonObject.chatbotLink.href = chatbotUrl;
			jsonObject.psdrLink = new JsonObjectHref();
			jsonObject.psdrLink.href = Conventions.CommonConventionsPerServer.Singleton.HELPCENTER_REDIRECT_URL + @"?Action=launchPSDr";
			// Refreshes SupportUriString, which may be left empty when no device is selected; the
			// empty value is then sent as the support href.
			await GenerateSupportUri();
			jsonObject.printerSupport = new JsonObjectHref();
			jsonObject.printerSupport.href = SupportUriString;
			
			// Serialize to JSON and encode for URL
			string jsonStr = JsonConvert.SerializeObject(jsonObject);
			string jsonUrl = WebUtility.UrlEncode(jsonStr);
			
			HelpCenterJsonPayload payload = new HelpCenterJsonPayload();
			payload.url = baseUrl + string.Format("?hpSmartCustom={0}", jsonUrl);
            payload.clientId = Conventions.CommonConventionsPerServer.Singleton.HELPCENTER_CLIENT_ID;
			// The hash covers the complete url string, so it must be computed after the query
			// value is appended and before the payload is serialized.
			payload.urlHash = HashUrl(payload.url, Conventions.CommonConventionsPerServer.Singleton.HELPCENTER_CLIENT_SECRET);
			Logger.LogInfo(LogLevel.Debug, "Payload URL: " + payload.url);
			Logger.LogInfo(LogLevel.Debug, "Payload URL Hash: " + payload.urlHash);
			
			Logger.LogExit("ret payload:" + jsonStr);
			return JsonConvert.SerializeObject(payload);
        }

		private string GetHelpAndSupportUrl(HelpAndSupportPage page)
        {
			if (page == HelpAndSupportPage.ScanFromHPSmartPage)
            {
				return Conventions.CommonConventionsPerServer.Singleton.HP_HELP_CENTER_SCAN_HP_SMART_URI;
			}
			else
            {
				return Conventions.CommonConventionsPerServer.Singleton.HP_HELP_CENTER_BASE_URI;
			}
		}

		/// <summary>
		/// Forces a JSON Content-Type and Accept header and targets the help-center integrate URL
		/// from the conventions. The result is the Location value from SendAsync, or null when
		/// there is none or an exception is logged.
		/// </summary>
		private async Task<string> SendPOSTAsync(IHttpProvider httpClient, CancellationToken cancellationToken, HttpContent httpContent)
		{
			try
			{
				IHttpProvider httpProvider = httpClient;
				using (HttpRequestMessage request = new HttpRequestMessage())
				{
					HttpContent hContent = httpContent;
					hContent.Headers.ContentType = MediaTypeHeaderValue.Parse("application/json");

					request.Content = hContent;
					request.Method = HttpMethod.Post;
					request.Headers.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));

					string uriStr = Conventions.CommonConventionsPerServer.Singleton.HELP_CENTER_INTEGRATE_URL;
					request.RequestUri = new Uri(uriStr, UriKind.RelativeOrAbsolute);

					string serverResponse = await SendAsync(httpProvider, request, HttpCompletionOption.ResponseHeadersRead, cancellationToken).ConfigureAwait(false);
					if (serverResponse != null)
					{
						return serverResponse;
					}
				}
			}
			catch (Exception e)
			{
				Logger?.LogException("Exception thrown: " + e.Message, e);
			}
			return null;
		}

        private string GetLocalizedString(string resourceId)
		{
			return _resourceInstance?.GetString(resourceId) ?? $"Missing string: {resourceId}";
		}

		/// <summary>
		/// Sets the texts the modal binds to, shows it and hides the back button. It also clears
		/// WaitingForData so that GenerateCommand is enabled again.
		/// </summary>
		public void DisplayErrorByStrings(string title, string body)
        {
			// View or Component will bind to these properties
			ErrorTitleText = title;
			ErrorBodyText = body;

			// Display error modal
			ShowErrorModal = true;
			ShellTitleBar?.HideSwBackButton(true);

            WaitingForData = false;
		}

		/// <summary>
		/// The prefix goes before the localized title and the suffix after the localized body; an
		/// id without a resource shows as "Missing string: id".
		/// </summary>
		public void DisplayErrorById(string idTitle, string idBody, string titlePrefix = "", string bodysuffix = "")
        {
			// View or Component will bind to these properties
			string title = titlePrefix + GetLocalizedString(idTitle);
			string body = (GetLocalizedString(idBody) + bodysuffix);
			DisplayErrorByStrings(title,body);
		}

		public void DisplayHttpError(string idTitle, string idBody, HttpStatusArgs args)
        {
			// Shows the two resource ids with no prefix or suffix.
			DisplayErrorById(idTitle, idBody, "", "");
		}

		/// <summary>
		/// NoError resets the retry count, Error is a first failure, Retried follows a user retry,
		/// NoMoreRetries is the final message, and Cancel changes nothing.
		/// </summary>
		public enum ErrorState
		{
			NoError,
			Error,
			Retried,
			NoMoreRetries,
			Cancel
		}

		/// <summary>
		/// OK shows only for NoMoreRetries; Retry and Cancel show for Error and Retried; NoError
		/// and Cancel hide all three. Connectivity at call time chooses the handler, and a true
		/// result reruns Startup. Offline with one retry left: Retried drops the count to 0 and
		/// shows the retry message; the next Retried switches to NoMoreRetries.
		/// </summary>
		public bool HandleErrorDialog(ErrorState state)
		{
			bool reload = false;
			// View will bind to these
			ShowOKBtn = (state == ErrorState.NoMoreRetries);
			ShowRetryBtn = ((state == ErrorState.Error)|| (state == ErrorState.Retried));
			ShowCancelBtn = ((state == ErrorState.Error) || (state == ErrorState.Retried));

			if (!_connectionHelper.IsInternetAvailable())
			{
				reload = HandleNoInternetError(state);
			}
			else
			{
				reload = HandleWebErrors(state);
			}

			if(reload)
            {
				Startup(_systemInfo, _virtualAgentVm);
            }

			return reload;
		}

		/// <summary>
		/// NoError resets the count to 2, clears the texts and asks for a reload. Retried rechecks
		/// connectivity; back online, it re-enters as NoError through HandleErrorDialog, which
		/// reloads itself.
		/// </summary>
		public bool HandleNoInternetError(ErrorState state)
        {
			bool reload = false;
			switch (state)
			{
				case ErrorState.NoError:
					_errorRetriesAvailable = 2;
					ErrorTitleText = string.Empty;
					ErrorBodyText = string.Empty;
					reload = true;
					break;

				case ErrorState.Error:
					DisplayErrorById("InternetDisconnected_Title", "InternetDisconnectedWithRetryMsg");
					break;

				case ErrorState.Retried:
					if (!_connectionHelper.IsInternetAvailable())
					{
						// see if we have any retries left
						if (_errorRetriesAvailable > 0)
						{
							_errorRetriesAvailable--;
							DisplayErrorById("InternetDisconnected_Title", "InternetDisconnectedWithRetryMsg");
						}
						else
						{
							HandleErrorDialog(ErrorState.NoMoreRetries);
						}
					}
					else
					{
						HandleErrorDialog(ErrorState.NoError);
					}
					break;
				case ErrorState.NoMoreRetries:
					DisplayErrorById("InternetDisconnected_Title", "InternetDisconnectedNoRetryMsg");
					break;

				case ErrorState.Cancel:
					break;
			}
            return reload;
        }

		/// <summary>
		/// NoError calls Startup directly and returns false, so HandleErrorDialog does not start it
		/// a second time. After a NoError, two Retried states each return true for a reload, and a
		/// third shows the no-retry message.
		/// </summary>
		public bool HandleWebErrors(ErrorState state)
        {
			bool reload = false;
			switch (state)
			{
				case ErrorState.NoError:
					_errorRetriesAvailable = 2;
					ErrorTitleText = string.Empty;
					ErrorBodyText = string.Empty;
					Startup(_systemInfo, _virtualAgentVm);
					break;

				case ErrorState.Error:
					// Show error Modal based on Resource text
					DisplayErrorById("HTTPError_Title", "HTTPErrorWithRetry");
					break;

				case ErrorState.Retried:
					// see if we have any retries left
					if (_errorRetriesAvailable > 0)
					{
						// will reload the page
						_errorRetriesAvailable--;
						reload = true;
					}
					else
					{
						HandleErrorDialog(ErrorState.NoMoreRetries);
					}
					break;

				case ErrorState.NoMoreRetries:
					DisplayErrorById("HTTPError_Title", "HTTPErrorNoRetry");
					break;

				case ErrorState.Cancel:
					break;
			}
            return reload;
        }
		/// <summary>
		/// Posts the request through the provider and returns the redirect location, if any
		/// </summary>

		private static async Task<string> SendAsync(IHttpProvider client, HttpRequestMessage request, HttpCompletionOption option, CancellationToken ct, TimeSpan OnetimeTimeoutOverride = default(TimeSpan))
		{
			// Reconfigures the shared provider for each call from the request URI: the secure flag
			// follows the https scheme, default headers are cleared, and the Expect-Continue
			// header is turned off.
			Uri uri = request.RequestUri;
			string method = request.Method.Method.ToUpper();
			var logger = client.Logger;
			logger?.LogInfo(LogLevel.Trace, $"{method} {uri}");
			IHttpResponseMessage resp = null;
			try
			{
				logger?.LogInfo(LogLevel.Trace, $"timeout {OnetimeTimeoutOverride}");
				// Configure client based on request protocol and headers
				client.InitializeProtocolCapability(uri, true);
				client.IsSecure = (uri.Scheme == Uri.UriSchemeHttps);

				client.DefaultRequestHeaders.Clear();

				client.ExpectContinueHeader = false;

				// Apply special timeout override to this request if requested
				if (OnetimeTimeoutOverride == default(TimeSpan))
				{
					OnetimeTimeoutOverride = client.Timeout;
				}

				if (request.Content != null)
				{
					// The request body is buffered to bytes and rewrapped as provider content.
					// Header values are joined with commas, and Content-Type goes to its dedicated
					// property instead of the header list.
					using (var memStream = new System.IO.MemoryStream())
					{
						await request.Content.CopyToAsync(memStream);
						using (IHttpContent content = client.CreateContent(memStream.ToArray()))
						{
							foreach (var kvp in request.Content.Headers)
							{
								var firstValue = String.Join(",", kvp.Value);
								if (kvp.Key == "Content-Type")
								{
									content.ContentTypeHeader = firstValue;
								}
								else
								{
									content.Headers.Add(kvp.Key, firstValue);
								}
							}
							// Only POST is sent, so any other method leaves resp null.
							if (method == "POST")
							{
								resp = await client.PostAsync(uri, content, ct, OnetimeTimeoutOverride);
							}
						}
					}
				}

				// If there's an inner exception gum up the works
				if (resp != null && resp.LastError != null)
				{
					throw resp.LastError;
				}

				// Only a 302 with a non-empty Location header produces a result; a 200 or any
				// other status returns null.
				if (resp.StatusCode == 302)
				{
					string retVal = FindKeyFromHeaderIgnoreCase(resp, "Location");
					if (!string.IsNullOrEmpty(retVal))
					{
						return retVal;
					}
				}
			}
			catch (Exception ex)
			{
				logger?.LogException("ClientUtils.SendAsync resp:{resp}", ex);
			}

			return null;
		}
		/// <summary>
		/// Sha256 hash used for the HelpCenter server validation
		/// </summary>

		private string HashUrl(string url, string secret)
        {
			// SHA-256 over the UTF-8 bytes of url followed by secret gives 32 bytes, which encode
			// to a 44-character Base64 string.
			string base64Hash = "";

			using (SHA256 hash = SHA256.Create())
			{
				Encoding encode = Encoding.UTF8;
				Byte[] result = hash.ComputeHash(encode.GetBytes(url + secret));

				base64Hash = Convert.ToBase64String(result);
			}

			return base64Hash;
		}
/// <summary>
/// We need to case-insensitive dictionary search for the Location header. Sigh....
/// </summary>
private static string FindKeyFromHeaderIgnoreCase(IHttpResponseMessage resp, string key)
{
	// When no header matches, FirstOrDefault yields a default pair whose Key is null. A header
	// sent as "location" or "LOCATION" matches the same as "Location".
	var locationHeader = resp.Headers.FirstOrDefault(hdr => string.Equals(hdr.Key, key, StringComparison.OrdinalIgnoreCase));
	if(locationHeader.Key == null)		// See if we find a header case-insensitively that matches the key
		return null;
	    
	return locationHeader.Value;
}
	}
}
