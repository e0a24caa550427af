/*
 * Loads the security settings page into the web control. The constructor keeps the developer
 * settings and forwards the SecuritySettings page id and description resource key to HpJWebVmBase.
 * Startup marks the view model as waiting, resolves the address, awaits the cookie banner check on
 * it, assigns JWebPageUri, and clears the waiting flag after a short delay.
 */
using System;
using IXVEVO.ExtensionsVm.Conventions;
using IXVEVO.Jarvis.DeviceSvcs;
using IXVEVO.Jarvis.DevSettings;
using IXVEVO.Jarvis.Logger;
using IXVEVO.Jarvis.Storage;
using System.Threading.Tasks;
using IXVEVO.Jarvis.SysUtils;
using IXVEVO.ExtensionViewModels.CommonUi;
using IXVEVO.CoreVm;

namespace IXVEVO.ExtensionsVm.JWebVms
{
    public class HpSecuritySettingsVm : HpJWebVmBase
    {
        private readonly IDeveloperSettings _devSettings;

        public HpSecuritySettingsVm(ILogHelper logHelper, IDeveloperSettings devSettings, IDeviceManager deviceManager, IAppSettings appSettings, IHPSystemUtilities sysUtils) : 
            base(PageId.SecuritySettings, PageId.None, logHelper, deviceManager, "SecuritySettingsExtDescriptionId", appSettings, sysUtils)
        {
            Logger?.LogEnter();

            _devSettings = devSettings;

            Logger.LogExit();
        }

        protected override async Task<bool> Startup()
        {
            bool bSuccess = true;
            Logger?.LogEnter();

            // Resets the modal dialog state to ErrorModalDlg.None before the waiting flag is
            // raised.
            ActivateModalDlg(ErrorModalDlg.None);

            WaitingForData = true;

            string Uri = GetAppropriateStack(CommonConventionsPerServer.Singleton.SECURITY_SETTINGS_URL,
                                           "https://www.portal-dev.example/gateway/account-details/security-settings",
                                           "http://localhost:9005/gateway/account-details/security-settings");

            await Utilities.CheckAndUpdateCookieBanner(Uri, _systemUtilities, _appSettings, Logger);

            Logger?.LogInfo($"Setting JWeb control URI to: {Uri}");

            // Assigned only after the banner check completes for the same address.
            JWebPageUri = Uri;

            // Give it time to get properly bound.
            await Task.Delay(10);

            WaitingForData = false;

            Logger.LogExit();
            return bSuccess;
        }

    }
}
