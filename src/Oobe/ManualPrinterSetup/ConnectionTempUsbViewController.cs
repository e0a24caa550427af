/*
 * Runs the macOS wizard page for the temporary USB connection step of manual printer setup. Wizard
 * button clicks and cancel-dialog answers go to a view model, and the view model's property
 * changes come back as updates to the wizard buttons, the header text and a help alert. The view
 * model and session id are static, so every instance of this controller shares them. The view
 * model is created once and gets the wizard's command args again only when the OOBE session id
 * changes. Property changes are listened to only between ViewWillAppear and ViewWillDisappear.
 */
using System;

using Foundation;
using AppKit;
using Gotham_Common;
using Gotham_CustomControls;
using IXVEVO.ExtensionsVm.OobeSetup;

namespace Oobe.ManualPrinterSetup
{
    [Register ("ConnectionTempUsbViewController")]
    public partial class ConnectionTempUsbViewController : OobeViewController
    {
        /// <summary>
        /// The last OOBE session id seen by any instance, so FirstTimeInit runs once per session
        /// even if the page is built again.
        /// </summary>
        private static Guid _currentSession;
        private static OobeConnectionTempUsbViewModel _vm;
        /// <summary>
        /// Per instance, so the setup in ViewDidAppear runs at most once for this controller.
        /// </summary>
        private bool _appeared;

        #region Constructors
        public ConnectionTempUsbViewController(nint handle) : base (handle)
        {
            Initialize();
        }

        [Export("initWithCoder:")]
        public ConnectionTempUsbViewController(NSCoder coder) : base(coder)
        {
            Initialize();
        }

        public ConnectionTempUsbViewController() : base("NSView", NSBundle.MainBundle)
        {
            Initialize();
        }
        #endregion

        private void Initialize()
        {
            // Only the first instance builds the view model; later instances reuse it and whatever
            // state it holds. It takes the base class's _deviceManager and _logHelper, which the
            // base constructor has already run for.
            if (_vm == null)
            {
                _vm = new OobeConnectionTempUsbViewModel(_deviceManager, _logHelper);
            }
        }

        override public void ViewDidLoad()
        {
            base.ViewDidLoad();
            Wizard.LeftButtonText = $"{_resourceInstance.GetString("Back.Content")}";
            USbSowDesc.StringValue = $"{_resourceInstance.GetString("USbSowDesc.Text")}";
            UsbConnectionDesc.StringValue = $"{_resourceInstance.GetString("UsbConnectionDesc.Text")}";
            // The help button starts hidden and shows only when the view model raises
            // DisplayHelpButton as true.
            HelpButton.Hidden = true;
        }

        override public void ViewWillAppear()
        {
            base.ViewWillAppear();

            #region OOBE Session
            // A changed session id means a new OOBE launch, so the shared view model is set up
            // again with fresh args.
            if (Wizard.OobeSession != _currentSession)
            {
                _currentSession = Wizard.OobeSession;
                //re-capture command args on new OOBE launch
                var args = Wizard?.OobeCommandArgs;
                _vm.FirstTimeInit(args);
            }
            #endregion

            // Paired with the removal in ViewWillDisappear, so each appearance adds one
            // subscription.
            _vm.PropertyChanged += VM_PropertyChanged;
        }

        override public void ViewDidAppear()
        {
            base.ViewDidAppear();
            if (!_appeared)
            {
                _appeared = true;
                // When the last window state was minimize, the handler wiring and _vm.Initialize
                // are skipped. Because _appeared is already true, they are not tried again for
                // this instance.
                if (LastNSWinState != LAST_NSWIN_STATE.Did_Miniaturize)
                {
                    // Attached once per instance through the _appeared guard, so one click calls
                    // the view model once.
                    HelpButton.Activated += (sender, e) => { _vm.UsbInfoButtonHandler(); };
                    _vm.Initialize();
                }
            }
        }

        override public void ViewWillDisappear()
        {
            base.ViewWillDisappear();

            _vm.PropertyChanged -= VM_PropertyChanged;
        }

        private void VM_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            var prop = e.PropertyName;
            var msg = "Property " + prop + " : ";

            // PropertyChanged may be raised on any thread, so UI changes are sent to the main
            // thread. The property name is read before the hop.
            this.InvokeOnMainThread(async () =>
            {
                switch (prop)
                {
                    case "ShowOkButton":
                        msg += _vm.ShowOkButton.ToString();
                        // ShowOkButton and EnableContinueButton both set RightButtonVisible, so
                        // whichever changes last decides whether it shows.
                        Wizard.RightButtonVisible = _vm.ShowOkButton;
                        break;

                    case "ShowBackButton":
                        msg += _vm.ShowBackButton.ToString();
                        Wizard.LeftButtonVisible = _vm.ShowBackButton;
                        break;

                    case "ShowCancelConfirmation":
                        {
                            msg += _vm.ShowCancelConfirmation.ToString();
                            // Only a true value opens the dialog. The dialog is answered through
                            // HandleConfirmCancelClick.
                            if (_vm.ShowCancelConfirmation)
                            {
                                //show cancel setup confirmation
                                Wizard.DisplayCancelConfirmation(_vm);
                            }
                            break;
                        }

                    case "TextHeader":
                        msg += _vm.TextHeader;
                        HowToConnectHeader.StringValue = _vm.TextHeader;
                        break;

                    case "DisplayHelpButton":
                        msg += _vm.DisplayHelpButton.ToString();
                        HelpButton.Hidden = !_vm.DisplayHelpButton;
                        break;

                    case "ShowUsbInfoHelpOverlay":
                        msg += _vm.ShowUsbInfoHelpOverlay.ToString();
                        if (_vm.ShowUsbInfoHelpOverlay)
                        {
                            // show usb info help dialog
                            var noUsbAlertArgs = new AlertArguments(AlertStyle.Information, _resourceInstance.GetString("NoUSB_Title.Text"), _resourceInstance.GetString("NoUSB_Body.Text"));
                            noUsbAlertArgs.AddButton(AlertButtonStyle.Primary, _resourceInstance.GetString("Done.Content"), (int)NoUsbResultValue.ClickedDone, isDefaultResponse: true, isCancelResponse: true);
                            noUsbAlertArgs.AddButton(AlertButtonStyle.Secondary, _resourceInstance.GetString("MoreHelp.Content"), (int)NoUsbResultValue.ClickedMoreHelp, isDefaultResponse: true, isCancelResponse: true);
                            // Waits for the user's choice; the handler goes on inside the
                            // main-thread lambda.
                            var noUsbAlertResult = await this.DisplayAlert(noUsbAlertArgs);

                            // A null result gives null through ?.Value. That, or any other value,
                            // matches no case and leaves the view model untouched.
                            switch (noUsbAlertResult?.Value)
                            {
                                case (int)NoUsbResultValue.ClickedDone:
                                    _vm.UsbInfoDismissHandler();
                                    break;
                                case (int)NoUsbResultValue.ClickedMoreHelp:
                                    _vm.MoreHelpButtonHandler();
                                    break;
                                default:
                                    break;
                            }
                        }
                        break;

                    // No UI is tied to this property; it is only added to the message text.
                    case "WaitingForSomeTime":
                        msg += _vm.WaitingForSomeTime.ToString();
                        break;

                    case "EnableContinueButton":
                        msg += _vm.EnableContinueButton.ToString();
                        Wizard.RightButtonVisible = _vm.EnableContinueButton;

                        // The label is set to Continue only when it turns on; turning it off just
                        // hides the button.
                        if (_vm.EnableContinueButton)
                        {
                            Wizard.RightButtonText = $"{_resourceInstance.GetString("Continue.Content")}";
                        }
                        break;


                    // Properties not listed here change nothing on screen.
                    default:
                        msg += "unhandled";
                        break;
                }
            });

        }


        public override void HandleHomeButtonClick(object sender, EventArgs args)
        {
            // The home button is handled as a cancel request.
            _vm.CancelButtonHandler();
        }

        public override void HandleLeftButtonClick(object sender, EventArgs args)
        {
            _vm.BackButtonHandler();
        }

        public override void HandleRightButtonClick(object sender, EventArgs args)
        {
            _vm.NextButtonHandler();
        }

        public override void HandleConfirmCancelClick(object sender, ConfirmCancelArgs args)
        {
            // Any ConfirmCancelResponse value not listed does nothing.
            switch (args.Value)
            {
                case ConfirmCancelResponse.Ok:
                    _vm.CancelConfirmedHandler();
                    break;
                case ConfirmCancelResponse.Install:
                    _vm.ManualInstallHandler();
                    break;
                case ConfirmCancelResponse.Dismiss:
                    _vm.HideCancelDialog();
                    break;
            }
        }
    }
}
