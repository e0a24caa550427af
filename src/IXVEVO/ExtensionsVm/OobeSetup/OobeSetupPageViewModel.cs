using System;
using IXVEVO.ExtensionsVm.OobeSetup.Abstractions;
using IXVEVO.ExtensionViewModels.CommonUi;
using IXVEVO.Jarvis.DeviceSvcs;
using IXVEVO.Jarvis.Logger;
using HPResourceInstance.Abstractions;

namespace IXVEVO.ExtensionsVm.OobeSetup
{
    /// <summary>
    /// The base of the setup pages' view models that have no class of their own: each takes the wizard's
    /// arguments and setup helper once a run (FirstTimeInit), shows the wizard's title bar and asks
    /// before cancelling.
    /// </summary>
    public abstract class OobeSetupPageViewModel : CancelPageViewModel
    {
        private readonly IDeviceManager _deviceManager;
        private readonly ILogHelper _logger;
        protected IResourceInstance _resourceInstance;
        protected IOobeSetupHelper _oobeSetupHelper;
        protected OobeExtCommandEventArgs _oobeArgs;

        protected OobeSetupPageViewModel(PageId pageId, IDeviceManager deviceManager, ILogHelper logger) : base(pageId)
        {
            _deviceManager = deviceManager ?? throw new ArgumentNullException(nameof(deviceManager));
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));
        }

        public virtual void FirstTimeInit(OobeExtCommandEventArgs oobeArgs)
        {
            _oobeArgs = oobeArgs ?? throw new ArgumentNullException(nameof(oobeArgs));
            _oobeSetupHelper = oobeArgs.OobeSetupHelper ?? throw new ArgumentNullException(nameof(_oobeSetupHelper));
            ExtensionEventArgs = _oobeArgs;
            HelperObject = _oobeSetupHelper;
            _resourceInstance = ResourceModule.GetRegisteredInstance(ResourceModuleId.OobeSetup);
        }

        /// <summary>
        /// The wizard's title bar for the page: no navigation and no back button; Cancel asks first.
        /// </summary>
        protected void ShowTitleBar()
        {
            _oobeSetupHelper.ShellTitleBar.SetTitleBarElements(null, PageId.OobeInitialize, false, false, null, false, true, false, false);
            _oobeSetupHelper.ShellTitleBar.SetCancelEventhandlerAction(CancelButtonHandler);
            _oobeSetupHelper.ShellTitleBar.HideNavigation(true);
            _oobeSetupHelper.ShellTitleBar.HideSwBackButton(true);
            ShowCancelConfirmation = false;
        }

        public async void CancelButtonHandler()
        {
            await UpdateAssociatedStatus();
            ShowCancelConfirmation = true;
        }
    }
}
