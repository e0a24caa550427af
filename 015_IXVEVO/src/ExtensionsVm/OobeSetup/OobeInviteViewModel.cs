using System;
using IXVEVO.ExtensionsVm.OobeSetup.Abstractions;
using IXVEVO.ExtensionViewModels.CommonUi;
using IXVEVO.Jarvis.DeviceSvcs;
using IXVEVO.Jarvis.Logger;
using HPResourceInstance.Abstractions;

namespace IXVEVO.ExtensionsVm.OobeSetup
{
    /// <summary>
    /// Viewmodel for the page that invites others to print to the printer set up; it goes back to
    /// the setup page that opened it.
    /// </summary>
    public class OobeInviteViewModel : CancelPageViewModel
    {
        private readonly IDeviceManager _deviceManager;
        private readonly ILogHelper _logger;
        private IResourceInstance _resourceInstance;
        private IOobeSetupHelper _oobeSetupHelper;
        private OobeExtCommandEventArgs _oobeArgs;
        private string _inviteText;

        public OobeInviteViewModel(IDeviceManager deviceManager, ILogHelper logger) : base(PageId.OobeInvite)
        {
            _deviceManager = deviceManager ?? throw new ArgumentNullException(nameof(deviceManager));
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));
        }

        public string InviteText
        {
            get { return _inviteText; }
            set { SetProperty(ref _inviteText, value); }
        }

        public void FirstTimeInit(OobeExtCommandEventArgs oobeArgs)
        {
            _oobeArgs = oobeArgs ?? throw new ArgumentNullException(nameof(oobeArgs));
            _oobeSetupHelper = oobeArgs.OobeSetupHelper ?? throw new ArgumentNullException(nameof(_oobeSetupHelper));
            ExtensionEventArgs = _oobeArgs;
            HelperObject = _oobeSetupHelper;
            _resourceInstance = ResourceModule.GetRegisteredInstance(ResourceModuleId.OobeSetup);
        }

        public void Initialize()
        {
            _oobeSetupHelper.ShellTitleBar.SetTitleBarElements(null, PageId.OobeInitialize, false, false, null, false, true, false, false);
            _oobeSetupHelper.ShellTitleBar.SetCancelEventhandlerAction(CancelButtonHandler);
            _oobeSetupHelper.ShellTitleBar.HideNavigation(true);
            _oobeSetupHelper.ShellTitleBar.HideSwBackButton(true);
            ShowCancelConfirmation = false;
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

        public async void CancelButtonHandler()
        {
            await UpdateAssociatedStatus();
            ShowCancelConfirmation = true;
        }
    }
}
