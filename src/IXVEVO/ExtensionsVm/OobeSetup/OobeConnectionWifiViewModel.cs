using IXVEVO.ExtensionsVm.OobeSetup.Abstractions;
using IXVEVO.ExtensionViewModels.CommonUi;
using IXVEVO.Jarvis.DeviceSvcs;
using IXVEVO.Jarvis.Logger;

namespace IXVEVO.ExtensionsVm.OobeSetup
{
    /// <summary>
    /// Viewmodel for the Wi-Fi connection page in OOBE flow: the user connects the printer to the
    /// Wi-Fi network from its control panel, then the setup waits for it on the network.
    /// </summary>
    public class OobeConnectionWifiViewModel : OobeSetupPageViewModel
    {
        private string _header;

        public OobeConnectionWifiViewModel(IDeviceManager deviceManager, ILogHelper logger) : base(PageId.OobeConnectionWifi, deviceManager, logger)
        {
        }

        public string TextHeader
        {
            get { return _header; }
            set { SetProperty(ref _header, value); }
        }

        public override void FirstTimeInit(OobeExtCommandEventArgs oobeArgs)
        {
            base.FirstTimeInit(oobeArgs);
            _oobeSetupHelper.CanCreateOwsSession = _oobeArgs.CanCreateOwsSession;
        }

        public void Initialize()
        {
            ShowTitleBar();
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
    }
}
