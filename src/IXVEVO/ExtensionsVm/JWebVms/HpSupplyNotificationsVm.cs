/*
 * Loads the supply notifications web page into the web control. Startup raises WaitingForData,
 * resolves the address from the HP_SMART_NOTIFICATIONS_SUPPLIES_URL convention or its fallbacks,
 * awaits the cookie banner check, assigns JWebPageUri, and clears the flag after a short delay.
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
    public class HpSupplyNotificationsVm : HpJWebVmBase
    {
        private readonly IDeveloperSettings _devSettings;

        public HpSupplyNotificationsVm(ILogHelper logHelper, IDeveloperSettings devSettings, IDeviceManager deviceManager, IAppSettings appSettings, IHPSystemUtilities sysUtils) : 
            base(PageId.SupplyNotifications, PageId.None, logHelper, deviceManager, "SupplyNotificationsExtDescriptionId", appSettings, sysUtils)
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

            // The two literal fallbacks are the same view-notifications addresses used by the
            // account notifications page; only the convention value differs.
            string Uri = GetAppropriateStack(CommonConventionsPerServer.Singleton.HP_SMART_NOTIFICATIONS_SUPPLIES_URL,
                                           "https://www.portal-dev.example/ucde/account-details/view-notifications",
                                           "http://localhost:9005/us/en/ucde/account-details/view-notifications");

            // An exception here propagates out of Startup and leaves WaitingForData set to true.
            await Utilities.CheckAndUpdateCookieBanner(Uri, _systemUtilities, _appSettings, Logger);

            Logger?.LogInfo($"Setting JWeb control URI to: {Uri}");

            JWebPageUri = Uri;

            // Give it time to get properly bound.
            await Task.Delay(10);

            WaitingForData = false;

            Logger.LogExit();
            // Always true when reached.
            return bSuccess;

        }

    }

}
