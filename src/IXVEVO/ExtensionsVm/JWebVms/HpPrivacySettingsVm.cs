/*
 * Loads the privacy settings page into the web control, registered under
 * PageId.ManagePersonalizedPromotions rather than a privacy-named page id. Startup follows the
 * shared order: the waiting flag goes on, GetAppropriateStack chooses the address, the cookie
 * banner check is awaited, JWebPageUri is set, a short delay passes, and the waiting flag goes
 * off.
 */
using System;
using IXVEVO.Jarvis.DeviceSvcs;
using IXVEVO.Jarvis.DevSettings;
using IXVEVO.Jarvis.Logger;
using IXVEVO.Jarvis.Storage;
using System.Threading.Tasks;
using IXVEVO.Jarvis.SysUtils;
using IXVEVO.CoreVm;
using IXVEVO.ExtensionsVm.Conventions;
using IXVEVO.ExtensionViewModels.CommonUi;

namespace IXVEVO.ExtensionsVm.JWebVms
{
    public class HpPrivacySettingsVm : HpJWebVmBase
    {
        private readonly IDeveloperSettings _devSettings;

        public HpPrivacySettingsVm(ILogHelper logHelper, IDeveloperSettings devSettings, IDeviceManager deviceManager, IAppSettings appSettings, IHPSystemUtilities sysUtils) : 
            base(PageId.ManagePersonalizedPromotions, PageId.None, logHelper, deviceManager, "PrivacySettingsExtDescriptionId", appSettings, sysUtils)
        {
            Logger?.LogEnter();

            _devSettings = devSettings;

            Logger.LogExit();
        }

        protected override async Task<bool> Startup()
        {
            bool bSuccess = true;
            Logger?.LogEnter();

            ActivateModalDlg(ErrorModalDlg.None);

            WaitingForData = true;

            // Chooses between the PRIVACY_SETTINGS_URL convention value and the two literal
            // gateway addresses.
            string Uri = GetAppropriateStack(CommonConventionsPerServer.Singleton.PRIVACY_SETTINGS_URL,
                                           "https://www.portal-dev.example/gateway/account-details/privacy-settings",
                                           "http://localhost:9005/gateway/account-details/privacy-settings");

            await Utilities.CheckAndUpdateCookieBanner(Uri, _systemUtilities, _appSettings, Logger);

            Logger?.LogInfo($"Setting JWeb control URI to: {Uri}");

            JWebPageUri = Uri;

            // Give it time to get properly bound.
            await Task.Delay(10);

            // Skipped if the banner check throws, which leaves the page marked as waiting.
            WaitingForData = false;

            Logger.LogExit();
            // Returns true whenever the method runs to completion.
            return bSuccess;
        }

    }
}
