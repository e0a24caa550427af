/*
 * View model for the setup page that asks the user to unplug the USB cable. FirstTimeInit must run
 * first, because it stores the arguments and the shared setup helper that every other method
 * reads. Initialize then configures the shared title bar, registers CancelButtonHandler as its
 * cancel action and loads the header text. NextButtonHandler asks the helper's connection helper
 * whether the previous device is still on USB. If it is, the unplug dialog is shown and the page
 * stays put; otherwise the flow moves on to the remove-USB-instance page.
 */
using System;
using System.Threading.Tasks;
using HPResourceInstance.Abstractions;
using IXVEVO.ExtensionsVm.OobeSetup.Abstractions;
using IXVEVO.ExtensionViewModels.CommonUi;
using IXVEVO.Jarvis.Definitions;
using IXVEVO.Jarvis.DevSettings;
using IXVEVO.Jarvis.DeviceSvcs;
using IXVEVO.Jarvis.Logger;
using IXVEVO.Jarvis.SysUtils;

namespace IXVEVO.ExtensionsVm.OobeSetup
{
    public class OobeUnplugUSBCableViewModel : CancelPageViewModel
    {
        #region fields

        private readonly IDeviceManager _deviceManager;

        private IResourceInstance _resourceInstance;

        private bool _waitingForData;

        private string _header;

        private bool _showPhoneMode;

        private bool _isPhone;

        private bool _waitingForSomeTime;

        private IOobeSetupHelper _oobeSetupHelper;

        private ILogHelper _logger;

        private OobeExtCommandEventArgs _oobeArgs;

        private bool _showOkButton;

        private bool _showBackButton;

        private bool _showUnplugUsbCableDialog;

        #endregion fields

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="OobeUnplugUSBCableViewModel"/> class.
        /// </summary>
        /// <param name="deviceManager">DeviceManager reference</param>
        /// <param name="logger">Logging reference</param>
        /// <exception cref="ArgumentNullException">if one of the params is undefined</exception>
        public OobeUnplugUSBCableViewModel(IDeviceManager deviceManager, ILogHelper logger)
            : base(PageId.OobeUnplugUsbCable)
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

        #region properties

        public bool WaitingForData
        {
            get { return _waitingForData; }
            set { this.SetProperty(ref _waitingForData, value); }
        }

        public string TextHeader
        {
            get { return _header; }
            set { this.SetProperty(ref _header, value); }
        }

        public bool ShowOkButton
        {
            get { return _showOkButton; }
            set { this.SetProperty(ref _showOkButton, value); }
        }

        public bool ShowBackButton
        {
            get { return _showBackButton; }
            set { this.SetProperty(ref _showBackButton, value); }
        }

        public bool ShowPhoneMode
        {
            get { return _showPhoneMode; }
            set { this.SetProperty(ref _showPhoneMode, value); }
        }

        /// <summary>
        /// Gets a value indicating whether the hardware device is a phone device.
        /// </summary>
        public bool IsPhone
        {
            get { return _isPhone = false; }
        }

        public bool WaitingForSomeTime
        {
            get { return _waitingForSomeTime; }
            set { this.SetProperty(ref _waitingForSomeTime, value); }
        }

        public bool ShowUnplugUsbCableDialog
        {
            get { return _showUnplugUsbCableDialog; }
            set { this.SetProperty(ref _showUnplugUsbCableDialog, value); }
        }

        #endregion properties

        #region methods

        /// <summary>
        /// Being async void, callers cannot await this; the cancel confirmation appears only after
        /// UpdateAssociatedStatus completes.
        /// </summary>
        public async void CancelButtonHandler()
        {
            await this.UpdateAssociatedStatus();
            this.ShowCancelConfirmation = true;
        }

        /// <summary>
        /// Returns true on every path, including when setup is exiting or PreviousDevice is null,
        /// in which case nothing changes.
        /// </summary>
        public async Task<bool> NextButtonHandler()
        {
            if (!_oobeSetupHelper.ExitOobeSetup && _oobeSetupHelper.PreviousDevice != null)
            {
                // The cast requires PreviousDevice to be a DeviceDataContract; any other
                // implementation throws InvalidCastException before the check runs.
                if (await _oobeSetupHelper.ConnectionHelper.VerifyUsbConnection((DeviceDataContract)_oobeSetupHelper.PreviousDevice))
                {
                    // The cable is still detected, so the dialog asks the user to unplug it;
                    // pressing Next again repeats the check.
                    ShowUnplugUsbCableDialog = true;
                }
                else
                {
                    // The cable is gone, so the dialog is closed before navigating away.
                    ShowUnplugUsbCableDialog = false;

                    // To remove the references of the printer first established USB connection, causing 
                    // potential memory leaks
                    _oobeSetupHelper.GoToPage(PageId.OobeRemoveUsbInstance, _oobeArgs);
                }
            }

            return true;
        }

        /// <summary>
        /// Only hides the dialog, with no navigation; the user must press Next again to re-check
        /// the connection.
        /// </summary>
        public  void UnplugUsbDialogDismissHandler()
        {
            ShowUnplugUsbCableDialog = false;
        }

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

            // The helper comes from the arguments, so arguments without a helper are rejected here
            // rather than failing later in Initialize.
            if (_oobeSetupHelper == null)
            {
                throw new ArgumentNullException(nameof(_oobeSetupHelper));
            }

            this.ExtensionEventArgs = _oobeArgs;
            this.HelperObject = _oobeSetupHelper;
            this._resourceInstance = ResourceModule.GetRegisteredInstance(ResourceModuleId.OobeSetup);
            // Copies the session flag onto the shared helper so later pages in the flow read it
            // there.
            _oobeSetupHelper.CanCreateOwsSession = _oobeArgs.CanCreateOwsSession;
        }

        /// <summary>
        /// Initializes the OobeUnplugUSBCableViewModel.
        /// </summary>
        public void Initialize()
        {
            // The OK button and header are reset before the title bar is set up; both get their
            // final values at the end of this method.
            ShowOkButton = false;
            TextHeader = string.Empty;
            // Uses the helper and resource instance stored by FirstTimeInit; calling this first
            // throws NullReferenceException.
            this._oobeSetupHelper.ShellTitleBar.SetTitleBarElements(null, PageId.OobeInitialize, false, false, null, false, true, false, false);
            this._oobeSetupHelper.ShellTitleBar.SetCancelEventhandlerAction(CancelButtonHandler);
            this._oobeSetupHelper.ShellTitleBar.HideNavigation(true);
            this._oobeSetupHelper.ShellTitleBar.HideSwBackButton(true);

            ShowOkButton = true;
            ShowCancelConfirmation = false;
            // Records the progress state on the shared helper each time the page is initialized,
            // so other pages see it.
            _oobeSetupHelper.CurrentState = OobeProgressStates.AwcCmplt;
            IsDeviceConnected = true;
            ShowUnplugUsbCableDialog = false;
            // The title comes from the OobeSetup resource module looked up in FirstTimeInit.
            TextHeader = _resourceInstance.GetString("OobeUnplugUSBCableTitle/Text");
        }

        public void BackButtonHandler()
        {
            // Hands the stored arguments back to the helper so the previous page receives the same
            // context.
            _oobeSetupHelper.GoBack(_oobeArgs);
        }

        #endregion methods
    }
}
