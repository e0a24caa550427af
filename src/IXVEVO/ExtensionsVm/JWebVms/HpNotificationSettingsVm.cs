/*
 * Points the web control at the notification settings page. The constructor stores the developer
 * settings. Startup sets WaitingForData, resolves the address with GetAppropriateStack, awaits the
 * cookie banner check, assigns JWebPageUri, waits briefly and clears WaitingForData.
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
    public class HpNotificationSettingsVm : HpJWebVmBase
    {
        private readonly IDeveloperSettings _devSettings;

        public HpNotificationSettingsVm(ILogHelper logHelper, IDeveloperSettings devSettings, IDeviceManager deviceManager, IAppSettings appSettings, IHPSystemUtilities sysUtils) : 
            base(PageId.NotificationSettings, PageId.None, logHelper, deviceManager, "NotificationSettingsExtDescriptionId", appSettings, sysUtils)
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

            // The candidates are the NOTIFICATION_SETTINGS_URL convention value and two literal
            // addresses under a gateway path, not the ucde path used by the notification list
            // pages.
            string Uri = GetAppropriateStack(CommonConventionsPerServer.Singleton.NOTIFICATION_SETTINGS_URL,
                                           "https://www.portal-dev.example/gateway/account-details/notification-settings",
                                           "http://localhost:9005/gateway/account-details/notification-settings");

            await Utilities.CheckAndUpdateCookieBanner(Uri, _systemUtilities, _appSettings, Logger);

            Logger?.LogInfo($"Setting JWeb control URI to: {Uri}");

            // Setting this property hands the address to the web control, so every earlier step
            // must finish first.
            JWebPageUri = Uri;

            // Give it time to get properly bound.
            await Task.Delay(10);

            WaitingForData = false;

            Logger.LogExit();
            return bSuccess;
        }
        
     }

}
