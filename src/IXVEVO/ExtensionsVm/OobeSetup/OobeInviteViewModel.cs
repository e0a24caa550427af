using IXVEVO.ExtensionViewModels.CommonUi;
using IXVEVO.Jarvis.DeviceSvcs;
using IXVEVO.Jarvis.Logger;

namespace IXVEVO.ExtensionsVm.OobeSetup
{
    /// <summary>
    /// Viewmodel for the page that invites others to print to the printer set up; it goes back to
    /// the setup page that opened it.
    /// </summary>
    public class OobeInviteViewModel : OobeSetupPageViewModel
    {
        private string _inviteText;

        public OobeInviteViewModel(IDeviceManager deviceManager, ILogHelper logger) : base(PageId.OobeInvite, deviceManager, logger)
        {
        }

        public string InviteText
        {
            get { return _inviteText; }
            set { SetProperty(ref _inviteText, value); }
        }

        public void Initialize()
        {
            ShowTitleBar();
            InviteText = string.Format(_resourceInstance.GetString("InviteBody/Text"), _oobeSetupHelper.CurrentDevice?.DisplayName ?? _oobeSetupHelper.NetworkPrinterDisplayName);
        }

        /// <summary>
        /// Back to the setup page that opened the invitation.
        /// </summary>
        public void NextButtonHandler()
        {
            if (!_oobeSetupHelper.ExitOobeSetup)
            {
                _oobeSetupHelper.GoBack(_oobeArgs);
            }
        }
    }
}
