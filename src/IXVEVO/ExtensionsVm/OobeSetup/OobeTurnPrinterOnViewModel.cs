/*
 * Backs the OOBE page that asks the user to turn the printer on. FirstTimeInit stores the args and
 * the shared setup helper and copies CanCreateOwsSession into the helper. Initialize then sets up
 * the title bar, wires cancel to CancelButtonHandler and sets the TurnOnPrn progress state. Next
 * opens the OobeInitialize page unless the helper's ExitOobeSetup flag is set.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using IXVEVO.ExtensionsVm.OobeSetup.Abstractions;
using IXVEVO.ExtensionViewModels.CommonUi;
using IXVEVO.Jarvis.Logger;
using IXVEVO.Jarvis.SysUtils;
using IXVEVO.Jarvis.DeviceSvcs;

namespace IXVEVO.ExtensionsVm.OobeSetup
{
    [SuppressMessage("ReSharper", "ClassWithVirtualMembersNeverInherited.Global")]
    [SuppressMessage("ReSharper", "MemberCanBeProtected.Global")]
    [SuppressMessage("ReSharper", "UnusedAutoPropertyAccessor.Global")]
    public class OobeTurnPrinterOnViewModel : CancelPageViewModel
    {
        private readonly IDeviceManager _deviceManager;
        private HPResourceInstance.Abstractions.IResourceInstance _resourceInstance;
        private bool _waitingForData;
        private IOobeSetupHelper _oobeSetupHelper;
        private ILogHelper _logger;
        private OobeExtCommandEventArgs _oobeArgs;
        private bool _showHelpInfoOverlay;

        /// <summary>
        /// Throws ArgumentNullException when the logger or the device manager is null.
        /// </summary>
        public OobeTurnPrinterOnViewModel(IDeviceManager deviceManager, ILogHelper logger) : base(PageId.OobeTurnPrinterOn)
        {
            if (logger == null)
            {
                throw new ArgumentNullException(nameof(logger));
            }
            if (deviceManager == null)
            {
                throw new ArgumentNullException(nameof(deviceManager));
            }

            _deviceManager = deviceManager;
            _logger = logger;
        }

        public bool WaitingForData
        {
            get => _waitingForData;
            set => SetProperty(ref _waitingForData, value);
        }

        public bool DisplayInfoHelpOverlay
        {
            get => _showHelpInfoOverlay;
            set => SetProperty(ref _showHelpInfoOverlay, value);
        }

        /// <summary>
        /// Must run before Initialize and the handlers, because they use the helper set here.
        /// Throws when oobeArgs or its OobeSetupHelper is null.
        /// </summary>
        public void FirstTimeInit(OobeExtCommandEventArgs oobeArgs)
        {
            if (oobeArgs == null)
            {
                throw new ArgumentNullException(nameof(oobeArgs));
            }

            _oobeArgs = oobeArgs;
            _oobeSetupHelper = oobeArgs.OobeSetupHelper;
            if (_oobeSetupHelper == null)
            {
                throw new ArgumentNullException(nameof(_oobeSetupHelper));
            }

            ExtensionEventArgs = _oobeArgs;
            HelperObject = _oobeSetupHelper;

            _resourceInstance = HPResourceInstance.Abstractions.ResourceModule.GetRegisteredInstance(HPResourceInstance.Abstractions.ResourceModuleId.OobeSetup);
            // Passes the OWS session permission from the launch args into the shared helper for
            // later pages.
            _oobeSetupHelper.CanCreateOwsSession = _oobeArgs.CanCreateOwsSession;
        }

        public void Initialize()
        {
            // The title bar is set up before the cancel action is registered and navigation is
            // hidden.
            _oobeSetupHelper.ShellTitleBar.SetTitleBarElements(null, PageId.OobeInitialize,false, false, null, false, true);
            _oobeSetupHelper.ShellTitleBar.SetCancelEventhandlerAction(CancelButtonHandler);
            _oobeSetupHelper.ShellTitleBar.HideNavigation(true);
            _oobeSetupHelper.ShellTitleBar.HideSwBackButton(true);
            _oobeSetupHelper.CurrentState = OobeProgressStates.TurnOnPrn;
            ShowCancelConfirmation = false;
        }

        /// <summary>
        /// Registered as the title bar's cancel action in Initialize. The confirmation is shown
        /// only after the association status update completes.
        /// </summary>
        public async void CancelButtonHandler()
        {
            await UpdateAssociatedStatus();
            ShowCancelConfirmation = true;
        }

        /// <summary>
        /// Does nothing when ExitOobeSetup is set, which leaves the user on this page.
        /// </summary>
        public void NextButtonHandler()
        {
            if (!_oobeSetupHelper.ExitOobeSetup)
            {
                _oobeSetupHelper.GoToPage(PageId.OobeInitialize, _oobeArgs);
            }
        }
    }
}
