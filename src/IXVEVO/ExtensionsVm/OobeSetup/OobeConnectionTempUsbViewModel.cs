/*
 * Drives the setup page where the printer is connected by USB: bindable flags for the header,
 * buttons and a help overlay, and handlers the view calls. FirstTimeInit passes the session
 * permission from the setup arguments to the shared setup helper. Initialize then resets the page
 * and records the USB connection step as the current progress state. Next goes on to the
 * wait-for-printer page unless setup is exiting; Back and the overlay's more-help action return to
 * the previous page through the helper.
 */
using IXVEVO.ExtensionsVm.OobeSetup.Abstractions;
using IXVEVO.ExtensionViewModels.CommonUi;
using IXVEVO.Jarvis.DeviceSvcs;
using IXVEVO.Jarvis.Logger;

namespace IXVEVO.ExtensionsVm.OobeSetup
{
    /// <summary>
    /// Viewmodel for the USB connection page in OOBE flow: the user connects the printer with a
    /// USB cable, then the setup waits for it.
    /// </summary>
    public class OobeConnectionTempUsbViewModel : OobeSetupPageViewModel
    {
        /// <summary>
        /// Backing fields for the bound properties; every setter goes through SetProperty so the
        /// view is told of changes.
        /// </summary>
        private string _header;
        private bool _showOkButton;
        private bool _enableContinueButton;
        private bool _showBackButton;
        private bool _waitingForSomeTime;
        private bool _showUsbInfoHelpOverlay;
        private bool _displayHelpButton;

        public OobeConnectionTempUsbViewModel(IDeviceManager deviceManager, ILogHelper logger) : base(PageId.OobeConnectionTempUsb, deviceManager, logger)
        {
        }

        public string TextHeader
        {
            get { return _header; }
            set { SetProperty(ref _header, value); }
        }

        public bool ShowOkButton
        {
            get { return _showOkButton; }
            set { SetProperty(ref _showOkButton, value); }
        }

        public bool EnableContinueButton
        {
            get { return _enableContinueButton; }
            set { SetProperty(ref _enableContinueButton, value); }
        }

        public bool ShowBackButton
        {
            get { return _showBackButton; }
            set { SetProperty(ref _showBackButton, value); }
        }

        public bool WaitingForSomeTime
        {
            get { return _waitingForSomeTime; }
            set { SetProperty(ref _waitingForSomeTime, value); }
        }

        /// <summary>
        /// The help for a user without a USB cable.
        /// </summary>
        public bool ShowUsbInfoHelpOverlay
        {
            get { return _showUsbInfoHelpOverlay; }
            set { SetProperty(ref _showUsbInfoHelpOverlay, value); }
        }

        public bool DisplayHelpButton
        {
            get { return _displayHelpButton; }
            set { SetProperty(ref _displayHelpButton, value); }
        }

        public override void FirstTimeInit(OobeExtCommandEventArgs oobeArgs)
        {
            // The base call comes first, and the next line reads _oobeArgs rather than the
            // oobeArgs parameter.
            base.FirstTimeInit(oobeArgs);
            _oobeSetupHelper.CanCreateOwsSession = _oobeArgs.CanCreateOwsSession;
        }

        public void Initialize()
        {
            ShowTitleBar();
            // Closed on every initialization, so a revisited page never opens with the help
            // already showing.
            ShowUsbInfoHelpOverlay = false;
            TextHeader = _resourceInstance.GetString("UsbClientTitle/Text");
            ShowBackButton = true;
            DisplayHelpButton = true;
            EnableContinueButton = true;
            _oobeSetupHelper.CurrentState = OobeProgressStates.ConnDetUsb;
        }

        public void NextButtonHandler()
        {
            // While the helper says setup is exiting, the press does nothing and the page stays.
            if (!_oobeSetupHelper.ExitOobeSetup)
            {
                _oobeSetupHelper.GoToPage(PageId.OobeWaitForPrinter, _oobeArgs);
            }
        }

        public void BackButtonHandler()
        {
            _oobeSetupHelper.GoBack(_oobeArgs);
        }

        public void UsbInfoButtonHandler()
        {
            ShowUsbInfoHelpOverlay = true;
        }

        public void UsbInfoDismissHandler()
        {
            ShowUsbInfoHelpOverlay = false;
        }

        /// <summary>
        /// Without a cable the printer is connected another way: back to the choice.
        /// </summary>
        public void MoreHelpButtonHandler()
        {
            // Closes the overlay before leaving, so it is not left open on the previous page's
            // return path.
            ShowUsbInfoHelpOverlay = false;
            _oobeSetupHelper.GoBack(_oobeArgs);
        }
    }
}
