/*
 * Shows the print-on-the-go awareness page in the web control. The constructor writes the host
 * platform from ISystemInfo into a static field, so all instances read the platform recorded by
 * the most recently built one. Startup switches the callback scheme for Mac and then runs the
 * shared sequence: waiting state, address resolution, cookie banner check, JWebPageUri assignment,
 * a short delay, and the waiting state cleared.
 */
using IXVEVO.Jarvis.Definitions;
using IXVEVO.Jarvis.DeviceSvcs;
using IXVEVO.Jarvis.DevSettings;
using IXVEVO.Jarvis.Logger;
using IXVEVO.Jarvis.Storage;
using System;
using System.Threading.Tasks;
using IXVEVO.Jarvis.SysUtils;
using IXVEVO.CoreVm;
using IXVEVO.ExtensionsVm.Conventions;
using IXVEVO.ExtensionViewModels.CommonUi;


namespace IXVEVO.ExtensionsVm.JWebVms
{
    public class HpPOTGAwarenessVm : HpJWebVmBase
    {
        private readonly IDeveloperSettings _devSettings;
        /// <summary>
        /// Static and overwritten by each constructor call; it stays HP_Platform.None until the
        /// first instance is built.
        /// </summary>
        private static HP_Platform Os = HP_Platform.None;
        /// <summary>
        /// Starts with the hpsmart-win scheme; Startup replaces it only when Os is Mac, and nothing
        /// here sets it back.
        /// </summary>
        private string _callback_url = "hpsmart-win:://potg/";

        public HpPOTGAwarenessVm(ILogHelper logHelper, IDeveloperSettings devSettings, IDeviceManager deviceManager, IAppSettings appSettings,IHPSystemUtilities sysUtils,ISystemInfo systemInfo) : 
            base(PageId.POTGAwareness, PageId.None, logHelper, deviceManager, "POTGAwarenessExtDisplayNameId", appSettings, sysUtils)
        {
            Logger?.LogEnter();

            _devSettings = devSettings;

            Os = systemInfo.GetPlatform();

            Logger.LogExit();
        }

        protected override async Task<bool> Startup()
        {
            bool bSuccess = true;
            Logger?.LogEnter();

            ActivateModalDlg(ErrorModalDlg.None);

            WaitingForData = true;

            if (Os==HP_Platform.Mac)
            {
                _callback_url = "hpsmart://potg/";
            }

            string Uri = GetAppropriateStack(CommonConventionsPerServer.Singleton.POTG_AWARENESS_URL,
                                           "https://www.portal-dev.example/gateway/services/print-on-the-go/pa_valueprop_p1",
                                           "http://localhost:9005/gateway/services/print-on-the-go/pa_valueprop_p1");

            await Utilities.CheckAndUpdateCookieBanner(Uri, _systemUtilities, _appSettings, Logger);

            Logger?.LogInfo($"Setting JWeb control URI to: {Uri}");

            JWebPageUri = Uri;

            // Give it time to get properly bound.
            await Task.Delay(10);

            WaitingForData = false;

            Logger.LogExit();
            return bSuccess;
        }

    }
}
