namespace IXVEVO.ExtensionsVm.PrinterControlContentVm.DataClasses
{
    using IXVEVO.Jarvis.Storage;
    using System;
    using System.Threading.Tasks;
    using Jarvis.Logger;
    using ExtensionViewModels.CommonUi;

    public class AgreementsHelper : ContentCommonHelper
    {
        #region private

        private readonly ILogHelper _logHelper;
        private readonly IAppSettings _appSettings;
        private readonly string _version;

        private const string LATEST_OPTIN_VERSION_NUMBER = "5.5";
        private const string LATEST_WELCOMEPAGE_VERSION_NUMBER = "5.5";
        private const string LATEST_GRANDFATHERED_VERSION_NUMBER = "5.0";

        #endregion

        public AgreementsHelper(string version, IAppSettings settings, ILogHelper logHelper) : base(settings, version, logHelper)
        {
            this._version = version;
            this._appSettings = settings;
            this._logHelper = logHelper;
        }

        /// <summary>
        /// Compares dot-separated numeric versions segment by segment, and a missing segment in
        /// Version2 counts as 0. Example: "5.5" vs "5.0" is greater at the second segment; "5.0" vs
        /// "5" is not greater. Only Version1's segments are walked, so extra Version2 segments are
        /// ignored: "5" vs "5.1" returns false.
        /// </summary>
        private bool IsVersion1GreaterThanVersion2(string Version1, string Version2)
        {
            _logHelper?.LogEnter("Is " + Version1 + " greater than " + Version2);
            var isGreater = false;

            // An empty or null Version2 always yields false, whatever Version1 is.
            if (!string.IsNullOrEmpty(Version2))
            {
                var v1Segments = new string[] { };
                var v2Segments = new string[] { };

                if (Version1 != null)
                {
                    v1Segments = Version1.Split('.');
                }

                if (Version2 != null)
                {
                    v2Segments = Version2.Split('.');
                }

                int version1segments = v1Segments.Length;
                int version2segments = v2Segments.Length;

                for (int i = 0; (isGreater == false) && i < version1segments; i++)
                {
                    ushort v1Seg = 0;
                    // ushort.Parse throws on a non-numeric, negative or over-65535 segment, and
                    // the exception reaches the caller.
                    v1Seg = ushort.Parse(v1Segments[i]);
                    ushort v2Seg = 0;

                    if (i < version2segments)
                    {
                        v2Seg = ushort.Parse(v2Segments[i]);
                    }

                    if (v1Seg > v2Seg)
                    {
                        isGreater = true;
                    }
                    else if (v1Seg < v2Seg)
                    {
                        // The first lower segment settles the result; later segments must not be
                        // allowed to make it greater.
                        break;
                    }
                }
            }

            _logHelper?.LogExit("ret " + Version1 + " " + ((isGreater) ? ">" : "<=") + " " + Version2);
            return isGreater;
        }

        /// <summary>
        /// Tells whether the first app launch has been completed.
        /// An upgrade to a newer app version than the saved one resets this to false.
        /// </summary>
        public async Task<bool> IsFirstLaunchComplete(string savedVersionString, bool isUpgrading)
        {
            _logHelper?.LogEnter(String.Format("savedVersionString:{0}, isUpgrading:{1}", savedVersionString, isUpgrading));
            var firstLaunchCompleteFlag = false;

            // A missing FirstAppLaunchComplete setting means the first launch is not complete.
            var setting = await GetSetting("FirstAppLaunchComplete");
            if (setting == null)
            {
                firstLaunchCompleteFlag = false;
            }
            else
            {
                // The value must equal "True" exactly, as written by bool.ToString().
                firstLaunchCompleteFlag = setting.SettingValue == true.ToString();

                // check the app version as we might need to redisplay the welcome screen
                _logHelper?.LogInfo(LogLevel.Info, "current version is " + _version);

                // The flag is reset only on an upgrade from a known saved version that is lower
                // than the current one. Example: saved "5.0", current "5.5" gives false, so the
                // welcome flow runs again.
                if (isUpgrading && !string.IsNullOrEmpty(savedVersionString))
                {
                    _logHelper?.LogInfo(LogLevel.Info, " and saved SettingsVersion:" + savedVersionString);

                    if (IsVersion1GreaterThanVersion2(_version, savedVersionString))
                    {
                        firstLaunchCompleteFlag = false;
                    }
                }
                else
                {
                    _logHelper?.LogInfo(LogLevel.Info, String.Format("isUpgrading:{0} savedVersionString:{1}", isUpgrading, savedVersionString));
                }
            }

            _logHelper?.LogExit(String.Format("ret firstLaunchCompleteFlag:{0}", firstLaunchCompleteFlag));
            return firstLaunchCompleteFlag;
        }

        /// <summary>
        /// Tells whether the welcome content should be shown, based on the settings version of the previous install (if any).
        /// </summary>
        public bool ShouldShowWelcomeContent(string savedVersionString)
        {
            _logHelper?.LogEnter("savedVersionString:" + savedVersionString);
            var showWelcome = false;
            if (!string.IsNullOrEmpty(savedVersionString))
            {
                _logHelper?.LogInfo(LogLevel.Info, "current setting version is " + _version + " and saved SettingsVersion:" + savedVersionString);
            }
            else
            {
                _logHelper?.LogInfo(LogLevel.Info, "current setting version is " + _version);
                // With no saved version, "0.0" makes any install older than the welcome page
                // version show it.
                savedVersionString = "0.0";
            }

            // Shown only when the saved version is below LATEST_WELCOMEPAGE_VERSION_NUMBER. Saved
            // "5.5" or "6.0" gives false, and saved "5.4" gives true.
            if (IsVersion1GreaterThanVersion2(LATEST_WELCOMEPAGE_VERSION_NUMBER, savedVersionString))
            {
                showWelcome = true;
            }

            _logHelper?.LogExit(String.Format("ret showWelcome:{0}", showWelcome));
            return showWelcome;
        }

        /// <summary>
        /// Tells whether the consents have to be shown. They are shown when:
        /// 1) A forced flag says they have to be shown
        /// OR, when upgrading (an uninstall/reinstall counts as an upgrade):
        /// 2) The saved version is lower than the latest opt-in version
        /// OR
        /// 3) showIfPreviouslyOptedOut is set and the app usage opt-in setting is false
        /// </summary>
        public async Task<bool> ShouldShowPeptoConsents(bool isUpgrading, string savedVersionString, bool ShowUpdatedConsent, bool showIfPreviouslyOptedOut)
        {
            _logHelper?.LogEnter(string.Format(" isUpgrading:{0} savedVersionString:{1} ShowUpdatedConsent:{2} showIfPreviouslyOptedOut:{3} ", isUpgrading, savedVersionString, ShowUpdatedConsent, showIfPreviouslyOptedOut));
            var showPeptoOptin = false;

            if (!string.IsNullOrEmpty(savedVersionString))
            {
                _logHelper?.LogInfo(LogLevel.Info, "current setting version is " + _version + " and saved SettingsVersion:" + savedVersionString);
            }
            else
            {
                _logHelper?.LogInfo(LogLevel.Info, "current setting version is " + _version);
                // A missing saved version becomes "0.0", so an upgrade with no history always
                // passes the opt-in version check below.
                savedVersionString = "0.0";
            }

            // Force to show always
            if (ShowUpdatedConsent)
            {
                showPeptoOptin = true;
            }

            // Show if data collection state upgraded.
            // (e.g. the current app version requires version 5.5 and the prior one was at a lower version)
            // Uninstall/reinstall is treated the same as upgrade - we can't tell the difference.
            if ((!showPeptoOptin ) && isUpgrading)
            {
                if (IsVersion1GreaterThanVersion2(LATEST_OPTIN_VERSION_NUMBER, savedVersionString))
                {
                    showPeptoOptin = true;
                }
                // Or if data collection state was previously opted out.
                else if (showIfPreviouslyOptedOut)
                {
                    // A missing opt-in setting does not trigger the consents; only a stored
                    // "False" does.
                    var peptoOptinSetting = await GetAppUsageDataOptinSetting();
                    if (peptoOptinSetting != null)
                    {
                        _logHelper?.LogInfo(LogLevel.Info, "AppUsageDataOptin:" + peptoOptinSetting.SettingValue);
                        if (peptoOptinSetting.SettingValue == false.ToString())
                        {
                            showPeptoOptin = true;
                        }
                    }
                }
            }
            _logHelper?.LogExit(String.Format("ret showPeptoOptin:{0}", showPeptoOptin));
            return showPeptoOptin;
        }

        /// <summary>
        /// This tells you if you have a pre-UCDE upgrade coming - ie there has to be a grandfathered setting set to true,
        /// or, without it, a setting value for the app usage opt-in and a saved version not greater than the latest grandfathered version.
        /// </summary>
        public async Task<bool> IsPreUCDEToPostUCDEUpgrade(string savedVersionString)
        {
            _logHelper?.LogEnter("savedVersionString:" + savedVersionString);
            var IsPreUCDEToPostUCDEUpgrade = false;

            // An explicit grandfathered setting takes precedence; when present, the version and
            // opt-in checks are skipped entirely.
            var grandfatheredSetting = await GetSetting("GrandfatheredInLegacyUser");

            if (grandfatheredSetting != null)
            {
                _logHelper?.LogInfo(LogLevel.Info, "grandfatheredSetting.SettingValue is " + grandfatheredSetting.SettingValue);
                IsPreUCDEToPostUCDEUpgrade = grandfatheredSetting.SettingValue == true.ToString();
            }
            else
            {
                var setting = await GetSetting("AppUsageDataOptin");
                // Without a stored app usage opt-in there was no earlier consent, so this is not
                // treated as a pre-UCDE upgrade.
                if (setting == null)
                {
                    _logHelper?.LogInfo(LogLevel.Info, "No setting for AppUsageDataOptin so not upgrading");
                    IsPreUCDEToPostUCDEUpgrade = false;
                }
                else
                {
                    _logHelper?.LogInfo(LogLevel.Info, "current version is " + _version);

                    // An empty saved version also returns false here, unlike the consent check,
                    // which treats it as "0.0".
                    if (!string.IsNullOrEmpty(savedVersionString))
                    {
                        _logHelper?.LogInfo(LogLevel.Info, " and saved SettingsVersion:" + savedVersionString + " and LATEST_GRANDFATHERED_VERSION_NUMBER:" + LATEST_GRANDFATHERED_VERSION_NUMBER);

                        // True when the saved version is at most
                        // LATEST_GRANDFATHERED_VERSION_NUMBER. Example: saved "5.0" or "4.2" gives
                        // true, and saved "5.1" gives false.
                        if (!IsVersion1GreaterThanVersion2(savedVersionString, LATEST_GRANDFATHERED_VERSION_NUMBER))
                        {
                            IsPreUCDEToPostUCDEUpgrade = true;
                        }
                    }
                }
            }
            _logHelper?.LogExit(String.Format("ret IsPreUCDEToPostUCDEUpgrade:{0}", IsPreUCDEToPostUCDEUpgrade));
            return IsPreUCDEToPostUCDEUpgrade;
        }
    }
}
