/*
 * Drives the account dashboard web page. Startup shows a waiting state, resolves the page address,
 * runs the cookie banner check on it, hands the address to the web control through JWebPageUri,
 * and then clears the waiting state. The constructor only forwards the page id, the description
 * resource key and the services to HpJWebVmBase.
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
    public class HpAccountDashboardVm : HpJWebVmBase
    {
        public HpAccountDashboardVm(ILogHelper logHelper, IDeveloperSettings devSettings, IDeviceManager deviceManager, IAppSettings appSettings, IHPSystemUtilities sysUtils) :
            base(PageId.AccountDashboard, PageId.None, logHelper, deviceManager, "AccountDashboardExtDescriptionId", appSettings, sysUtils)
        {
            Logger?.LogEnter();

            Logger.LogExit();
        }

        protected override async Task<bool> Startup()
        {
            bool bSuccess = true;
            Logger?.LogEnter();

            // Resets the active modal to ErrorModalDlg.None before the waiting flag is raised.
            ActivateModalDlg(ErrorModalDlg.None);

            WaitingForData = true;

            // Picks among the server-convention dashboard URL and the two literal addresses; the
            // rule for choosing lives in GetAppropriateStack.
            string uri = GetAppropriateStack(CommonConventionsPerServer.Singleton.HP_ACCOUNT_DASHBOARD_URL,
                                           "https://www.portal-dev.example/ucde",
                                           "http://localhost:9005/us/en/ucde");

            await Utilities.CheckAndUpdateCookieBanner(uri, _systemUtilities, _appSettings, Logger);

            Logger?.LogInfo($"Setting JWeb control URI to: {uri}");

            JWebPageUri = uri;

            // Give it time to get properly bound.
            await Task.Delay(10);

            WaitingForData = false;

            Logger.LogExit();
            // Always true; a failure shows up as an exception from the awaited calls instead.
            return bSuccess;
        }

    }

}
