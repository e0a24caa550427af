using System;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json;
using IXVEVO.SuppliesSubscription.Abstractions;
using IXVEVO.Jarvis.SysUtils;
using IXVEVO.Jarvis.Http;
using IXVEVO.Jarvis.Logger;

namespace IXVEVO.SuppliesSubscription.Shared
{
    /// <summary>
    /// Auto Replenishment Service interface
    /// </summary>
    public class AutoReplenishmentService : IAutoReplenishmentService
    {
        /// <summary>
        /// Sent as the x-api-key header on every request.
        /// </summary>
        private readonly string _arsApiKey;
        private readonly string _arsBaseUrl;
        private ILogHelper _logHelper;
        /// <summary>
        /// Country and language are read once and reused for the life of this instance.
        /// </summary>
        private bool _commonRequestDataInitialized;
        private string _osCountry;
        private string _appLang;
        private IHttpProvider _httpProvider;
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="arsApiKey">ARS api key to be used for all ARS API calls</param>
        /// <param name="arsUrl">ARS host url</param>
        /// <param name="httpProvider">IHttpProvider instance</param>
        /// <param name="isTestMode">Indicate if client is in dev or test mode. Value of this flag is set to true when client is used for unit testing.</param>
        public AutoReplenishmentService (string arsApiKey, string arsUrl, IHttpProvider httpProvider, bool isTestMode, ILogHelper logHelper)
        {
            // The log helper may be null; every log call below uses null checks for that reason.
            if (arsApiKey == null)
            {
                throw new System.ArgumentNullException("arsApiKey");
            }
            if (arsUrl == null)
            {
                throw new System.ArgumentNullException("arsUrl");
            }
            if (httpProvider == null)
            {
                throw new System.ArgumentNullException("httpProvider");
            }

            _arsApiKey = arsApiKey;
            _httpProvider = httpProvider;
            _logHelper = logHelper;

            // Test mode ignores the supplied url and always uses the fixed test host.
            if (isTestMode)
            {
                _arsBaseUrl = "https://ars-test.example/autoreplenishment";
            }
            else
            {
                _arsBaseUrl = arsUrl;
            }
        }

        /// <summary>
        /// Logging helper for logging messages from the client
        /// </summary>
        public ILogHelper LogHelper { get { return _logHelper; } set { _logHelper = value; } }

        /// <summary>
        /// Confirms device Enrollment in ARS
        /// </summary>
        /// <param name="deviceMakeAndModel">Make & model of the device</param>
        /// <param name="deviceSerialNumber">Device serial number</param>
        /// <param name="deviceProductNumber">Device product number</param>
        /// <param name="deviceRegion">Device region.</param>
        /// <returns>true if device is already enrolled in ARS</returns>
        public async Task<bool> IsDeviceEnrolled(string deviceMakeAndModel,
                                                 string deviceSerialNumber,
                                                 string deviceProductNumber,
                                                 string deviceRegion)
        {
            // Enrollment is inferred from the reply, not read from an explicit flag.
            _logHelper?.LogEnter("AutoReplenishmentService::IsDeviceEnrolled");

            bool isEnrolled = false;

            // Null here covers every failure case: missing input, HTTP error, parse error or an
            // empty reply, so all of them yield false.
            ServiceManagementInfo serviceInfo =
                await GetServiceManagementInfo(deviceMakeAndModel, deviceSerialNumber, deviceProductNumber, deviceRegion);

            // if we get back valid information, then device is assumed to be enrolled with ARS.
            if (serviceInfo != null &&
                serviceInfo.serviceSettings != null &&
                !String.IsNullOrEmpty(serviceInfo.serviceSettings.url))
            {
                isEnrolled = true;
                _logHelper?.LogInfo(LogLevel.Debug, "AutoReplenishmentService::IsDeviceEnrolled - Device is enrolled in ARS");
            }

            _logHelper?.LogExit("AutoReplenishmentService::IsDeviceEnrolled");

            return isEnrolled;
        }

        /// <summary>
        /// Get's device specific ARS information that is relevant to client
        /// </summary>
        /// <param name="deviceMakeAndModel">Make & model of the device</param>
        /// <param name="deviceSerialNumber">Device serial number</param>
        /// <param name="deviceProductNumber">Device product number</param>
        /// <param name="deviceRegion">Device region</param>
        /// <returns>Device specific ARS management information</returns>
        public async Task<ServiceManagementInfo> GetServiceManagementInfo(string deviceMakeAndModel,
                                                                          string deviceSerialNumber,
                                                                          string deviceProductNumber,
                                                                          string deviceRegion)
        {
            _logHelper?.LogEnter("AutoReplenishmentService::GetServiceManagementInfo");

            ServiceManagementInfo serviceMgmtInfo = null;

            // Region is not checked; an empty or null region is sent as an empty country value.
            if (!String.IsNullOrEmpty(deviceSerialNumber) &&
                !String.IsNullOrEmpty(deviceMakeAndModel) &&
                !String.IsNullOrEmpty(deviceProductNumber))
            {
                // create complete url since client will use the url to get data.
                Uri fullUrl = new Uri(_arsBaseUrl + "/api/v1/servicemanagement");

                // Must run before the body is built, since the body uses the cached country and
                // language.
                InitializeCommonRequestData();

                // Create request body.
                string requestBodyContent = string.Format(
                    "{{\r\n" +
                    "  \"printer\":\r\n" +
                    "  {{\r\n" +
                    "    \"printerSerialNumber\":\"{0}\",\r\n" +
                    "    \"printerMakeAndModel\":\"{1}\",\r\n" +
                    "    \"printerProductNumber\":\"{2}\",\r\n" +
                    "    \"country\":\"{3}\"\r\n" +
                    "  }},\r\n" +
                    "  \"user\":\r\n" +
                    "  {{\r\n" +
                    "    \"country\":\"{4}\",\r\n" +
                    "    \"language\":\"{5}\"\r\n" +
                    "  }}\r\n" +
                    "}}",
                    deviceSerialNumber, deviceMakeAndModel, deviceProductNumber, deviceRegion, _osCountry, _appLang);

                try
                {
                    // Reconfigures the shared provider on every call, so a default x-api-key
                    // header is added again on each request.
                    InitializeProvider(fullUrl);

                    var content = _httpProvider.CreateContent(requestBodyContent);
                    content.ContentTypeHeader = "application/json";

                    // A zero TimeSpan is passed; the 30 second timeout set in InitializeProvider
                    // is the one configured on the provider.
                    using (var responseMessage = await _httpProvider.PostAsync(
                           fullUrl, content, System.Threading.CancellationToken.None, new TimeSpan()))
                    {
                        if (responseMessage != null)
                        {
                            _logHelper?.LogInfo(LogLevel.Debug,
                                "AutoReplenishmentService::GetServiceManagementInfo response status = " + responseMessage.StatusCode.ToString());

                            // Throws on a non-success status, which the catch below turns into a
                            // null result.
                            responseMessage.EnsureSuccessStatusCode();

                            // get string
                            string serviceResponse = await responseMessage.Content.ReadAsStringAsync();

                            // turn into object
                            serviceMgmtInfo = JsonConvert.DeserializeObject<ServiceManagementInfo>(serviceResponse);

                        }
                    }
                }
                catch (System.Net.Http.HttpRequestException webEx)
                {
                    // Exceptions are logged and swallowed so callers only ever see a null result,
                    // never an exception.
                    _logHelper?.LogException("AutoReplenishmentService::GetServiceManagementInfo http exception occurred", webEx);
                }
                catch (Exception ex)
                {
                    _logHelper?.LogException("AutoReplenishmentService::GetServiceManagementInfo exception occurred", ex);
                }
            }
            else
            {
                _logHelper?.LogError("AutoReplenishmentService::GetServiceManagementInfo - Device MakeAndModel or serial number is empty.");
            }

            _logHelper?.LogExit("AutoReplenishmentService::GetServiceManagementInfo");

            return serviceMgmtInfo;
        }

        #region Private Methods

        /// <summary>
        /// Fills the cached country and language on first use only; later calls change nothing even
        /// if the system culture changes.
        /// </summary>
        private void InitializeCommonRequestData()
        {
            _logHelper?.LogEnter("InitializeCommonRequestData");
            if (!_commonRequestDataInitialized)
            {
                HPSystemUtilities sysUtils = new HPSystemUtilities();
                _osCountry = sysUtils.SystemInfo.GetCurrentRegion();
                _appLang = SuppliesSubsciptionUtils.GetAppLanguage();

                // Get the language code from the full language string, Ex: Get "en" from "en-US"
                _appLang = _appLang.Split(new char[] { '-' }).Length == 2 ? _appLang.Split(new char[] { '-' })[0] :
                           _appLang.Split(new char[] { '-' }).Length == 3 ? _appLang.Split(new char[] { '-' })[0] : _appLang;


                _commonRequestDataInitialized = true;
            }
            _logHelper?.LogExit("InitializeCommonRequestData");
        }

        /// <summary>
        /// Port 80 is set even for https links; what the provider does with it depends on the
        /// protocol setup above.
        /// </summary>
        private void InitializeProvider(Uri requestUri)
        {
            _logHelper?.LogEnter("InitializeProvider requestUri:" + requestUri.AbsolutePath);
            _httpProvider.InitializeProtocolCapability(requestUri, true);
            _httpProvider.Port = 80;
            _httpProvider.Timeout = new TimeSpan(0, 0, 30);
            _httpProvider.ExpectContinueHeader = false;
            _httpProvider.AddDefaultRequestHeader("x-api-key", _arsApiKey);
            _logHelper?.LogExit("InitializeProvider");
        }

        #endregion
    }
}
