/*
 * Talks to a consent service for the app. It keeps a per-install device id in app settings,
 * obtains a client-credentials access token, and sends or queries opt-in and opt-out consent
 * records for that id. InitializeSettings has to run first, because it supplies the settings file,
 * connection helper and common helper that later calls read, and fills GUID from storage or from
 * the app tracker. Initialize builds the REST client lazily, and the token, consent, search and
 * purpose calls share that client and one cached bearer token. LoadPeptoStatement records the
 * latest statement version in ConsentVersion and SaveConsentVersion persists it.
 * ShouldShowConsents later compares that stored version with the server's minimum version to
 * decide whether the consent screen appears again.
 */
using System;
using System.Threading.Tasks;
using IXVEVO.AlpacaService;
using IXVEVO.Jarvis.Http;
using IXVEVO.Jarvis.SysUtils;
using IXVEVO.AppTracking.Abstractions;
using IXVEVO.Jarvis.Storage;
using Newtonsoft.Json;
using IXVEVO.Jarvis.Discovery;
using IXVEVO.ExtensionsVm.Conventions;
using IXVEVO.Jarvis.Logger;
using System.IO;
using System.Net;
using System.Text;
using System.Linq;
using System.Globalization;
using IXVEVO.ExtensionsVm.PrinterControlContentVm.DataClasses;
using IXVEVO.ExtensionViewModels.CommonUi;

namespace IXVEVO.ExtensionsVm.Alpaca
{
    /// <summary>
    /// Bindable view model, so changes to GUID and ConsentVersion reach data-bound UI through
    /// OnPropertyChanged.
    /// </summary>
    public class AlpacaVm : BindableBase
    {
        private IHttpProvider _httpProvider;
        private ISystemInfo _systemInfo;
        /// <summary>
        /// Created once by Initialize. The network methods either call Initialize while this is
        /// null or use the client that already exists.
        /// </summary>
        private AlpacaSwaggerClient _swagger;
        private IAppSettings _appSettings;
        /// <summary>
        /// _connectionHelper and _commonHelper come from InitializeSettings and stay null until it
        /// runs.
        /// </summary>
        private IConnectionHelper _connectionHelper;

        private ContentCommonHelper _commonHelper;

        /// <summary>
        /// Cached Basic authorization header, built on first use by GetBase64AuthorizationString
        /// and never rebuilt afterwards.
        /// </summary>
        private string _auth;

        /// <summary>
        /// _versionString and _settingsFile are set by InitializeSettings, so the settings reads
        /// and writes use null for both until then.
        /// </summary>
        private string _versionString;
        private string _settingsFile;
        private string _guid;
        /// <summary>
        /// Bearer token from CreateToken; once set, every later request reuses it and nothing in
        /// this class clears it.
        /// </summary>
        private string _token;
        private string _consentVersion;

        public ILogHelper Logger { get; private set; }

        /// <summary>
        /// Device id sent as DataSubject.DeviceId and used in the search filter; the consent sends
        /// return false while it is null.
        /// </summary>
        public string GUID
        {
            get { return _guid; }
            set { _guid = value; OnPropertyChanged("GUID"); }
        }

        /// <summary>
        /// Version of the most recently loaded statement, set by LoadPeptoStatement and written to
        /// storage by SaveConsentVersion.
        /// </summary>
        public string ConsentVersion
        {
            get { return _consentVersion; }
            set { _consentVersion = value; OnPropertyChanged("ConsentVersion"); }
        }

        /// <summary>
        /// httpProvider, systemInfo and appSettings are required, while logHelper may be null, in
        /// which case every Logger?. call is skipped and the provider keeps its own logger.
        /// </summary>
        public AlpacaVm(IHttpProvider httpProvider, ISystemInfo systemInfo, IAppSettings appSettings, ILogHelper logHelper)
        {
            if (httpProvider == null)
                throw new ArgumentNullException("httpProvider");
            if (systemInfo == null)
                throw new ArgumentNullException("systemInfo");
            if (appSettings == null)
                throw new ArgumentNullException("appSettings");

            _httpProvider = httpProvider;
            _systemInfo = systemInfo;
            _appSettings = appSettings;

            Logger = logHelper;
            // Handing the same helper to the HTTP provider sends transport logging through the
            // same logger as this class.
            if (logHelper != null)
            {
                _httpProvider.Logger = logHelper;
            }
        }

        /// <summary>
        /// The null check makes repeat calls do nothing, so an existing client keeps its base URL
        /// and timeout.
        /// </summary>
        public void Initialize()
        {
            Logger?.LogEnter("");
            if (_swagger == null)
            {
                _swagger = new AlpacaSwaggerClient(_httpProvider);
                // "v1" is appended with no separator, so any slash between the server root and the
                // version has to be part of ALPACA_URL itself.
                _swagger.BaseUrl = CommonConventionsPerServer.Singleton.ALPACA_URL + "v1"; 

                // Passing null makes InitializeService use the BaseUrl assigned just above.
                InitializeService(null);
            }
            Logger?.LogExit("");
        }

        /// <summary>
        /// Stores the collaborators that later methods read, then loads or creates the device id.
        /// Returns GUID, which is null when neither loading nor creation produced one.
        /// SendPeptoConsentInfo, SearchForConsents, LoadPeptoStatement and ShouldShowConsents skip
        /// the network entirely while the connection helper is unset.
        /// </summary>
        public async Task<string> InitializeSettings(string versionString, string settingsFileName, IConnectionHelper connectionHelper, ContentCommonHelper commonHelper)
        {
            Logger?.LogEnter(messagePrefix: "InitializeSettings");
            _versionString = versionString;
            _settingsFile = settingsFileName;
            _connectionHelper = connectionHelper;
            _commonHelper = commonHelper;

            // Loading comes first so that an id saved on an earlier run is kept; a new one is
            // created only when no setting exists.
            if (!await LoadAlpacaGUID())
            {
                if (!await CreateAlpacaGUID())
                {
                    // A failed create is logged, not thrown, and GUID may still hold the tracker's
                    // value even though saving it failed.
                    Logger?.LogError("CreateAlpacaGUID failed !!");
                }
            }

            Logger?.LogExit(messagePrefix: "InitializeSettings");
            return GUID;
        }

        /// <summary>
        /// Takes the device id from the app tracker and persists it under "AlpacaId" together with
        /// the current version string. Returns false without saving when the tracker gives null,
        /// otherwise the result of the save.
        /// </summary>
        public async Task<bool> CreateAlpacaGUID()
        {
            Logger?.LogEnter(messagePrefix: "CreateAlpacaGUID");
            GUID = await TrackerSingleton.GetAppDeployedUuid(); 

            bool result = GUID != null ? await _appSettings.SaveAppSetting(_settingsFile, _versionString, "AlpacaId", GUID) : false;
            Logger?.LogExit(messagePrefix: "CreateAlpacaGUID");
            return result;
        }

        /// <summary>
        /// Reads the "AlpacaId" setting. A missing setting returns false and leaves GUID unchanged;
        /// a present one copies its value into GUID, raising a property change, even if that value
        /// is empty.
        /// </summary>
        public async Task<bool> LoadAlpacaGUID()
        {
            Logger?.LogEnter(messagePrefix: "LoadAlpacaGUID");
            Setting guid = await _appSettings.GetAppSetting(_settingsFile, "AlpacaId");

            if (guid == null)
            {
                Logger?.LogInfo(LogLevel.Debug, "No GUID loaded!");
                Logger?.LogExit(messagePrefix: "LoadAlpacaGUID");
                return false;
            }

            GUID = guid.SettingValue;
            Logger?.LogInfo(LogLevel.Debug, "GUID loaded: " + GUID);
            Logger?.LogExit(messagePrefix: "LoadAlpacaGUID");
            return true;
        }

        /// <summary>
        /// Sends one opt-in consent for the basic-function purpose, with no internet check. The
        /// post-decrement test runs the body for retryCount 3, 2 and 1, so there are at most three
        /// attempts. Only HTTP 500 leads to another attempt, after a 2 s pause; success or any
        /// other status ends the loop. Because the try surrounds the whole loop, an exception
        /// abandons all remaining attempts and returns false.
        /// </summary>
        public async Task<bool> SendBasicConsentInfo()
        {
            Logger?.LogEnter(messagePrefix: "SendBasicConsentInfo");
            bool result = false;

            if (_swagger == null)
            {
                Initialize();
            }

            // The 30 s timeout is reapplied on every call and copied to the provider, so both
            // layers use the same limit.
            _swagger.Timeout = TimeSpan.FromSeconds(30);
            _httpProvider.Timeout = _swagger.Timeout;

            // A token is requested only when none is cached, and if that request reports failure
            // the method returns false before building any consent.
            if (_token == null)
            {
                if (!await CreateToken()) return false;
            }

            try
            {
                Consents consent = new Consents();
                consent.Action = ConsentsAction.Opt_in;
                consent.PurposeId = "bizops.device.basicfunct.-.hpsmart.print.npf";
                DataSubject ds = new DataSubject();
                ds.Address = new Address();
                // Country comes from the current region and locale from the current language, both
                // sent as returned.
                ds.Address.Country = _systemInfo.GetCurrentRegion();

                // Without a device id no request is made and the method returns false.
                if (GUID != null)
                    ds.DeviceId = GUID;
                else
                    return false;

                consent.DataSubject = ds;
                Verbiage v = new Verbiage();
                v.Locale = _systemInfo.GetCurrentLanguage();
                // The verbiage version is fixed at "1" here and does not depend on ConsentVersion.
                v.Version = "1";
                consent.Verbiage = v;

                int retryCount = 3;
                while (retryCount-- > 0)
                {
                    var response = await _swagger.AddConsentsAsync("Bearer " + _token, consent, "");
                    // Success needs both status 200 and at least one returned record; a 200 with a
                    // null or empty result falls to the final else and stops the loop.
                    if (response.StatusCode == (int)HttpStatusCode.OK && response.Result?.Any() == true)
                    {
                        var item = response.Result.First();
                        Logger?.LogInfo(LogLevel.Debug, "Alpaca basic consent transaction completed successfully \nclientId:" + item.ClientId + ", action:" + item.Action + ", purposeId:" + item.PurposeId + ", deviceId:" + item.DataSubject.DeviceId + "country:" + item.DataSubject.Address.Country + ", locale:" + item.Verbiage.Locale + ", version:" + item.Verbiage.Version);
                        result = true;
                        break;
                    }
                    else if (response.StatusCode == (int)HttpStatusCode.InternalServerError)
                    {
                        Logger?.LogError($"Alpaca Basic consent transaction failed. statuscode:{response.StatusCode}. Retrying call...");
                        await Task.Delay(2000);  
                    }
                    else
                    {
                        Logger?.LogError($"Alpaca Basic consent transaction failed. statuscode:{response.StatusCode}");
                        result = false;
                        break;
                    }
                }
            }
            catch (ApiException ex)
            {
                Logger?.LogException($"caught SwaggerException statuscode:{ex.StatusCode}", ex);
                result = false;
            }
            catch (Exception ex)
            {
                Logger?.LogException("caught exception ", ex);
                result = false;
            }

            Logger?.LogExit(messagePrefix: "SendBasicConsentInfo");
            return result;
        }

        /// <summary>
        /// Sends the telemetry purpose consent: true sends opt-in, false sends opt-out, and null
        /// returns false before any consent request, though a token may already have been fetched.
        /// Returns false without sending when there is no connection helper or no internet.
        /// </summary>
        public async Task<bool> SendPeptoConsentInfo(bool? optIn)
        {
            Logger?.LogEnter($"SendPeptoConsentInfo. OptIn value passed: optIn:{(optIn == null ? "null" : "not null")} value:{optIn == true}");
            bool result = false;

            if (_connectionHelper != null && _connectionHelper.IsInternetAvailable())
            {
                if (_swagger == null)
                {
                    Initialize();
                }

                _swagger.Timeout = TimeSpan.FromSeconds(30);
                _httpProvider.Timeout = _swagger.Timeout;

                if (_token == null)
                {
                    if (!await CreateToken()) return false; 
                }

                try
                {
                    Consents consent = new Consents();
                    if (optIn == true)
                        consent.Action = ConsentsAction.Opt_in;
                    else if(optIn == false)
                        consent.Action = ConsentsAction.Opt_out;
                    else
                        return false;

                    consent.PurposeId = "prodsupport.device.telemetry.-.hpsmart.print.google";
                    DataSubject ds = new DataSubject();
                    ds.Address = new Address();
                    ds.Address.Country = _systemInfo.GetCurrentRegion();

                    if (GUID != null)
                        ds.DeviceId = GUID;
                    else
                        return false;

                    consent.DataSubject = ds;
                    Verbiage v = new Verbiage();
                    v.Locale = _systemInfo.GetCurrentLanguage();
                    v.Version = "1";
                    consent.Verbiage = v;

                    int retryCount = 3;
                    var done = false;

                    // Pre-decrement loop: retryCount takes the values 2, 1 and 0, giving three
                    // attempts. Unlike the basic consent, an unexpected status or a thrown
                    // exception does not end the loop; it is logged and the next attempt starts at
                    // once, while a 500 waits 2 s first.
                    while (!done && --retryCount >= 0)
                    {
                        try
                        {
                            var response = await _swagger.AddConsentsAsync("Bearer " + _token, consent, "");
                            if (response.StatusCode == (int)HttpStatusCode.OK && response.Result?.Any() == true)
                            {
                                var item = response.Result.First();
                                Logger?.LogInfo(LogLevel.Debug, "Alpaca Pepto consent transaction completed successfully \nclientId:" + item.ClientId + ", action:" + item.Action + ", purposeId:" + item.PurposeId + ", deviceId:" + item.DataSubject.DeviceId + "country:" + item.DataSubject.Address.Country + ", locale:" + item.Verbiage.Locale + ", version:" + item.Verbiage.Version);
                                result = true;
                                done = true;
                                break;
                            }
                            else if (response.StatusCode == (int)HttpStatusCode.InternalServerError)
                            {
                                Logger?.LogError($"Alpaca Pepto consent transaction failed. statuscode:{response.StatusCode}. Retrying call...");
                                await Task.Delay(2000);
                            }
                            else
                            {
                                Logger?.LogError($"Alpaca Pepto consent transaction failed. statuscode:{response.StatusCode}");
                                result = false;
                            }
                        }
                        catch (ApiException ex)
                        {
                            Logger?.LogException($"caught SwaggerException statuscode:{ex.StatusCode}", ex);
                            result = false;
                        }
                        catch (Exception ex)
                        {
                            Logger?.LogException("caught exception ", ex);
                            result = false;
                        }

                    }

                }
                catch (Exception ex)
                {
                    // Catches failures raised while building the consent, such as from the system
                    // info calls, since per-attempt errors are handled inside the loop.
                    Logger?.LogException("caught exception outside", ex);
                    result = false;
                }

               
            }
            Logger?.LogExit(messagePrefix: "SendPeptoConsentInfo");
            return result;
        }

        /// <summary>
        /// Returns the stored "AlpacaPeptoBackupSetting" record, or null when no such setting
        /// exists; nothing in this class writes that key.
        /// </summary>
        public async Task<Setting> LoadAlpacaCallResult()
        {
            Logger?.LogEnter(messagePrefix: "LoadAlpacaCallResult");
            Setting value = await _appSettings.GetAppSetting(_settingsFile, "AlpacaPeptoBackupSetting");

            Logger?.LogExit(messagePrefix: "LoadAlpacaCallResult");
            return value != null ? value : null; ;
        }

        /// <summary>
        /// Sends only the telemetry consent, and its result is this method's result; a failure is
        /// logged at info level rather than thrown.
        /// </summary>
        public async Task<bool> SendAlpacaConsents(bool? appTrackingOptin)
        {
            Logger?.LogEnter($"SendAlpacaConsents. AppTracking value passed in: {appTrackingOptin}");

            bool callPepto = await SendPeptoConsentInfo(appTrackingOptin);
            if (!callPepto)
            {
                Logger?.LogInfo(LogLevel.Info, "Alpaca communcation has failed.");
            }
            Logger?.LogExit(messagePrefix: "SendAlpacaConsents");
            return callPepto;
        }

        /// <summary>
        /// Queries the latest active opt-in records for this device id with exact purpose matching.
        /// Returns null without a connection helper, without internet, or when the token request
        /// fails. It neither calls Initialize nor sets the timeout, so it uses the client and
        /// limits left by earlier calls.
        /// </summary>
        public async Task<SearchResponse> SearchForConsents()
        {
            Logger?.LogEnter(messagePrefix: "SearchForConsents");
            SearchResponse swagResult = null;
            SwaggerResponse<SearchResponse> swagResponse = null;

            if (_connectionHelper != null && _connectionHelper.IsInternetAvailable())
            {

                if (_token == null)
                {
                    if (!await CreateToken())
                    {
                        Logger?.LogExit("SearchForConsents null");
                        return null;
                    }
                }

                if (_token != null)
                {
                    int retries = 3;
                    // Retries only while no response object has arrived. A thrown attempt leaves
                    // swagResponse null and the loop tries again, up to three times, while any
                    // response, whatever its status, ends the loop.
                    while (--retries >= 0 && swagResponse == null)
                    {
                        try
                        {
                            var search = new Search();
                            search.PurposeSearchType = SearchPurposeSearchType.Equal;
                            search.Active = SearchActive.True;
                            search.Latest = true;
                            search.Action = SearchAction.Opt_in;
                            // The filter is a plain expression string; a null GUID leaves it as
                            // "deviceId eq " followed by nothing.
                            search.Filter = "deviceId eq " + GUID;
                            swagResponse = await _swagger.SearchConsentsAsync("Bearer " + _token, search, "");
                        }
                        catch (ApiException exc)
                        {
                            Logger?.LogException(exc.Message, exc);
                        }
                        catch (Exception e)
                        {
                            Logger?.LogException(e.Message, e);
                        }
                    }

                    if (swagResponse != null)
                    {
                        // The record count is logged and the whole SearchResponse is returned to
                        // the caller.
                        Logger?.LogInfo(LogLevel.Debug, $"Success, {swagResponse.Result.Records.Count} Alpaca logs found.");
                        swagResult = swagResponse.Result;
                    }
                    else
                    {
                        Logger?.LogInfo(LogLevel.Debug, "Failure, no Alpaca logs found.");
                        swagResult = null;
                    }
                }
            }
            Logger?.LogExit(messagePrefix: $"SearchForConsents result:{swagResult}");
            return swagResult;
        }

        /// <summary>
        /// Fetches the telemetry purpose text in the current language and treats the last returned
        /// record as the latest. It stores that record's version in ConsentVersion and wraps its
        /// statement in a minimal HTML page. Returns null when offline or after three attempts
        /// without a usable result.
        /// </summary>
        public async Task<string> LoadPeptoStatement()
        {
            Logger?.LogEnter(messagePrefix: "LoadPeptoStatement");
            string statementHtml = null;

            if (_connectionHelper != null && _connectionHelper.IsInternetAvailable())
            {

                if (_swagger == null)
                {
                    Initialize();
                }

                _swagger.Timeout = TimeSpan.FromSeconds(30);
                _httpProvider.Timeout = _swagger.Timeout;

                if (_token == null)
                {
                    if (await CreateToken() == false)
                    {
                        Logger?.LogExit(messagePrefix: "LoadPeptoStatement null");
                        statementHtml = null;
                    }
                }

                var retries = 3;
                // Loops until a page is built or three attempts have passed; a null response or
                // null Result leaves statementHtml null and starts the next attempt immediately,
                // with no delay.
                while (--retries >= 0 && statementHtml == null)
                {
                    try
                    {
                        // The language is lower-cased before being sent as the locale.
                        // ShouldShowConsents passes the stored version in the position where this
                        // call passes an empty string.
                        var result = await _swagger.GetPurposesAsync("prodsupport.device.telemetry.-.hpsmart.print.google", "Bearer " + _token, _systemInfo.GetCurrentLanguage().ToLower(), "", null, "");
                        if (result != null && result.Result != null)
                        {
                            // The last record is taken as the newest, so three records give index
                            // 2. An empty list gives index -1, whose access throws; the catch
                            // below logs it and the loop tries again.
                            int lastIndex = result.Result.Records.Count - 1;
                            // Setting ConsentVersion raises its property change before the HTML is
                            // built, so the version updates even if building the page later
                            // throws.
                            ConsentVersion = result.Result.Records[lastIndex].Verbiage.Version;
                            Logger?.LogInfo(LogLevel.Debug, "Latest ConsentVersion result: " + ConsentVersion);

                            StringBuilder Body = new StringBuilder();
                            Body.Append("<html>");
                            Body.Append("<body>");
                            // Reading through a StringReader returns the same text, which is then
                            // inserted as raw markup without escaping.
                            StringReader sreader = new StringReader(result.Result.Records[lastIndex].Verbiage.Statement);
                            string statement = sreader.ReadToEnd();
                            sreader.Close();
                            // Wraps the statement in a centered, word-wrapping div with a fixed
                            // font family and 14px size, giving html, body, div, statement and
                            // closing tags in that order.
                            string head = "<div style=\"word-wrap:break-word;text-align:center;align-items:center;justify-content:center;font-family:'IXVEVO Simplified Light';font-size:14px\">";
                            string tail = "</div>";
                            string result1 = string.Concat(head + statement + tail);
                            Body.Append(result1);
                            Body.Append("</body>");
                            Body.Append("</html>");
                            statementHtml = Body.ToString();
                        }
                    }
                    catch (ApiException ex)
                    {
                        Logger?.LogException($"caught SwaggerException statuscode:{ex.StatusCode}", ex);
                    }
                    catch (Exception e)
                    {
                        Logger?.LogException("caught exception ", e);
                    }
                }

                
              
            }
            Logger?.LogExit(messagePrefix: "LoadPeptoStatement");
            return statementHtml;
        }

        /// <summary>
        /// Returns false when offline or without a connection helper. During an upgrade, a stored
        /// "AppUsageDataOptin" flag that is not true shows consents without asking the server.
        /// Otherwise consents are shown when there is no stored version or no token, or when the
        /// server's minimum version is above the stored one.
        /// </summary>
        public async Task<bool> ShouldShowConsents(bool isUpgrading)
        {
            Logger?.LogEnter(messagePrefix: "ShouldShowConsents");
            bool shouldShow = false;

            if (_connectionHelper != null && _connectionHelper.IsInternetAvailable())
            {

                if (_swagger == null)
                {
                    Initialize();
                }

                _swagger.Timeout = TimeSpan.FromSeconds(30);
                _httpProvider.Timeout = _swagger.Timeout;

                if (_token == null)
                {
                    // The token result is not checked here; a null token later routes to the
                    // branch that shows consents.
                    await CreateToken();
                }

                Logger?.LogInfo(LogLevel.Info, "_token = " + (string.IsNullOrEmpty(_token) ? "NullOrEmpty" : "Non-null"));

                if (isUpgrading)
                {
                    // Needs _commonHelper from InitializeSettings. A false result, which the log
                    // message treats as either not opted in or no setting, shows consents.
                    if (!await _commonHelper.GetSettingAsBool("AppUsageDataOptin"))
                    {
                        Logger?.LogInfo(LogLevel.Info, "Either not optedin or no setting exists. Show consents.");
                        shouldShow = true;
                    }
                }

                if (!shouldShow)
                {
                    //get previous consent version
                    string consentVersion = await LoadConsentVersion();
                    Logger?.LogInfo(LogLevel.Info, "consentVersion = " + (string.IsNullOrEmpty(consentVersion) ? "NullOrEmpty" : consentVersion));

                    if (!string.IsNullOrEmpty(consentVersion) && _token != null)
                    {

                        int retries = 3;
                        var done = false;
                        SwaggerResponse<PurposeIdResponse> swagResponse = null;
                        // Up to three attempts. A non-null response with a result sets done, so
                        // the loop ends after that attempt even if the comparison below throws and
                        // shouldShow stays false.
                        while (--retries >= 0 && !done)
                        {
                            try
                            {
                                swagResponse = await _swagger.GetPurposesAsync("prodsupport.device.telemetry.-.hpsmart.print.google", "Bearer " + _token, _systemInfo.GetCurrentLanguage().ToLower(), consentVersion, null, "");
                                if (swagResponse != null && swagResponse.Result != null)
                                {
                                    done = true;
                                    // Both versions are parsed as floats with the invariant
                                    // culture, so a dot is the decimal separator on every device
                                    // locale. Stored "1.0" with MinVersion "1.5" gives 1.5 > 1.0
                                    // and shows consents; MinVersion "1" against "1.0" does not.
                                    // This uses record 0, while LoadPeptoStatement uses the last
                                    // record.
                                    if (float.Parse(swagResponse.Result.Records[0].Verbiage.MinVersion, CultureInfo.InvariantCulture) > float.Parse(consentVersion, CultureInfo.InvariantCulture))
                                    {
                                        //pepto consent statement version has been incremeneted. Must show consents agian so user can reevaluate.
                                        Logger?.LogInfo(LogLevel.Info, "New consent minimum version: " + swagResponse.Result.Records[0].Verbiage.MinVersion + ". Show new consents");
                                        shouldShow = true;
                                        break;
                                    }
                                    else
                                    {
                                        Logger?.LogInfo(LogLevel.Info, "No new consent update required. Do not show consents");
                                        shouldShow = false;
                                    }
                                }
                            }
                            catch (ApiException exc)
                            {
                                Logger?.LogException($"caught SwaggerException statuscode:{exc.StatusCode}", exc);
                            }
                            catch (Exception ex)
                            {
                                Logger?.LogException("caught exception ", ex);
                            }
                        }
                    }
                    else
                    {
                        // Reached when consents were not already chosen by the upgrade check and
                        // either nothing was stored or no token exists; showing consents is the
                        // fallback.
                        Logger?.LogInfo(LogLevel.Info, "No previous consent recorded or no token. Show consents.");
                        shouldShow = true;
                    }
                }
            }
            Logger?.LogExit("ShouldShowConsents: result = " + shouldShow.ToString());
            return shouldShow;
        }

        /// <summary>
        /// Reads the previously saved consent version through the common helper, so
        /// InitializeSettings must have supplied that helper first.
        /// </summary>
        public async Task<string> LoadConsentVersion()
        {
            Logger?.LogEnter("LoadConsentVersion");
            string cv = await _commonHelper.GetConsentVersion();
            Logger?.LogExit("LoadConsentVersion");
            return cv;
        }

        /// <summary>
        /// Persists whatever ConsentVersion holds, including null, so it should follow
        /// LoadPeptoStatement, which sets that value.
        /// </summary>
        public async Task<bool> SaveConsentVersion()
        {
            Logger?.LogEnter(messagePrefix: "SaveConsentVersion");
            bool result = await _commonHelper?.SaveConsentVersion(ConsentVersion);
            Logger?.LogExit(messagePrefix: "SaveConsentVersion");

            return result;
        }

        /// <summary>
        /// Sets up the client's protocol handling for the given URI, or for the client's BaseUrl
        /// when null, with redirects allowed, then applies a 30 s timeout to provider and client.
        /// It reads _swagger, so Initialize calls it only after creating the client and assigning
        /// BaseUrl.
        /// </summary>
        private void InitializeService(string baseUri)
        {
            Logger?.LogEnter("baseUri passed in:" + baseUri);
            _swagger.Client.InitializeProtocolCapability(new Uri(baseUri ?? _swagger.BaseUrl), allowRedirect: true);
            _httpProvider.Timeout = TimeSpan.FromSeconds(30);
            _swagger.Timeout = _httpProvider.Timeout;
            Logger?.LogExit("baseUri:" + _swagger.BaseUrl + " Timeout:30sec");
        }

        /// <summary>
        /// Joins client id and secret with a colon, encodes the text as UTF-8 and then Base64, as
        /// HTTP Basic authentication defines, and caches the header in _auth.
        /// </summary>
        private string GetBase64AuthorizationString()
        {
            Logger?.LogEnter(messagePrefix: "GetBase64AuthorizationString");

            if (_auth == null)
            {
                var byteArray = Encoding.UTF8.GetBytes(CommonConventionsPerServer.Singleton.HELPCENTER_CLIENT_ID + ":" + CommonConventionsPerServer.Singleton.HELPCENTER_CLIENT_SECRET);
                _auth = "Basic " + Convert.ToBase64String(byteArray); 
            }

            Logger?.LogExit(messagePrefix: "GetBase64AuthorizationString");
            return _auth;
        }

        /// <summary>
        /// Requests a client-credentials token with a fixed scope and keeps it in _token. There are
        /// three attempts, with retryCount at 2, 1 and 0: the loop stops at the first 200, waits 2
        /// s after a 500, and retries at once after any other status. A thrown exception ends all
        /// attempts and returns false.
        /// </summary>
        private async Task<bool> CreateToken()
        {
            Logger?.LogEnter(messagePrefix: "CreateToken");

            try
            {
                int retryCount = 3;
                var done = false;

                while (--retryCount >= 0 && !done)
                {
                    // The header comes from the cached getter on each attempt, so the credentials
                    // are encoded only once per instance.
                    var response = await _swagger.CreateTokenAsync(GetBase64AuthorizationString(), "client_credentials", Scope.Profile_email_address_consent_country); 
                    if (response.StatusCode == (int)HttpStatusCode.OK)
                    {
                        // Only Access_token is read from the response, and every later request
                        // reuses it.
                        _token = response.Result.Access_token;
                        done = true;
                    }
                    else if (response.StatusCode == (int)HttpStatusCode.InternalServerError)
                    {
                        Logger?.LogError($"Alpaca token create transaction failed. statuscode:{response.StatusCode}. Retrying call...");
                        await Task.Delay(2000);
                    }
                    else
                    {
                        Logger?.LogError($"Alpaca token create transaction failed. statuscode:{response.StatusCode}.");
                    }
                }

            }
            catch (ApiException ex)
            {
                Logger?.LogException(ex.Message, ex);
                Logger?.LogExit(messagePrefix: "CreateToken");
                return false;
            }
            catch (Exception ex)
            {
                Logger?.LogException(ex.Message, ex);
                Logger?.LogExit(messagePrefix: "CreateToken");
                return false;
            }

            Logger?.LogExit("CreateToken success");
            return true;
        }
    }
}
