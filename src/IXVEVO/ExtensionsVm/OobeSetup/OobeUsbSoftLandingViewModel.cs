using System;
using IXVEVO.Jarvis.DeviceSvcs;
using IXVEVO.Jarvis.Logger;
using IXVEVO.ExtensionsVm.OobeSetup.Abstractions;
using HPResourceInstance.Abstractions;
using IXVEVO.ExtensionViewModels.CommonUi;

namespace IXVEVO.ExtensionsVm.OobeSetup
{
    /// <summary>
    ///  OobeUsbSoftLandingView model
    /// </summary>
    public class OobeUsbSoftLandingViewModel : CancelPageViewModel
    {
        #region fields
        /// <summary>
        /// The device manager reference
        /// </summary>
        private readonly IDeviceManager _deviceManager;

        /// <summary>
        /// Holds the reference to the resource instance for text rendering.
        /// </summary>
        private IResourceInstance _resourceInstance;

        /// <summary>
        /// The oobe setup helper reference
        /// </summary>
        private IOobeSetupHelper _oobeSetupHelper;

        /// <summary>
        /// Logging reference 
        /// </summary>
        private readonly ILogHelper _logger;

        /// <summary>
        /// The oobe argument reference
        /// </summary>
        private OobeExtCommandEventArgs _oobeArgs;
        #endregion fields

        #region Constructor
        /// <summary>
        /// Initializes a new instance of the <see cref="OobeUsbSoftLandingViewModel"/> class.
        /// </summary>
        /// <param name="deviceManager">DeviceManager reference</param>
        /// <param name="logger">Logging reference</param>
        /// <exception cref="ArgumentNullException">if one of the params is undefined</exception>
        public OobeUsbSoftLandingViewModel(IDeviceManager deviceManager, ILogHelper logger)
            : base(PageId.OobeUsbSoftLanding)
        {
            if (logger == null)
            {
                throw new ArgumentNullException(nameof(logger));
            }

            if (deviceManager == null)
            {
                throw new ArgumentNullException(nameof(deviceManager));
            }

            this._deviceManager = deviceManager;
            this._logger = logger;
        }
        #endregion Constructor

        /// <summary>
        /// Performs the first time viewModle initialization
        /// </summary>
        /// <param name="oobeArgs">The oobe arguments.</param>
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

            this.ExtensionEventArgs = _oobeArgs;
            this.HelperObject = _oobeSetupHelper;
            this._resourceInstance = ResourceModule.GetRegisteredInstance(ResourceModuleId.OobeSetup);
        }

        #region Button Handlers

        /// <summary>
        /// Cancels the button handler.
        /// </summary>
        public async void CancelButtonHandler()
        {
            await this.UpdateAssociatedStatus();
            this.ShowCancelConfirmation = true;
        }

        /// <summary>
        /// Nexts the button handler.
        /// </summary>
        public void NextButtonHandler()
        {
            // When setup is exiting, or the model matches neither branch, the button does nothing
            // and the page stays.
            if (!_oobeSetupHelper.ExitOobeSetup)
            {
                if (_oobeSetupHelper.PrinterBizModel == BizModelEnum.E2E)
                {
                    _oobeSetupHelper.GoToPage(PageId.OobeForceUsbToNetwork, _oobeArgs);
                    return;
                }

                // Flex with any other offer value falls through without navigating.
                if (_oobeSetupHelper.PrinterBizModel == BizModelEnum.Flex && _oobeSetupHelper.PrinterBizModelOffer == 1)
                {
                    _oobeSetupHelper.GoToPage(PageId.OobeFlexUsbToNetwork, _oobeArgs);
                }
            }
        }

        #endregion Button Handlers

        #region methods
        /// <summary>
        /// Initializes View slides and title bar
        /// </summary>
        public void Initialize()
        {
            // Same title bar setup as the other USB pages; navigation and the software back button
            // stay hidden, so Cancel is the only title bar action.
            this._oobeSetupHelper.ShellTitleBar.SetTitleBarElements(null, PageId.OobeInitialize, false, false, null, false, true, false, false);
            // The cancel action is registered on each Initialize, so it points at this page's
            // handler again after returning to the page.
            this._oobeSetupHelper.ShellTitleBar.SetCancelEventhandlerAction(CancelButtonHandler);
            this._oobeSetupHelper.ShellTitleBar.HideNavigation(true);
            this._oobeSetupHelper.ShellTitleBar.HideSwBackButton(true);
        }
        #endregion methods

    }
}
