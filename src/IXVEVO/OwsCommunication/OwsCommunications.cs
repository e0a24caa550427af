/*
 * Runs a printer's setup session or a user's onboarding session against the OWS service. The two
 * Initialize methods build the app and device data, the Create methods open a session and record
 * its address, GetSetupCommands fetches the pending actions, and SetActionCompletion posts each
 * result back along with the current session data. EndOwsSession and CancelSession only act on
 * InstallSessionUrl, which is set only by GetSessionUrl, so that call must come first. Every
 * request goes through SendForJson, which turns any failure into null and stores the reason in
 * _lastError.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using IXVEVO.ExtensionsVm.Conventions;
using IXVEVO.Jarvis.Auth;
using IXVEVO.Jarvis.DeviceSvcs;
using IXVEVO.Jarvis.Discovery;
using IXVEVO.Jarvis.Http;
using IXVEVO.Jarvis.Logger;
using IXVEVO.Jarvis.Storage;
using IXVEVO.Jarvis.SysUtils;
using IXVEVO.OwsCommunication.Abstractions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace IXVEVO.OwsCommunication
{
    /// <summary>
    /// The client of the OWS (online web setup) service at OWS_BASE_URL: it creates a printer's
    /// setup session or a user's onboarding session, fetches the actions the session hands out,
    /// reports each action's completion with the session data, and ends the session. A request that
    /// fails gives null or false; the reason is kept for DisplayError.
    /// </summary>
    public class OwsCommunications : IOwsCommunication
    {
        public delegate void UserOnboardingCompletedEventHandler(object sender, EventArgs e);

        private const string StateKey = "state";
        private const string SessionKey = "session";
        private const string FirstPrintFileName = "FirstPrint.pdf";

        private readonly IHttpProvider _httpProvider;
        private readonly ISystemInfo _systemInfo;
        private readonly ILogHelper _logger;
        private readonly Uri _baseUri;
        /// <summary>
        /// Holds the reason for the most recent failure, either an HTTP status with its reason
        /// phrase or an exception message; a later success does not clear it, so DisplayError may
        /// report an older failure.
        /// </summary>
        private string _lastError;

        /// <summary>
        /// The logger may be null, and every log call uses ?. for that reason. The Uri constructor
        /// throws if OWS_BASE_URL is not a valid absolute address.
        /// </summary>
        public OwsCommunications(IHttpProvider httpProvider, ISystemInfo systemInfo, ILogHelper logger)
        {
            if (httpProvider == null)
            {
                throw new ArgumentNullException(nameof(httpProvider));
            }
            if (systemInfo == null)
            {
                throw new ArgumentNullException(nameof(systemInfo));
            }
            _httpProvider = httpProvider;
            _systemInfo = systemInfo;
            _logger = logger;
            _baseUri = new Uri(CommonConventionsPerServer.Singleton.OWS_BASE_URL);
        }

        public event UserOnboardingCompletedEventHandler OnUserOnboardingCompleted;

        public DeviceDataContract CurrentDevice { get; set; }

        public OwsSessionData SessionData { get; set; }

        public OwsUserSessionData UserSessionData { get; set; }

        public IConnectionHelper ConnectionHelper { get; set; }

        public bool IsPhone { get; set; }

        public ILogonService LogonService { get; private set; }

        public string FirstPrintUrl { get; set; }

        public string UserUrlForPatch { get; set; }

        public string UserSessionUrl { get; set; }

        public string InstallSessionUrl { get; set; }

        public bool? SetAccountCreationOptedOut { get; set; }

        /// <summary>
        /// A new session for the current device: the app, the printer's identity and how it is
        /// reached; no user and no results yet.
        /// </summary>
        public Task InitializeSessionData()
        {
            _logger?.LogEnter(CurrentDevice?.ToString());
            // Each call replaces the whole session data, so results gathered for an earlier
            // session are dropped.
            SessionData = new OwsSessionData { app = NewAppData() };
            if (CurrentDevice != null)
            {
                SessionData.device.modelName = CurrentDevice.ModelName;
                SessionData.device.serialNumber = CurrentDevice.SerialNumber;
                SessionData.device.uuid = CurrentDevice.Uuid;
                SessionData.device.productNumber = CurrentDevice.ProductNumber;
                // A network connection wins over USB; a device with neither is reported as
                // notConnected.
                SessionData.device.connectivity = CurrentDevice.IsNetworkConnected ? OwsConnectivityToDeviceEnum.network
                    : CurrentDevice.IsUsbConnected ? OwsConnectivityToDeviceEnum.USB : OwsConnectivityToDeviceEnum.notConnected;
            }
            _logger?.LogExit();
            return Task.CompletedTask;
        }

        public Task InitializeUserSessionData()
        {
            _logger?.LogEnter();
            // Uses the same app data as the setup session; user session data never carries device
            // fields.
            UserSessionData = new OwsUserSessionData { app = NewAppData() };
            _logger?.LogExit();
            return Task.CompletedTask;
        }

        public string GetJsonString<T>(T data)
        {
            return JsonConvert.SerializeObject(data);
        }

        /// <summary>
        /// Creates the setup session; gives its id, or null.
        /// </summary>
        public async Task<string> CreateOwsSession(string owsDataJson)
        {
            _logger?.LogEnter();
            // Post returns a factory rather than a started request, so the request is sent inside
            // SendForJson's try block and any exception it throws is caught there.
            var created = await SendForJson(Post(Resource(Conventions.OWS_VERSIONNUMBER_SESSION), owsDataJson));
            // A missing id key casts to null, so a response that succeeds but has no id gives the
            // same result as a failure.
            var id = (string)created?[Conventions.OWS_KEY_ID];
            _logger?.LogExit(id);
            return id;
        }

        /// <summary>
        /// Creates the user's onboarding session; its address becomes UserSessionUrl. Gives its id,
        /// or null.
        /// </summary>
        public async Task<string> CreateUserSession(string json)
        {
            _logger?.LogEnter();
            var created = await SendForJson(Post(Resource(Conventions.OWS_VERSIONNUMBER_USERSESSION), json));
            var id = (string)created?[Conventions.OWS_KEY_ID];
            if (id != null)
            {
                // Uses the address the service returns; if there is none, builds it from the id,
                // so id "42" gives the base address plus OWS_VERSIONNUMBER_USERSESSIONID plus
                // "42". The patch address and the session address are always set together.
                UserSessionUrl = UserUrlForPatch = (string)created[Conventions.OWS_KEY_URL] ?? Resource(Conventions.OWS_VERSIONNUMBER_USERSESSIONID + id).ToString();
            }
            _logger?.LogExit(UserSessionUrl);
            return id;
        }

        public async Task<bool> UpdateOwsSession(string sessionUrl, string json)
        {
            _logger?.LogEnter(sessionUrl);
            // A null address short-circuits to false without sending a request; a success status
            // is enough, and the body is not read.
            var updated = sessionUrl != null && await Succeeds(() => _httpProvider.PutAsync(sessionUrl, JsonContent(json)));
            _logger?.LogExit(updated.ToString());
            return updated;
        }

        /// <summary>
        /// The address of the setup session with the id, as the service gives it; it becomes
        /// InstallSessionUrl. Null when the service does not know the session.
        /// </summary>
        public async Task<string> GetSessionUrl(string id)
        {
            _logger?.LogEnter(id);
            var session = id == null ? null : await SendForJson(() => _httpProvider.GetAsync(Resource(Conventions.OWS_VERSIONNUMBER_SESSIONID + id)));
            var url = (string)session?[Conventions.OWS_KEY_URL];
            // A failed lookup leaves any earlier InstallSessionUrl in place.
            if (url != null)
            {
                InstallSessionUrl = url;
            }
            _logger?.LogExit(url);
            return url;
        }

        /// <summary>
        /// The actions the session hands out now, or null.
        /// </summary>
        public async Task<OwsActions> GetSetupCommands(string sessionUrl)
        {
            _logger?.LogEnter(sessionUrl);
            // The user session's address gets the 180 suffix and any other address gets the 300
            // one. The comparison is exact string equality, so the same address written
            // differently counts as a setup session.
            var timeout = sessionUrl == UserSessionUrl ? Conventions.OWS_ACTIONS_TIMEOUT_180 : Conventions.OWS_ACTIONS_TIMEOUT_300;
            // The suffix is appended as text, and the Uri is built inside the lambda. A null or
            // malformed sessionUrl therefore throws inside SendForJson and yields null instead of
            // escaping to the caller.
            var actions = (await SendForJson(() => _httpProvider.GetAsync(new Uri(sessionUrl + timeout))))?.ToObject<OwsActions>();
            _logger?.LogExit($"{actions?.actions?.Count} actions, {actions?.remaining} remaining");
            return actions;
        }

        /// <summary>
        /// Reports the action's result with the session data (the given one, else the setup or the
        /// user session's) to the action's result address.
        /// </summary>
        public async Task<bool> SetActionCompletion(OwsAction owsAction, CompletionCodeEnum result, object owsSession = null, bool fromUserSession = false)
        {
            _logger?.LogEnter($"{owsAction?.command} {result} user session:{fromUserSession}");
            var reported = false;
            // An action with no result address sends nothing and reports false.
            if (!string.IsNullOrWhiteSpace(owsAction?.resultUrl))
            {
                // An explicit session wins over the others. The cast to object gives the two
                // branches of the conditional a common type.
                var session = owsSession ?? (fromUserSession ? (object)UserSessionData : SessionData);
                // The enum is sent as its integer value, not its name.
                var completion = new JObject { [Conventions.OWS_KEY_COMPLETIONCODE] = (int)result };
                if (session != null)
                {
                    // A null session leaves the "session" key out, so only the completion code is
                    // posted.
                    completion[SessionKey] = JObject.FromObject(session);
                }
                // Resolved the standard relative-URI way: an absolute resultUrl replaces the base
                // entirely, and one starting with "/" replaces the base's path.
                reported = await Succeeds(Post(new Uri(_baseUri, owsAction.resultUrl), completion.ToString(Formatting.None)));
            }
            _logger?.LogExit(reported.ToString());
            return reported;
        }

        public Task<bool> EndOwsSession()
        {
            // With no InstallSessionUrl this returns false and sends nothing.
            return UpdateOwsSession(InstallSessionUrl, new JObject { [StateKey] = "ended" }.ToString(Formatting.None));
        }

        public Task DisplayError()
        {
            // Only writes to the log; the user sees nothing. It reports "no error" only if no
            // request has ever failed.
            _logger?.LogError($"OWS: {_lastError ?? "no error"}");
            return Task.CompletedTask;
        }

        public async Task CancelSession()
        {
            // The result is discarded, so a failed cancel is visible only through _lastError and
            // the log.
            await UpdateOwsSession(InstallSessionUrl, new JObject { [StateKey] = "cancelled" }.ToString(Formatting.None));
        }

        public async Task<OwsDefaultSettings> GetOWSConfig()
        {
            // Null when the request fails; JSON fields that do not match OwsDefaultSettings are
            // ignored by ToObject.
            return (await SendForJson(() => _httpProvider.GetAsync(Resource(Conventions.OWS_VERSIONNUMBER_CONFIG))))?.ToObject<OwsDefaultSettings>();
        }

        public async Task<OwsAccountCreation> CheckAccountCreation(string json)
        {
            return (await SendForJson(Post(Resource(Conventions.OWS_VERSIONNUMBER_ACCOUNTCHECK), json)))?.ToObject<OwsAccountCreation>();
        }

        /// <summary>
        /// The program's sign-in service; bForce takes it again even when one is held.
        /// </summary>
        public Task<ILogonService> InitializeLogonService(bool bForce = false)
        {
            if (LogonService == null || bForce)
            {
                LogonService = LogonServiceActive.Instance;
            }
            return Task.FromResult(LogonService);
        }

        /// <summary>
        /// Keeps the first print document's address and fetches the document into the program's
        /// storage folder.
        /// </summary>
        public async Task StartDownloadOfFirstPrintDoc(string firstPrintUrl)
        {
            _logger?.LogEnter(firstPrintUrl);
            // Set before the download starts, so the address is kept even when the fetch fails.
            FirstPrintUrl = firstPrintUrl;
            try
            {
                // A relative or malformed address makes new Uri throw inside the try, so it is
                // handled like a failed download.
                using (var response = await _httpProvider.GetAsync(new Uri(firstPrintUrl)))
                {
                    response.EnsureSuccessStatusCode();
                    // Overwrites any FirstPrint.pdf already in the folder. The whole body is
                    // buffered in memory before it is written.
                    File.WriteAllBytes(Path.Combine(new HPFileSystem().GetLocalStorageFolderPath(), FirstPrintFileName), await response.Content.ReadAsByteArrayAsync());
                }
            }
            catch (Exception e)
            {
                // Failures are not passed on; callers can only learn of them through _lastError or
                // the log.
                _lastError = e.Message;
                _logger?.LogException("first print document", e);
            }
            _logger?.LogExit();
        }

        /// <summary>
        /// Lets the user sign in at the address (the sign-in service's prompt).
        /// </summary>
        public async Task<CompletionCodeEnum> LaunchAuthBrowser(string oobeLoadUrl)
        {
            _logger?.LogEnter(oobeLoadUrl);
            var logon = await InitializeLogonService();
            // Stays InvalidParameter only when no sign-in service is available.
            var result = CompletionCodeEnum.InvalidParameter;
            if (logon != null)
            {
                // A completed sign-in maps to Success. Otherwise, a cancellation reported by the
                // service maps to UserCancelled, and any other failure to
                // CommandFailedUnknownFailure. Status updates are only logged.
                result = await logon.SignInUser(false, status => _logger?.LogInfo(LogLevel.Info, $"sign-in status {status}")) ? CompletionCodeEnum.Success
                    : logon.LoginCancelled ? CompletionCodeEnum.UserCancelled : CompletionCodeEnum.CommandFailedUnknownFailure;
            }
            _logger?.LogExit(result.ToString());
            return result;
        }

        public void InvokeUserOnboardingCompleteEvent()
        {
            OnUserOnboardingCompleted?.Invoke(this, EventArgs.Empty);
        }

        private OwsAppData NewAppData()
        {
            // viewWidth, viewHeight and onboardingType are not set here and keep their defaults
            // unless a caller changes them.
            return new OwsAppData
            {
                clientID = CommonConventionsPerServer.Singleton.HPC_CLIENT_ID,
                version = _systemInfo.GetAppVersion(),
                language = _systemInfo.GetCurrentLanguage(),
                country = _systemInfo.GetCurrentRegion(),
                os = OwsSetupHostOsTypeEnum.OSX
            };
        }

        private Uri Resource(string path)
        {
            // Paths are resolved against the base address by the usual URI rules, so a path
            // starting with "/" replaces the base's whole path.
            return new Uri(_baseUri, path);
        }

        private Func<Task<IHttpResponseMessage>> Post(Uri uri, string json)
        {
            // The request body content is created only when the factory runs, so each attempt
            // builds fresh content.
            return () => _httpProvider.PostAsync(uri, JsonContent(json));
        }

        private IHttpContent JsonContent(string json)
        {
            var content = _httpProvider.CreateContent(json);
            content.ContentTypeHeader = Conventions.DATA_TYPE_JSON;
            return content;
        }

        private async Task<bool> Succeeds(Func<Task<IHttpResponseMessage>> send)
        {
            // Passes readBody false, so a success with an empty or non-JSON body still counts as
            // true.
            return await SendForJson(send, false) != null;
        }

        /// <summary>
        /// The JSON object the service answers (an empty one where readBody is false), or null
        /// when it cannot be reached or refuses.
        /// </summary>
        private async Task<JObject> SendForJson(Func<Task<IHttpResponseMessage>> send, bool readBody = true)
        {
            try
            {
                // The response is disposed once the body has been read.
                using (var response = await send())
                {
                    if (!response.IsSuccessStatusCode)
                    {
                        // For example, a 404 answer stores "404 Not Found" here.
                        _lastError = $"{(int)response.StatusCode} {response.ReasonPhrase}";
                        _logger?.LogError(_lastError);
                        return null;
                    }
                    // JObject.Parse throws when the body is not a JSON object, such as an array or
                    // an empty string; the catch below then returns null and records the parse
                    // error.
                    return readBody ? JObject.Parse(await response.Content.ReadAsStringAsync()) : new JObject();
                }
            }
            catch (Exception e)
            {
                _lastError = e.Message;
                _logger?.LogException("OWS request failed", e);
                return null;
            }
        }
    }
}
