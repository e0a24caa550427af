namespace IXVEVO.ExtensionsVm.OobeSetup
{
    using System;
    using IXVEVO.AppTracking.Abstractions;
    using IXVEVO.ExtensionsVm.OobeSetup.Abstractions;
    using IXVEVO.Jarvis.DeviceSvcs;
    using IXVEVO.Jarvis.Logger;
    using IXVEVO.Jarvis.SysUtils;
    using HPResourceInstance.Abstractions;

    /// <summary>
    /// Oobe NoNetwork viewmodel.
    /// </summary>
    public class OobeNoNetworkViewModel : CancelPageViewModel
    {
        #region Private Members

        private readonly IDeviceManager _deviceManager;

        /// <summary>
        /// The resource instance.
        /// </summary>
        private IResourceInstance _resourceInstance;

        private bool _waitingForData;

        /// <summary>
        /// This flag picks which half of the two-step flow NextButtonHandler handles: the Yes/No
        /// choice, or the confirmation after the connect-to-network page.
        /// </summary>
        private bool _showConnectToNetworkPage;

        private bool _yesConnectToNetworkSelected;
        private bool _noThanksSelected;

        private bool _showOKButton;

        /// <summary>
        /// _loopCount is incremented on each choice and reset to zero on every exit path and in
        /// Initialize; nothing in this class reads it.
        /// </summary>
        private int _loopCount;

        /// <summary>
        /// The one instance of oobe setup member helper.
        /// </summary>
        private IOobeSetupHelper _oobeSetupHelper;

        /// <summary>
        /// The logger.
        /// </summary>
        private ILogHelper _logger;

        private OobeExtCommandEventArgs _oobeArgs;
        #endregion

        #region Constructor
        /// <summary>
        /// Initializes a new instance of the <see cref="OobeNoNetworkViewModel"/> class.
        /// </summary>
        /// <param name="deviceManager">This device manager instance will be used for getting available device services.</param>
        /// <param name="logger">logger helper passed by Indigo.</param>
        public OobeNoNetworkViewModel(IDeviceManager deviceManager, ILogHelper logger)
            : base(IXVEVO.ExtensionViewModels.CommonUi.PageId.OobeNoNetwork)
        {
            if (logger == null)
            {
                throw new ArgumentNullException("logger");
            }

            if (deviceManager == null)
            {
                throw new ArgumentNullException("deviceManager");
            }

            this._deviceManager = deviceManager;

            this._logger = logger;
        }
        #endregion

        #region ViewModel Properties

        /// <summary>
        /// Gets or sets a value indicating whether we are waiting for data from backend services.
        /// </summary>
        public bool WaitingForData
        {
            get
            {
                return this._waitingForData;
            }

            set
            {
                this.SetProperty(ref this._waitingForData, value);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether ShowConnectToNetworkPage.
        /// </summary>
        public bool ShowConnectToNetworkPage
        {
            get
            {
                return this._showConnectToNetworkPage;
            }

            set
            {
                this.SetProperty(ref this._showConnectToNetworkPage, value);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether YesConnectToNetworkSelected.
        /// </summary>
        public bool YesConnectToNetworkSelected
        {
            get
            {
                return this._yesConnectToNetworkSelected;
            }

            set
            {
                this.SetProperty(ref this._yesConnectToNetworkSelected, value);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether NoThanksSelected.
        /// </summary>
        public bool NoThanksSelected
        {
            get
            {
                return this._noThanksSelected;
            }

            set
            {
                this.SetProperty(ref this._noThanksSelected, value);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether show the ok button.
        /// </summary>
        public bool ShowOKButton
        {
            get
            {
                return this._showOKButton;
            }

            set
            {
                this.SetProperty(ref this._showOKButton, value);
            }
        }

        #endregion

        #region ViewModel Methods

        /// <summary>
        /// Runs when the user goes to first time page.
        /// </summary>
        /// <param name="oobeArgs">oobe ext command arguments.</param>
        public void FirstTimeInit(OobeExtCommandEventArgs oobeArgs)
        {
            if (oobeArgs == null)
            {
                throw new ArgumentNullException("oobeArgs");
            }

            this._oobeArgs = oobeArgs;
            this._oobeSetupHelper = oobeArgs.OobeSetupHelper;
            if (this._oobeSetupHelper == null)
            {
                throw new ArgumentNullException("_oobeSetupHelper");
            }
            this.ExtensionEventArgs = this._oobeArgs;

            this.HelperObject = this._oobeSetupHelper;

            this._resourceInstance = ResourceModule.GetRegisteredInstance(ResourceModuleId.OobeSetup);

            this._oobeSetupHelper.CanCreateOwsSession = this._oobeArgs.CanCreateOwsSession;
        }

        /// <summary>
        /// Runs when the user click next to proceed.
        /// </summary>
        public async void NextButtonHandler()
        {
            // Nothing happens once the setup is marked for exit, so a late click cannot navigate.
            if (!this._oobeSetupHelper.ExitOobeSetup)
            {
                if (!this.ShowConnectToNetworkPage)
                {
                    this._loopCount++;
                    // Yes stays on this page and swaps to the connect-to-network view, hiding OK
                    // until the user picks a radio button again.
                    if (this.YesConnectToNetworkSelected)
                    {
                        this._oobeSetupHelper.JustChangedToWifiNetwork = true;
                        this.ShowConnectToNetworkPage = true;
                        this.ShowOKButton = false;
                    }
                    else
                    {
                        // No Thanks leaves Wi-Fi: with a USB-connected device the wizard goes
                        // home, otherwise USB is chosen as the connection type and the USB page
                        // opens.
                        this._oobeSetupHelper.JustChangedToWifiNetwork = false;
                        this._loopCount = 0;
                        if (this._oobeSetupHelper.CurrentDevice != null && this._oobeSetupHelper.CurrentDevice.IsUsbConnected)
                        {
                            this._oobeSetupHelper.GoHome(this._oobeArgs);
                        }
                        else
                        {
                            this._oobeSetupHelper.ConnectionTypeSelected = ConnectionType.Usb;
                            this._oobeSetupHelper.GoToPage(IXVEVO.ExtensionViewModels.CommonUi.PageId.OobeConnectionUsb, this._oobeArgs);
                        }
                    }

                }
                else
                {
                    this.ShowOKButton = false;
                    // Connected Wi-Fi profiles are refreshed before going back, so the previous
                    // page sees the network the user may just have joined; a null adapter skips
                    // this step.
                    if (this._oobeSetupHelper.WifiAdapter != null)
                    {
                        await this._oobeSetupHelper.WifiAdapter.GetConnectedProfiles();
                    }

                    this._oobeSetupHelper.JustChangedToWifiNetwork = true;
                    this.ShowConnectToNetworkPage = false;
                    this._loopCount = 0;
                    this._oobeSetupHelper.GoBack(this._oobeArgs);
                }
            }
        }

        /// <summary>
        /// A helper method to initialize the viewmodel and the local variables.
        /// </summary>
        public void Initialize()
        {
            this._oobeSetupHelper.ShellTitleBar.SetTitleBarElements(null, IXVEVO.ExtensionViewModels.CommonUi.PageId.OobeInitialize, false, false, null, false, true, false, false);
            this._oobeSetupHelper.ShellTitleBar.SetCancelEventhandlerAction(this.CancelButtonHandler);
            this._oobeSetupHelper.ShellTitleBar.HideNavigation(true);
            this._oobeSetupHelper.ShellTitleBar.HideSwBackButton(true);

            this.WaitingForData = false;
            this.ShowCancelConfirmation = false;
            // Every visit resets all choices and the loop count and hides OK, so a new choice is
            // needed before Next is offered.
            this._oobeSetupHelper.CurrentState = OobeProgressStates.NoNetwFound;
            this.ShowConnectToNetworkPage = false;

            this.YesConnectToNetworkSelected = false;
            this.NoThanksSelected = false;
            this.ShowOKButton = false;
            this._loopCount = 0;
        }

        /// <summary>
        /// Runs when the user request for a cancel.
        /// </summary>
        public async void CancelButtonHandler()
        {
            await this.UpdateAssociatedStatus();

            this.ShowCancelConfirmation = true;
        }

        /// <summary>
        /// Runs when the user select a yes or no radio button. 
        /// </summary>
        public void RadioButtonHandler()
        {
            // OK appears only after a radio button is picked, so Next cannot run with no choice
            // made.
            this.ShowOKButton = true;
        }

        #endregion ViewModel Methods
    }
}
