/*
 * Backs the shortcuts page, which, unlike the other JWeb view models here, never resolves or
 * assigns a page address. Startup only resets the error dialog, raises WaitingForData, waits
 * briefly and lowers it again, so JWebPageUri is left as it is.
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
    public class HpShortcutsVm : HpJWebVmBase
    {
        private readonly IDeveloperSettings _devSettings;

        public HpShortcutsVm(ILogHelper logHelper, IDeveloperSettings devSettings, IDeviceManager deviceManager, IAppSettings appSettings, IHPSystemUtilities sysUtils) : 
            base(PageId.Shortcuts, PageId.None, logHelper, deviceManager, "ShortcutsExtDescriptionId", appSettings,sysUtils)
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

            // Give it time to get properly bound.
            await Task.Delay(10);

            // Lowered after the delay even though no data is fetched; the method returns true
            // every time.
            WaitingForData = false;

            Logger.LogExit();
            return bSuccess;
        }

    }
}
