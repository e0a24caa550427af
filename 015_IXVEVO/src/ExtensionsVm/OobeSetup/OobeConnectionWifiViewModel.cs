using System;
using IXVEVO.ExtensionsVm.OobeSetup.Abstractions;
using IXVEVO.ExtensionViewModels.CommonUi;
using IXVEVO.Jarvis.DeviceSvcs;
using IXVEVO.Jarvis.Logger;
using HPResourceInstance.Abstractions;

namespace IXVEVO.ExtensionsVm.OobeSetup
{
    /// <summary>
    /// Viewmodel for the Wi-Fi connection page in OOBE flow: the user connects the printer to the
    /// Wi-Fi network from its control panel, then the setup waits for it on the network.
    /// </summary>
    public class OobeConnectionWifiViewModel : CancelPageViewModel
    {
        private readonly IDeviceManager _deviceManager;
        private readonly ILogHelper _logger;
        private IResourceInstance _resourceInstance;
        private IOobeSetupHelper _oobeSetupHelper;
        private OobeExtCommandEventArgs _oobeArgs;
        private string _header;

        public OobeConnectionWifiViewModel(IDeviceManager deviceManager, ILogHelper logger) : base(PageId.OobeConnectionWifi)
        {
            _deviceManager = deviceManager ?? throw new ArgumentNullException(nameof(deviceManager));
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));
        }

        public string TextHeader
        {
            get { return _header; }
            set { SetProperty(ref _header, value); }
        }

        public void FirstTimeInit(OobeExtCommandEventArgs oobeArgs)
        {
            _oobeArgs = oobeArgs ?? throw new ArgumentNullException(nameof(oobeArgs));
            _oobeSetupHelper = oobeArgs.OobeSetupHelper ?? throw new ArgumentNullException(nameof(_oobeSetupHelper));
            ExtensionEventArgs = _oobeArgs;
            HelperObject = _oobeSetupHelper;
            _resourceInstance = ResourceModule.GetRegisteredInstance(ResourceModuleId.OobeSetup);
            _oobeSetupHelper.CanCreateOwsSession = _oobeArgs.CanCreateOwsSession;
        }

        public void Initialize()
        {
            _oobeSetupHelper.ShellTitleBar.SetTitleBarElements(null, PageId.OobeInitialize, false, false, null, false, true, false, false);
            _oobeSetupHelper.ShellTitleBar.SetCancelEventhandlerAction(CancelButtonHandler);
            _oobeSetupHelper.ShellTitleBar.HideNavigation(true);
            _oobeSetupHelper.ShellTitleBar.HideSwBackButton(true);

            ShowCancelConfirmation = false;
            TextHeader = _resourceInstance.GetString("WifiClientTitle/Text");
            _oobeSetupHelper.CurrentState = OobeProgressStates.ConnDet;
        }

        public void NextButtonHandler()
        {
            if (!_oobeSetupHelper.ExitOobeSetup)
            {
                _oobeSetupHelper.GoToPage(PageId.OobeWaitForPrinter, _oobeArgs);
            }
        }

        public void BackButtonHandler()
        {
            _oobeSetupHelper.GoBack(_oobeArgs);
        }

        public async void CancelButtonHandler()
        {
            await UpdateAssociatedStatus();
            ShowCancelConfirmation = true;
        }
    }
}
