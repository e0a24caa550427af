/*
 * Drives the welcome and agreements (consent) pages shown on first launch or after an upgrade: it
 * decides which page to open, loads the welcome page URL or the consent statement, stores the
 * user's opt-in choices and navigates on through the shell title bar. InitializeSettings has to
 * run first, because it creates the shared AgreementsHelper, stores the title bar and connection
 * helper, and gets the Alpaca GUID that later calls use. ShowWelcomeContent records in
 * ShowAgreementsPage whether the agreements page should follow, and ContinueBasicAgreements reads
 * that flag later. Saving goes through both the AlpacaVm (sending consents) and the helper (local
 * settings), in a fixed order inside SaveAgreementsSettings.
 */
using System;
using System.Threading.Tasks;
using IXVEVO.Jarvis.Storage;
using IXVEVO.ExtensionViewModels.CommonUi;
using IXVEVO.Jarvis.SysUtils;
using IXVEVO.ExtensionsVm.PrinterControlContentVm.DataClasses;
using IXVEVO.Jarvis.Logger;
using IXVEVO.Jarvis.Discovery;
using MacPSDrBindingLib;
using IXVEVO.Jarvis.Auth;
using System.IO;
using IXVEVO.Jarvis.Http;
using IXVEVO.ExtensionsVm.Alpaca;
using IXVEVO.ExtensionsVm.OobeSetup.Abstractions;
using IXVEVO.ExtensionsVm.Conventions;
using IXVEVO.OwsCommunication;

namespace IXVEVO.ExtensionsVm.PrinterControlContentVm 
{
    /// <summary>
    /// agreements and wecome page viewmodel
    /// </summary>
    public class AgreementsPageViewModel : BindableBase
    {
        private const string AGREEMENTS_AND_SETTINGS = "AgreementsAndSettings";
        private const string PROMO_OPT_IN = "VirtualAlertsPromoOptIn";
        private const string USAGE_DATA_OPT_IN = "UsageDataOptIn";
        private const string REVIEW_SETTINGS = "ReviewSettings";

        /// <summary>
        /// Built once in the constructor from the same HTTP provider, system info, settings and
        /// logger; it sends consents, keeps the Alpaca GUID and loads the consent statement.
        /// </summary>
        private AlpacaVm _alpacaVm;
        private ILogHelper _logger = null;

        private ContentType _contentType;
        private UserType _userType;
        private IConnectionHelper _connectionHelper;

        private bool _showOobeConsents = false;

        private bool _showVirtualAlertsPromoConsent = false;
        private bool _showAppUsageDataConsent = false;
        private bool _showPBUT = false;

        /// <summary>
        /// Null means the choice has not been set yet; InitializeAgreementsSettings fills all five,
        /// and the save methods pass them on as they are, so an unset value reaches the helper as
        /// null.
        /// </summary>
        private bool? _isWebServicesOptedIn = null;
        private bool? _isPrinterRegistrationOptedIn = null;
        private bool? _isVirtualAlertsPromoOptedIn = null;
        private bool? _isPrinterTrackingOptedIn = null;
        private bool? _isAppUsageDataOptedIn = null;
        private bool _isUpgrade = false;
        private readonly ISystemInfo _systemInfo;
        private IShellTitleBar _shellTitleBar = null;
        private IAppSettings _appSettings = null;
        private string _settingsFileName = null;
        private string _versionString = null;
        private string _alpacaGuid = null;
        private bool? _previousAppUsageDataOptedIn = null;
        private bool _showNoInternetConnectionModal = false;
        private string _welcomePageUrl;
        private string _peptoStatement;
        private bool _isHpcUserLoggedIn;
        private bool _checkingInternet = false;

        /// <summary>
        /// Starts as true, so default settings count as accepted until the view changes this.
        /// </summary>
        private bool _acceptDefaultSettings = true;


        /// <summary>
        /// Stays null until the first InitializeSettings call. Most methods below use it without a
        /// null check, so they require that call to have finished first.
        /// </summary>
        DataClasses.AgreementsHelper _helper
        {
            get; set;
        } = null;

        /// <summary>
        /// Only the logger may be null; every log call below uses ?. for that reason.
        /// </summary>
        public AgreementsPageViewModel( ISystemInfo systemInfo, IHttpProvider httpProvider,
                                        IAppSettings appSettings, 
                                        ILogHelper logger = null)
            : base(PageId.Welcome)
        {
            _logger = logger;

            _logger?.LogEnter();

            _systemInfo = systemInfo;
            if (_systemInfo == null) { throw new ArgumentNullException("systemInfo"); }
            if (httpProvider == null) { throw new ArgumentNullException("httpProvider"); }
            if (appSettings == null) { throw new ArgumentNullException("appSettings"); }

            // The AlpacaVm shares the logger and settings with this view model.
            _alpacaVm = new AlpacaVm(httpProvider, systemInfo ,appSettings, logger);
            if (_alpacaVm == null) { throw new ArgumentNullException("_alpacaVm"); }

            _logger?.LogExit();
        }

        /// <summary>
        /// Must complete before the show, save and navigation methods run. connectionHelper is not
        /// checked, and a null one makes every internet check report offline.
        /// </summary>
        public async Task InitializeSettings(string versionString,
                                             IAppSettings appSettings,
                                             string settingsFileName,
                                             ContentType contentType,
                                             UserType userType,
                                             IShellTitleBar shellTitleBar,
                                             IConnectionHelper connectionHelper)
        {

            _logger?.LogEnter(string.Format("versionString:{0} ContentType: {1} UserType: {2}", versionString, contentType, userType));

            // These two are assigned before the argument checks, so they change even when a check
            // below throws.
            ContentType = contentType;
            this.TypeOfUser = userType;

            if (appSettings == null) { throw new ArgumentNullException("appSettings"); }
            if (String.IsNullOrEmpty(settingsFileName)) { throw new ArgumentNullException("settingsFileName"); }
            if (shellTitleBar == null) { throw new ArgumentNullException("shellTitleBar"); }

            _appSettings = appSettings;
            _settingsFileName = settingsFileName;
            _versionString = versionString;

            _shellTitleBar = shellTitleBar;
            _connectionHelper = connectionHelper;

            // The helper is created only on the first call; later calls keep it, together with the
            // AppSettingsXml file name it got then, even if a different settingsFileName is
            // passed.
            if (_helper == null)
            {
                _helper = new AgreementsHelper(_versionString, _appSettings, _logger);
                _helper.AppSettingsXml = settingsFileName;
            }

            // The GUID returned here is what LoadWelcomePageURL puts into the welcome page URL as
            // appInstanceId.
            _alpacaGuid = await _alpacaVm.InitializeSettings(versionString, settingsFileName, connectionHelper,_helper);

            // Set before the login check, so it is already true if the logon service call below
            // fails.
            IsInitialized = true;

            // With no active logon service, IsHpcUserLoggedIn keeps its previous value and no exit
            // is logged.
            var iLogService = LogonServiceActive.Instance;

            if (iLogService != null)
            {
                IsHpcUserLoggedIn = await iLogService.IsUserLoggedIn();
                _logger?.LogExit(string.Format("IsHpcUserLoggedIn:{0} _alpacaGuid:{1}", IsHpcUserLoggedIn, _alpacaGuid));
            } 
        }

        public string AlpacaGUID
        {
            get
            {
                return _alpacaGuid;
            }
        }

        /// <summary>
        /// Set by LoadWelcomePageURL every time it builds a URL, which lets a bound view pick up
        /// the new address.
        /// </summary>
        public string WelcomePageUrl
        {
            get
            {
                return _welcomePageUrl;
            }
            set
            {
                SetProperty(ref _welcomePageUrl, value);
            }
        }

        public string PeptoStatement
        {
            get
            {
                return _peptoStatement; 
            }
            set
            {
                SetProperty(ref _peptoStatement, value);
            }
        }

        /// <summary>
        /// Plain auto-properties, unlike the SetProperty-backed ones, have no change notification
        /// code of their own.
        /// </summary>
        public string AgreementsTitle { get; set; }

        public string ReviewSettingsText { get; set; }

        public bool IsInitialized { get; set; }

        public ContentType ContentType
        {
            get
            {
                return _contentType;
            }
            set
            {
                SetProperty(ref _contentType, value);
            }
        }

        public UserType TypeOfUser
        {
            get
            {
                return _userType;
            }
            set
            {
                SetProperty(ref _userType, value);
            }
        }

        public bool IsHpcUserLoggedIn
        {
            get
            {
                return _isHpcUserLoggedIn;
            }
            set
            {
                SetProperty(ref _isHpcUserLoggedIn, value);
            }
        }

        /// <summary>
        /// Written by ShowWelcomeContent and read by ContinueBasicAgreements to decide whether the
        /// agreements page follows the welcome page.
        /// </summary>
        public bool ShowAgreementsPage { get; set; }

        public bool ShowPBUTConsent
        {
            get
            {
                return _showPBUT;
            }
            set
            {
                SetProperty(ref _showPBUT, value);
            }
        }

        public bool ShowAppUsageDataConsent
        {
            get
            {
                return _showAppUsageDataConsent;
            }
            set
            {
                SetProperty(ref _showAppUsageDataConsent, value);
            }
        }

        public bool ShowNoInternetConnectionModal
        {
            get
            {
                return _showNoInternetConnectionModal;
            }
            set
            {
                SetProperty(ref _showNoInternetConnectionModal, value);
            }
        }

        public bool? IsWebServicesOptedIn
        {
            get
            {
                return _isWebServicesOptedIn;
            }
            set
            {
                SetProperty(ref _isWebServicesOptedIn, value);
            }
        }

        public bool? IsPrinterRegistrationOptedIn
        {
            get
            {
                return _isPrinterRegistrationOptedIn;
            }
            set
            {
                SetProperty(ref _isPrinterRegistrationOptedIn, value);
            }
        }

        public bool? IsVirtualAlertsPromoOptedIn
        {
            get
            {
                return _isVirtualAlertsPromoOptedIn;
            }
            set
            {
                SetProperty(ref _isVirtualAlertsPromoOptedIn, value);
            }
        }

        public bool? IsPrinterTrackingOptedIn
        {
            get
            {
                return _isPrinterTrackingOptedIn;
            }
            set
            {
                SetProperty(ref _isPrinterTrackingOptedIn, value);
            }
        }

        public bool? IsAppUsageDataOptedIn
        {
            get
            {
                return _isAppUsageDataOptedIn;
            }
            set
            {
                SetProperty(ref _isAppUsageDataOptedIn, value);
            }
        }

        public bool? PreviousAppUsageDataOptedIn
        {
            get
            {
                return _previousAppUsageDataOptedIn;
            }
            set
            {
                SetProperty(ref _previousAppUsageDataOptedIn, value);
            }
        }
        /// <summary>
        /// Computed from the current content type: true for WelcomeContent and OobeAgreement only.
        /// SaveAppUsageDataSetting skips saving whenever this is true.
        /// </summary>
        public bool ShowContinueButton
        {
            get
            {
                return _contentType == ContentType.WelcomeContent || _contentType == ContentType.OobeAgreement;
            }
        }

        public bool AcceptDefaultSettings
        {
            get
            {
                return _acceptDefaultSettings;
            }
            set
            {
                SetProperty(ref _acceptDefaultSettings, value);
            }
        }

        public bool IsUpgrade
        {
            get
            {
                return _isUpgrade;
            }
            set
            {
                SetProperty(ref _isUpgrade, value);
            }
        }

        public bool CheckingInternet
        {
            get
            {
                return _checkingInternet;
            }
            set
            {
                SetProperty(ref _checkingInternet, value);
            }
        }

        /// <summary>
        /// Returns true only when it actually navigated to the welcome or agreements page; with no
        /// title bar set it returns false even if something would have been shown.
        /// </summary>
        public async Task<bool> ShowWelcomeContent(bool isUpgrading, string settingVersion, bool skipWelcome=false)
        {
            _logger?.LogEnter(string.Format("ShowWelcomeContent isUpgrading:{0} settingVersion:{1}", isUpgrading, settingVersion));

            bool success = false;

            //flags to indicate if welcome or optins are to be displayed
            bool showWelcome = false;
            bool isPeptoFlow = false;
            bool showWelcomeBack = false;

            // Asks Alpaca whether updated consents must be shown; on the new-user path this value
            // alone decides the consent flow.
            bool showUpdatedConsent = await _alpacaVm.ShouldShowConsents(isUpgrading);

            //setup as welcome  content launching from applaunch->alpaca integration results
            var currAppUsageDataOptin = await _helper.GetSetting("AppUsageDataOptin");
            // Forces welcome content, so ShowContinueButton is true while this view model is in
            // this state.
            ContentType = PrinterControlContentVm.ContentType.WelcomeContent;
            showWelcomeBack = isUpgrading;
            
            // A stored AppUsageDataOptin setting marks the user as upgrading even when isUpgrading
            // is false, because the app has run before.
            if (isUpgrading || currAppUsageDataOptin != null)
            {
                showWelcomeBack = true;
                TypeOfUser = UserType.Upgrade;
            }
            else
            {
                TypeOfUser = UserType.NewUser;
            }
            // An existing setting means an earlier install: its stored version fills in a missing
            // settingVersion, and the helper decides on both pages for that version.
            if (currAppUsageDataOptin != null)
            {
                if (string.IsNullOrEmpty(settingVersion))
                {
                    settingVersion = currAppUsageDataOptin.SettingVersion;
                }

                _logger?.LogInfo(LogLevel.verbose, "current setting version is " + currAppUsageDataOptin.SettingVersion + " and previously saved SettingsVersion:" + settingVersion);
                
                //only show welcome content if skipWelcome is false for the respective setting version
                if (!skipWelcome)
                {
                    showWelcome = _helper.ShouldShowWelcomeContent(settingVersion);
                }

                //if app upgrade, don't show peptoconsents(based on usage data settings) and show the usage data consents instead
                isPeptoFlow = await _helper.ShouldShowPeptoConsents(isUpgrading, settingVersion, showUpdatedConsent, true);
            }
            else
            {
                //if first time user, this section is only invoked if ows discovered or no onboarding app types discovered

                if (!skipWelcome)
                {
                    // With no stored setting the welcome page always shows unless skipWelcome is
                    // set. Example: isUpgrading true, no setting, skipWelcome false gives
                    // TypeOfUser Upgrade, but showWelcomeBack is reset to false, so navigation
                    // below passes NewUser.
                    showWelcome = true;
                }
                isPeptoFlow = showUpdatedConsent;

                showWelcomeBack = false;
            }

            // Remembered so that leaving the welcome page through ContinueBasicAgreements can open
            // the agreements page next.
            ShowAgreementsPage = isPeptoFlow;

            _logger?.LogInfo(LogLevel.debug, string.Format("ShowWelcome:{0} ShowPeptoOptin:{1}", showWelcome, isPeptoFlow));

            if(_shellTitleBar != null)
            {
                // The welcome page wins over the agreements page; when both are due, the
                // agreements page is reached later through ContinueBasicAgreements.
                if (showWelcome)
                {
                    success = true;
                    {
                        _shellTitleBar?.NavigateTo(PageId.Welcome, new PrinterControlContentArgs(null, ContentType.WelcomeContent, showWelcomeBack ? UserType.Upgrade : UserType.NewUser));
                    }
                }
                else if (isPeptoFlow)
                {
                    success = true;
                    _shellTitleBar?.NavigateTo(PageId.Agreements, new PrinterControlContentArgs(null, ContentType.OobeAgreement, UserType.Upgrade));
                }
            }


            // Reached when neither page is due, so the result is false no matter what the branches
            // above set.
            if (!(showWelcome || isPeptoFlow))
            {
                success = false;
                _logger?.LogInfo(LogLevel.verbose, "no welcome or optin screen to display returning false");
            }
            _logger?.LogExit("ShowWelcomeContent");
            return success;
        }

        /// <summary>
        /// Sends its three results through callbacks, which must all be non-null and are called in
        /// the order legacy user, logged in, onboarding done. With no app settings the callbacks
        /// still run, with onboarding reported as false.
        /// </summary>
        public async Task UpdateGrandfatheringOnLoginData(bool isUpgrading, string settingVersion, Action<bool> returnIsLegacyUser, Action<bool> returnIsHpcUserLoggedIn, Action<bool> returnIsUserOnboardingDone)
        {
            _logger?.LogEnter();

            bool isPeptoConsentRequired = false; 
            bool isLegacyUser = false;
            bool isHpcUserLoggedIn = false;
            bool isUserOnboardingDone = false;

            if (_helper != null)
            {
                // A legacy user starts out as one whose settings version marks an upgrade across
                // the pre/post UCDE boundary, as the helper judges it.
                isPeptoConsentRequired = await _helper.IsPreUCDEToPostUCDEUpgrade(settingVersion);
                isLegacyUser = isPeptoConsentRequired;
            }
            bool write = false;

            //always save info if really an upgrade preuc to postuc
            var iLogService = LogonServiceActive.Instance;

            if (iLogService != null)
            {
                isHpcUserLoggedIn = await iLogService.IsUserLoggedIn();
                if (!string.IsNullOrEmpty(LogonServiceActive.Instance.AccessCode))
                {
                    _logger?.LogInfo(LogLevel.debug, string.Format("IsHpcUserLoggedIn:{0} but accessToken is not Empty.", isHpcUserLoggedIn));
                }
                // The refresh result replaces the first login check, whose value only reaches the
                // log above.
                isHpcUserLoggedIn = await iLogService.TryRefreshCredential();
            }

            _logger?.LogInfo(LogLevel.verbose, "check if  GrandfatheredInLegacyUser found");

            //above setting is only saved for preuc consented users.

            if (_appSettings != null)
            {
                var appUsageDataOptinSetting = await _helper.GetSetting("AppUsageDataOptin");

                //the appusagedataoptin will exist in preuc. 
                var appSetting = await _helper.GetSetting("GrandfatheredInLegacyUser");
                // Cases: no grandfathered flag but a usage setting present writes the computed
                // legacy value; no usage setting forces legacy false and writes it; both present
                // writes nothing and keeps the computed value.
                if (appSetting == null && null != appUsageDataOptinSetting)
                {
                    write = true;
                }
                else if (null == appUsageDataOptinSetting)
                {
                    isLegacyUser = false;
                    write = true;
                    _logger?.LogInfo(LogLevel.debug, "appUsageDataOptinSetting is null. So set LegacyUser as false");
                }

                if (write)
                {
                    await _helper.WriteGrandfatheredInSetting(isLegacyUser);
                }

                // Check for OnBoarding complete
                isUserOnboardingDone = await _helper.IsUserOnboardingComplete();
                // Onboarding counts as done only for a logged-in user, so a completed onboarding
                // with no valid credential is reported as not done.
                if (isUserOnboardingDone && !isHpcUserLoggedIn)
                {
                    isUserOnboardingDone = false;
                }
                else if (isUserOnboardingDone && IsHpcUserLoggedIn)
                {
                    if (_shellTitleBar != null)
                    { 
                        // When user completed the OOBE sign-in without completing the Onboarding, we need to update the user info on return
                        await _shellTitleBar.UpdateHpcUserInfo();
                    }
                }
                // The reported login state becomes the onboarding state, so a user counts as
                // logged in only once onboarding is complete as well.
                isHpcUserLoggedIn = isUserOnboardingDone;
            }
            else
            {
                _logger?.LogError("_appSettings is null");
            }

            returnIsLegacyUser(isLegacyUser);
            returnIsHpcUserLoggedIn(isHpcUserLoggedIn);
            returnIsUserOnboardingDone(isUserOnboardingDone);

            _logger?.LogInfo(LogLevel.debug, string.Format("IsHpcUserLoggedIn:{0} IsLegacyUser:{1} IsUserOnboardingDone:{2}"
                , isHpcUserLoggedIn, isLegacyUser, isUserOnboardingDone));

            _logger?.LogExit();
        }

        /// <summary>
        /// Resets every opt-in to true apart from app usage data, which keeps its stored value, and
        /// works out the upgrade flag and the offline modal before loading page content.
        /// </summary>
        public async Task InitializeAgreementsSettings(ContentType contentType)
        {
            _logger?.LogEnter("InitializeAgreementsSettings");

            var setting = await _helper.GetAppUsageDataOptinSetting();
            // Only a stored value exactly equal to "True" counts as opted in, since the string
            // comparison is case-sensitive; a lower-case "true" or a missing setting gives false.
            var isUsageDataOptin = setting != null && setting.SettingValue == Boolean.TrueString;
            IsAppUsageDataOptedIn = isUsageDataOptin;
            IsWebServicesOptedIn = true;
            IsPrinterRegistrationOptedIn = true;
            IsVirtualAlertsPromoOptedIn = true;
            IsPrinterTrackingOptedIn = true;
            if(TypeOfUser == UserType.Upgrade)
            {
                IsUpgrade = true;
            }
            else
            {
                IsUpgrade = false;
            }
            // A missing connection helper is handled like no connection and shows the offline
            // modal.
            if (_connectionHelper != null && _connectionHelper.IsInternetAvailable(""))
            {
                ShowNoInternetConnectionModal = false;
            }
            else
            {
                ShowNoInternetConnectionModal = true;
            }
            //Load welcome page url
            if (contentType == ContentType.WelcomeContent)
            {
                // The welcome URL is built even when offline, while the consent statement below is
                // loaded only when online; other content types load neither.
                WelcomePageUrl = LoadWelcomePageURL();
            }
            else if(contentType == ContentType.OobeAgreement && !ShowNoInternetConnectionModal)
            {
                PeptoStatement = await LoadPeptoStatement();
            }
            _logger?.LogExit("InitializeAgreementsSettings");
        }

        /// <summary>
        /// Order matters: consents go to Alpaca first, because their result is saved with the
        /// opt-in settings. Only the consent-date save decides the return value; a failed opt-in
        /// save is just logged.
        /// </summary>
        public async Task<bool> SaveAgreementsSettings()
        {
            _logger?.LogEnter("SaveAgreementsSettings");
            if (UsageTracking.Abstractions.UsageTrackerSingleton.Instance != null && UsageTracking.Abstractions.UsageTrackerSingleton.Instance.PdsmqApi != null)
            {
                // Marks the user as opted in with the usage tracker before any consent is sent.
                await UsageTracking.Abstractions.UsageTrackerSingleton.Instance.PdsmqApi.SetUserOptInAsync(true);
            }
            //done set alpaca consents
            var alpacaResult = await _alpacaVm.SendAlpacaConsents(IsAppUsageDataOptedIn);

            await _alpacaVm.SaveConsentVersion();

            if (!await _helper.SaveAllOptinSettings(IsWebServicesOptedIn,
                                                    IsPrinterRegistrationOptedIn,
                                                    IsVirtualAlertsPromoOptedIn,
                                                    IsAppUsageDataOptedIn,
                                                    IsPrinterTrackingOptedIn,
                                                    alpacaResult))
            {
                _logger?.LogError("AgreementsPageViewModel SaveAllOptinSettings - Failed");
            }

            var success = await _helper.SavePeptoConsentDate(IsUpgrade);
            if (!success)
            {
                _logger?.LogError("AgreementsPageViewModel SaveAgreementsSettings - Failed to save Pepto consent date setting.");
            }

            // Not awaited: the method returns while this background work still runs, so its
            // outcome and any exception never reach the caller. When no app tracker exists, the
            // usage tracker API is started only to register the background task and is shut down
            // afterwards with a 10000 argument.
            Task.Run(async () =>
            {
                if (AppTracking.Abstractions.TrackerSingleton.Instance == null)
                {
                    var info = await
                     UsageTracking.Abstractions.UsageTrackerSingleton.Instance.PdsmqApi.
                        StartupAsync(AppTracking.Abstractions.TrackerSingleton.OnRampData.AppName, Pdsmq.Api.WhyType.LOGIN,
                        AppTracking.Abstractions.TrackerSingleton.OnRampData.How, false, false);
                        
                }
                bool isRegistered = await UsageTracking.Abstractions.UsageTrackerSingleton.Instance.UtBackgroundTaskBuilder.RegisterAsync();
                _logger?.LogInfo(LogLevel.info, "UsageTrackingBackgroundTask isRegistered = " + isRegistered.ToString());

                if (AppTracking.Abstractions.TrackerSingleton.Instance == null)
                {
                    await UsageTracking.Abstractions.UsageTrackerSingleton.Instance.PdsmqApi.ShutdownAsync(10000);
                }
            });
            _logger?.LogExit("SaveAgreementsSettings");

            return success;
        }
        
        /// <summary>
        /// A null choice sends nothing and returns false.
        /// </summary>
        public async Task<bool> UpdatePeptoConsent(bool? optIn)
        {
            _logger?.LogEnter("UpdatePeptoConsent");

            bool sendEventSuccess = false;
            if (optIn.HasValue)
            {
                sendEventSuccess = await _alpacaVm.SendPeptoConsentInfo(optIn);
            }

            _logger?.LogExit("UpdatePeptoConsent");
            return sendEventSuccess;
        }

        public async Task<bool> SaveAppUsageDataSetting()
        {
            _logger?.LogEnter("SaveAppUsageDataSetting");

            // On welcome or agreement content this saves nothing and returns false without logging
            // an error; otherwise only the app-usage value is written and the other opt-ins are
            // passed as null.
            bool result = ShowContinueButton ? false : await _helper.SaveAllOptinSettings(null, null, null, IsAppUsageDataOptedIn, null, null);

            // When an Alpaca call result is stored, the choice is also kept as a temporary value;
            // the cast needs IsAppUsageDataOptedIn to hold a value.
            if (await _alpacaVm.LoadAlpacaCallResult() != null)
            {
                await _helper.SaveTemporaryAlpacaValue((bool)IsAppUsageDataOptedIn);
            }

            if (!result && !ShowContinueButton)
            {
                _logger?.LogError("AgreementsPageViewModel SaveAppUsageDataSetting - Failed to save AppUsageData setting.");
            }
            _logger?.LogExit("SaveAppUsageDataSetting");
            return result;
        }

        public async Task<bool> SetFirstLaunchComplete()
        {
            _logger?.LogEnter("SetFirstLaunchComplete");

            bool success = await _helper.SetFirstLaunchComplete();
            if (!success)
            {
                _logger?.LogError("AgreementsPageViewModel SetFirstLaunchComplete - Failed to save FirstLaunchComplete setting.");
            }

            _logger?.LogExit("SetFirstLaunchComplete");
            return success;
        }

        /// <summary>
        /// Resends consents from a stored backup value. The backup is deleted only after a
        /// successful send, so a failed send leaves it to be tried again on a later call.
        /// </summary>
        public async Task<bool> CheckAlpacaBackupSetting()
        {
            _logger?.LogEnter();

            var alpacaSettings = await _alpacaVm.LoadAlpacaCallResult();
            bool result = false;

            if (alpacaSettings != null)
            {
                // bool.Parse accepts "True" or "true" in any letter case and throws
                // FormatException on any other stored text.
                result = await _alpacaVm.SendAlpacaConsents(bool.Parse(alpacaSettings.SettingValue));
                if (result)
                {
                    await _helper.DeleteAlpacaBackupSetting();
                }
            }
            else
            {
                _logger?.LogInfo(LogLevel.verbose, "no setting found");
            }
            _logger?.LogExit(string.Format("result: {0}", result));

            return result;
        }

        /// <summary>
        /// Saves the basic consent date, then follows the decision ShowWelcomeContent stored: the
        /// agreements page with the current user type, or, when no agreements page is due, first
        /// launch is marked complete and the app goes home.
        /// </summary>
        public async Task ContinueBasicAgreements()
        {
            _logger?.LogEnter(string.Format("IsUpgrade:{0} IsAppUsageDataOptedIn:{1}",
                                IsUpgrade, IsAppUsageDataOptedIn));

            var success = await _helper.SaveBasicPrivacyConsentDate();
            if (!success)
            {
                _logger?.LogError("AgreementsPageViewModel SaveBasicPrivacyConsentDate - Failed to save Pepto basic consent date setting.");
            }

            if (ShowAgreementsPage)
            {
                _shellTitleBar?.NavigateTo(PageId.Agreements, new PrinterControlContentArgs(null, ContentType.OobeAgreement, TypeOfUser));
            }
            else
            {
                await SetFirstLaunchComplete();
                _shellTitleBar?.GoHome();
            }
        }

        /// <summary>
        /// Leaves the welcome flow without consents: marks first launch complete, then returns
        /// home.
        /// </summary>
        public async Task ExitWelcomeContent()
        {
            _logger?.LogEnter();

            await SetFirstLaunchComplete();
            _shellTitleBar?.GoHome();
            _logger?.LogExit();
        }

        /// <summary>
        /// Saves every agreement setting with the given usage choice and marks first launch
        /// complete before user onboarding starts, so these steps are done even if navigation goes
        /// home.
        /// </summary>
        public async Task AppUsageDataOptInHandler(bool optedIn)
        {
            _logger?.LogEnter(string.Format("value : {0}", optedIn));

            IsAppUsageDataOptedIn = optedIn;
            await SaveAgreementsSettings();

            await SetFirstLaunchComplete();

            await NavigateToOwsUserOnboardingPage(OobeLaunchFrom.UserOnboardingLaunch.ToString(), _alpacaGuid, IsUpgrade);

            _logger?.LogExit();
        }

        /// <summary>
        /// Skips onboarding and goes home when UserOnboardingCompleted is already stored as true;
        /// otherwise opens the setup page as an app upgrade or a fresh install, depending on
        /// isUpgrade.
        /// </summary>
        async Task NavigateToOwsUserOnboardingPage(string launchFrom, string alpacaId, bool isUpgrade)
        {
            _logger?.LogEnter(string.Format("launchFrom:{0} alpacaId:{1} isUpgrade:{2}", launchFrom, alpacaId, isUpgrade));

            if (await _helper.GetSettingAsBool("UserOnboardingCompleted"))
            {
                // If user has already completed, no need to show the User Onboarding page.
                _shellTitleBar?.GoHome();
            }
            else
            {
                var args = new OobeExtCommandEventArgs();
                args.LaunchFrom = OobeLaunchFrom.UserOnboardingLaunch.ToString();
                args.AlpacaId = alpacaId;
                if (isUpgrade)
                {
                    args.onBoardingType = OwsSetupOnboardingType.appUpgrade;
                }
                else
                {
                    args.onBoardingType = OwsSetupOnboardingType.freshInstall;
                }

                _shellTitleBar?.NavigateTo(PageId.OobeInitialize, args);
            }
            _logger?.LogExit();
        }

        /// <summary>
        /// Returns an empty string when still offline after CheckForInternet's retry, and the
        /// welcome URL otherwise; the offline modal flag is set as a side effect.
        /// </summary>
        public async Task<string> ContinueButtonHandler()
        {
            string welcomeUrl = string.Empty;
            if (await CheckForInternet())
            {
                welcomeUrl = LoadWelcomePageURL();
            }
            _logger?.LogExit("ContinueButtonHandler returns: " + welcomeUrl);
            return welcomeUrl;
        }

        /// <summary>
        /// Also stores the statement in PeptoStatement, so callers get it both as the return value
        /// and through the bound property.
        /// </summary>
        public async Task<string> LoadPeptoStatement()
        {
            _logger?.LogEnter();

            if (_alpacaVm != null)
            {
                PeptoStatement = await _alpacaVm.LoadPeptoStatement();
                _logger?.LogExit("PeptoStatement:"+ PeptoStatement );
                return PeptoStatement;
            }
 
            _logger?.LogExit("ret null");
             
            return null;
        }

        /// <summary>
        /// Returns false before InitializeSettings has created the helper; the helper receives its
        /// arguments as (settingVersion, isUpgrading).
        /// </summary>
        public async Task<bool> IsFirstLaunchComplete(bool isUpgrading, string settingVersion)
        {
            if (_helper == null)
            {
                _logger?.LogError("Initialization not done, helper is null");
                return false;
            }

            return await _helper.IsFirstLaunchComplete(settingVersion,isUpgrading);
        }

        /// <summary>
        /// Builds the welcome page address from the server base URI, the Alpaca GUID and newUser,
        /// the inverse of IsUpgrade. Example: base "B/", GUID "G", IsUpgrade false gives
        /// "B/in-app/mac/welcome?appInstanceId=G&amp;purposeId=&lt;id&gt;&amp;newUser=true", since
        /// "True" is lower-cased.
        /// </summary>
        public string LoadWelcomePageURL()
        {
            _logger?.LogEnter("LoadWelcomePageURL");

            string url = null;

            string baseUrl = CommonConventionsPerServer.Singleton.HPC3_BASE_URI;
            //hard code purposeId for macOS
            string purposeId = "bizops.device.basicfunct.-.hpsmart.print.npf";

            string alpacaGuid = _alpacaGuid;

            // A missing GUID is only logged; the URL is still built with an empty appInstanceId.
            if (string.IsNullOrEmpty(_alpacaGuid))
            {
                _logger?.LogError("Alpaca GUID is null, this is a problem");
            }

            string unEncodedTemplateWelcomePageUrl = baseUrl + "in-app/mac/welcome?appInstanceId={0}&purposeId={1}&newUser={2}";
            // The values go into the query string as they are, with no URL encoding.
            url = string.Format(unEncodedTemplateWelcomePageUrl, alpacaGuid, purposeId, (!IsUpgrade).ToString().ToLower());

            _logger?.LogExit("LoadWelcomePageURL. Return result = " + url);
            WelcomePageUrl = url;
            return url;
        }

        /// <summary>
        /// Checks the connection at most twice, four seconds apart, and keeps CheckingInternet true
        /// during the wait for the view. With no connection helper it returns false and leaves both
        /// flags unchanged.
        /// </summary>
        private async Task<bool> CheckForInternet()
        {
            _logger?.LogEnter();
            bool success = false;
            if (_connectionHelper != null)
            {
                CheckingInternet = true;
                if(_connectionHelper.IsInternetAvailable(""))
                {
                    CheckingInternet = false;
                    ShowNoInternetConnectionModal = false;
                    success = true;
                }
                else
                {
                    await Task.Delay(4000);
                    if (_connectionHelper.IsInternetAvailable(""))
                    {
                        CheckingInternet = false;
                        ShowNoInternetConnectionModal = false;
                        success = true;
                    }
                    else
                    {
                        CheckingInternet = false;
                        ShowNoInternetConnectionModal = true;
                        success = false;
                    }
                }
            }
            _logger?.LogExit();
            return success;
        }


        /// <summary>
        /// The helper's own settings file is removed only when the PDSMQ file existed.
        /// </summary>
        private async Task RefreshAlpacaGuidIfNecessary()
        {
            _logger?.LogEnter();

            // Removing the settings file with the old AlpacaGUID so that a new one is generated on the next launch.
            string settingsFile = System.IO.Path.Combine(
                    Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                    "IXVEVO", "PDSMQ", "PdsmqLocalSettings.xml");
            // Any exception from the file checks, the delete or the helper call is ignored, and
            // the method still logs its exit.
            try
            {
                if (System.IO.File.Exists(settingsFile))
                {
                    System.IO.File.Delete(settingsFile);
                    await _helper.DeleteSettingsFile();
                }
            }
            catch (Exception)
            {
            }
            _logger?.LogExit();
        }
    }
}
