using System;
using IXVEVO.ExtensionsVm.OobeSetup.Abstractions;
using IXVEVO.ExtensionViewModels.CommonUi;
using IXVEVO.Jarvis.DeviceSvcs;
using IXVEVO.Jarvis.Logger;
using HPResourceInstance.Abstractions;

namespace IXVEVO.ExtensionsVm.OobeSetup
{
    /// <summary>
    /// Viewmodel for the ethernet connection page in OOBE flow
    /// </summary>
    public class OobeConnectionEthernetViewModel : CancelPageViewModel
    {
        #region Private Variables

        private readonly IDeviceManager _deviceManager;
        private IResourceInstance _resourceInstance;
        private IOobeSetupHelper _oobeSetupHelper;
        private ILogHelper _logger;
        private OobeExtCommandEventArgs _oobeArgs;
        private string _header;
        private bool _isEthernetSelection;
        private bool _showOkButton;
        private bool _enableContinueButton;
        private bool _showContinueButton;
        private bool _showBackButton;
        private bool _waitingForSomeTime;
        private bool _showUsbInfoHelpOverlay;
        private bool _displayHelpButton;
        /// <summary>
        /// This URI is not used anywhere in this class.
        /// </summary>
        private const string MOREHELP_URI = "http://www.printer-vendor.example/support/TangoClass/wifisetup";

        #endregion Private Variables

        /// <summary>
        /// Both dependencies are required. The setup helper is supplied later in FirstTimeInit, so
        /// Initialize and all handlers must not run before FirstTimeInit.
        /// </summary>
        public OobeConnectionEthernetViewModel(IDeviceManager deviceManager, ILogHelper logger) : base(PageId.OobeConnectionEthernet)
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

        #region Bindable Properties

        /// <summary>
        /// Sets the text for the page header
        /// </summary>
        public string TextHeader
        {
            get { return this._header; }
            set { SetProperty(ref this._header, value); }
        }
        /// <summary>
        /// Sets true if the user has selected an Ethernet connection on the connection mode page
        /// otherwise returns false
        /// </summary>
        public bool IsEthernetSelection
        {
            get { return this._isEthernetSelection; }
            set { SetProperty(ref this._isEthernetSelection, value); }
        }
        /// <summary>
        /// Determines the visibility of the OK button
        /// </summary>
        public bool ShowOkButton
        {
            get { return this._showOkButton; }
            set { SetProperty(ref this._showOkButton, value); }
        }
        /// <summary>
        /// Determines whether the Continue button is enabled
        /// </summary>
        public bool EnableContinueButton
        {
            get { return this._enableContinueButton; }
            set { SetProperty(ref this._enableContinueButton, value); }
        }
        /// <summary>
        /// Determines the visibility of the Continue button
        /// </summary>
        public bool ShowContinueButton
        {
            get { return this._showContinueButton; }
            set { SetProperty(ref this._showContinueButton, value); }
        }
        /// <summary>
        /// Determines the visibility of the Back button
        /// </summary>
        public bool ShowBackButton
        {
            get { return this._showBackButton; }
            set { SetProperty(ref this._showBackButton, value); }
        }

        /// <summary>
        /// if set, this will block any action from existing the OOBE process without user response
        /// displays a progress bar on the page
        /// </summary>
        public bool WaitingForSomeTime
        {
            get { return this._waitingForSomeTime; }
            set { SetProperty(ref this._waitingForSomeTime, value); }
        }
        /// <summary>
        /// XAML binding to make the USB info overlay visible in the Ethernet connect page
        /// </summary>
        public bool ShowUsbInfoHelpOverlay
        {
            get { return this._showUsbInfoHelpOverlay; }
            set { SetProperty(ref this._showUsbInfoHelpOverlay, value); }
        }

        /// <summary>
        /// GoBtn on Ethernet connect page is based on whether help is 
        /// available or no. Since using WPF type controls and not iOS buttons
        /// the the XAML binding is done
        /// </summary>
        public bool DisplayHelpButton
        {
            get { return this._displayHelpButton; }
            set { SetProperty(ref this._displayHelpButton, value); }
        }
        
          #endregion Bindable Properties

        #region Public Methods

        /// <summary>
        /// Run the first time the view is navigated to.
        /// </summary>
        public void FirstTimeInit(OobeExtCommandEventArgs oobeArgs)
        {
            if (oobeArgs == null)
            {
                throw new ArgumentNullException(nameof(oobeArgs));
            }

            this._oobeArgs = oobeArgs;
            this._oobeSetupHelper = oobeArgs.OobeSetupHelper;
            if (this._oobeSetupHelper == null)
            {
                throw new ArgumentNullException(nameof(_oobeSetupHelper));
            }

            ExtensionEventArgs = this._oobeArgs;

            // to make the help overlay dismissable
            HelperObject = this._oobeSetupHelper;
            // The resources must be obtained here, because Initialize reads the header string from
            // this instance and would throw on null.
            this._resourceInstance = ResourceModule.GetRegisteredInstance(ResourceModuleId.OobeSetup);
            this._oobeSetupHelper.CanCreateOwsSession = this._oobeArgs.CanCreateOwsSession;
        }

        public void NextButtonHandler()
        {
            // When setup is exiting, Next is ignored and the user is not sent on to the
            // wait-for-printer page.
            if (!this._oobeSetupHelper.ExitOobeSetup)
            {
                this._oobeSetupHelper.GoToPage(PageId.OobeWaitForPrinter, this._oobeArgs);
            }
        }

        /// <summary>
        /// Initializes this view model based on it's current state.
        /// </summary>
        public void Initialize()
        {
            // Unlike the congrats page, this one turns on one title bar flag and registers a
            // cancel handler. The title bar's cancel action therefore opens this page's cancel
            // confirmation.
            this._oobeSetupHelper.ShellTitleBar.SetTitleBarElements(null, PageId.OobeInitialize, false, false, null, false, true, false, false);
            this._oobeSetupHelper.ShellTitleBar.SetCancelEventhandlerAction(CancelButtonHandler);
            this._oobeSetupHelper.ShellTitleBar.HideNavigation(true);
            this._oobeSetupHelper.ShellTitleBar.HideSwBackButton(true);

            // Every flag is cleared first and then only the ones this page needs are set. Values
            // left over from an earlier visit on a reused view model therefore never remain.
            TextHeader = string.Empty;
            this.IsEthernetSelection = false;
            this.ShowBackButton = false;
            this.ShowOkButton = false;
            this.EnableContinueButton = false;
            this.ShowContinueButton = false;
            this.TextHeader = string.Empty;
            this.ShowCancelConfirmation = false;
            this.DisplayHelpButton = false;
          
            // The header text comes from the OobeSetup resource module loaded in FirstTimeInit.
            TextHeader  = this._resourceInstance.GetString("EthernetClient2Title/Text");
            this.ShowOkButton = true;
            this.ShowContinueButton = false;
            this.IsEthernetSelection = true;
            this.ShowBackButton = true;

            // Marks the flow as being at connection detection, which is the state other OOBE pages
            // look at when setup is resumed.
            this._oobeSetupHelper.CurrentState = OobeProgressStates.ConnDet;
           
        }
        /// <summary>
        /// Click handler for the cancel button. 
        /// </summary>
        public async void CancelButtonHandler()
        {
            await UpdateAssociatedStatus();

            ShowCancelConfirmation = true;
        }
        /// <summary>
        /// click handler for the back button. 
        /// </summary>
        public void BackButtonHandler()
        {
            // Back navigation is left to the helper, which decides the previous page from its own
            // history and the arguments passed.
            this._oobeSetupHelper.GoBack(this._oobeArgs);
        }

#endregion Public Methods
    }
}
