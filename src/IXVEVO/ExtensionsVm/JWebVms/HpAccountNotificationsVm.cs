/*
 * Loads the account notifications web page into the web control. Startup follows the same order as
 * the other JWeb view models: the waiting flag goes on, the address is resolved, the cookie banner
 * check runs, JWebPageUri is assigned, and the waiting flag goes off.
 */
using System;
using System.Threading.Tasks;
using IXVEVO.Jarvis.DeviceSvcs;
using IXVEVO.Jarvis.DevSettings;
using IXVEVO.Jarvis.Logger;
using IXVEVO.Jarvis.Storage;
using IXVEVO.Jarvis.SysUtils;
using IXVEVO.CoreVm;
using IXVEVO.ExtensionsVm.Conventions;
using IXVEVO.ExtensionViewModels.CommonUi;

namespace IXVEVO.ExtensionsVm.JWebVms
{
    public class HpAccountNotificationsVm : HpJWebVmBase
    {
        private readonly IDeveloperSettings _devSettings;

        public HpAccountNotificationsVm(ILogHelper logHelper, IDeveloperSettings devSettings, IDeviceManager deviceManager, IAppSettings appSettings, IHPSystemUtilities sysUtils) : 
            base(PageId.AccountNotifications, PageId.None, logHelper, deviceManager, "AccountNotificationsExtDescriptionId", appSettings, sysUtils)
        {
            Logger?.LogEnter();

            Logger.LogExit();
        }

        protected override async Task<bool> Startup()
        {
            bool bSuccess = true;
            Logger?.LogEnter();

            // Resets the active modal to ErrorModalDlg.None before loading starts.
            ActivateModalDlg(ErrorModalDlg.None);

            WaitingForData = true;

            string Uri = GetAppropriateStack(CommonConventionsPerServer.Singleton.HP_SMART_NOTIFICATIONS_ACCOUNT_URL,
                                           "https://www.portal-dev.example/ucde/account-details/view-notifications",
                                           "http://localhost:9005/us/en/ucde/account-details/view-notifications");

            // Awaited before JWebPageUri is assigned, so the control gets the address only after
            // the check completes; if the check throws, WaitingForData is never reset to false.
            await Utilities.CheckAndUpdateCookieBanner(Uri, _systemUtilities, _appSettings, Logger);

            Logger?.LogInfo($"Setting JWeb control URI to: {Uri}");

            JWebPageUri = Uri;

            // Give it time to get properly bound.
            await Task.Delay(10);

            // Lowered only after the delay, once the URI has been assigned.
            WaitingForData = false;

            Logger.LogExit();
            return bSuccess;
        }
        
    }

}
