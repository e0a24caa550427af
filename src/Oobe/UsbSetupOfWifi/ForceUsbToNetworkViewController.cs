/*
 * Runs an OOBE wizard page where the user picks Wi-Fi or Ethernet, while a view model shared
 * statically by every instance holds the choice and the page's decisions. On load, the page builds
 * its labels and HTML body from localized resources, and the two radio buttons push the selection
 * into the view model. When a new wizard session starts, the view model gets FirstTimeInit with
 * the wizard's command arguments. The controller listens to the view model only while the page is
 * shown, and applies its property changes on the main thread to the radio states, the Continue
 * button, error alerts and the cancel confirmation. Wizard button clicks and cancel-dialog answers
 * go to view model handlers.
 */
using Foundation;
using System;
using System.Linq;
using AppKit;
using Gotham_Common;
using Gotham_CustomControls;
using Gotham_Mac;
using IXVEVO.ExtensionsVm.OobeSetup;
using IXVEVO.ExtensionsVm.OobeSetup.Abstractions;
using IXVEVO.ExtensionViewModels.CommonUi;
using StandardStyles;

namespace Oobe.UsbSetupOfWifi
{
    /// <summary>
    /// Register makes the class known to the Objective-C runtime under this name, which is how an
    /// interface file can refer to it.
    /// </summary>
    [Register("ForceUsbToNetworkViewController")]
    public class ForceUsbToNetworkViewController : OobeViewController
    {
        /// <summary>
        /// Currently active OOBE session. Newly constructed instances subscribe to messages published for this session.
        /// </summary>
        private static Guid _currentSession;

        /// <summary>
        /// View model is static so that we only construct it once - it maintains its own state,
        /// so we don't want it reinitialized every time VB calls ViewDidLoad.
        /// </summary>
        private static OobeForceUsbToNetworkViewModel _vm;

        /// <summary>
        /// Set on the first ViewDidAppear of this instance, so the view model's Initialize runs at
        /// most once per controller instance even if the view appears again.
        /// </summary>
        private bool _appeared;

        #region Constructors

        // Called when created from unmanaged code
        public ForceUsbToNetworkViewController(nint handle) : base(handle)
        {
            Initialize();
        }

        // Called when created directly from a XIB file
        [Export("initWithCoder:")]
        public ForceUsbToNetworkViewController(NSCoder coder) : base(coder)
        {
            Initialize();
        }

        // Call to load from the XIB/NIB file
        public ForceUsbToNetworkViewController() : base("NSView", NSBundle.MainBundle)
        {
            Initialize();
        }

        /// <summary>
        /// Initializes any fields or properties needed by this instance.
        /// </summary>
        private void Initialize()
        {
            // Only the first controller built in the process creates the view model. Later
            // instances, including those for new sessions, reuse it, so per-session setup happens
            // through FirstTimeInit in ViewWillAppear instead.
            if (_vm == null)
            {
                // Uses the device manager and log helper held statically on BaseViewController.
                _vm = new OobeForceUsbToNetworkViewModel(BaseViewController._deviceManager, BaseViewController._logHelper);
            }
        }
        #endregion


        public override void ViewDidLoad()
        {
            base.ViewDidLoad();

            // Prepare localized strings for labels
            var PageTitle = _resourceInstance.GetString("ForceUsbToNetworkTitle.Text");
            // A null title means the resources could not be read; the error is only logged and
            // page loading continues.
            if (PageTitle == null)
            {
                Console.WriteLine("!! ERROR !! Cannot load strings from 'ResourceModuleId.OobeSetup'");
            }
            ForceUsbTitle.StringValue = PageTitle;

            // Prepare body text
            string htmlStart11 = "<p style=\"font-family:HPSimplified-Light;" + "font-size:18px" + ";" + "line-height:1.7;" + "\">";
            string htmlEnd = "</p>";
            var thetext = _resourceInstance.GetString("ForceUsbToNetworkBody.Text") + "<br>";
            thetext = thetext + _resourceInstance.GetString("ForceUsbToNetworkRadioSelect.Text");
            thetext = htmlStart11 + thetext + htmlEnd;
            ForceUseWebView.SetWebViewContent(thetext, true, false);

            ForceNote.StringValue = _resourceInstance.GetString("ForceUsbToNetworkNote.Text"); ;

            WifiRadio.Title = _resourceInstance.GetString("ForceUsbToNetworkRadioWifi.Content");
            // Each radio handler sets both flags so only one is true, then lets the view model
            // react. The radio states are set back from IsWifiSelection and IsEthernetSelection in
            // VM_PropertyChanged.
            WifiRadio.Activated += (sender, arg) =>
            {
                _vm.WifiSelected = true;
                _vm.EthernetSelected = false;
                _vm.RadioButtonHandler();
            };

            EthernetRadio.Title = _resourceInstance.GetString("ForceUsbToNetworkRadioEthernet.Content");
            EthernetRadio.Activated += (sender, arg) =>
            {
                _vm.EthernetSelected = true;
                _vm.WifiSelected = false;
                _vm.RadioButtonHandler();
            };

            //Disable continue until valid radio button selection is set
            Wizard.WizardRightButton.Enabled = false;
        }

        public override void ViewWillAppear()
        {
            base.ViewWillAppear();

            // we only want to call this once, but different instances of this viewcontroller will be constructed for each OOBE session,
            // so we'll compare the OobeSession shared static to
            // see whether or not we've already handled a viewfirstappears event
            if (!Wizard.OobeSession.Equals(_currentSession))
            {
                // The session is recorded first, so later controller instances in the same session
                // skip FirstTimeInit; a session with a different Guid triggers it again.
                _currentSession = Wizard.OobeSession;
                OobeExtCommandEventArgs ooc = Wizard.OobeCommandArgs;
                _vm.FirstTimeInit(ooc);
            }

            // Subscribed on every appearance and removed in ViewWillDisappear, so view model
            // updates reach this controller only while the page is on screen.
            _vm.PropertyChanged += VM_PropertyChanged;
        }


        public override void ViewDidAppear()
        {
            base.ViewDidAppear();

            if (!_appeared)
            {
                _appeared = true;

                // When the last window state was miniaturize, Initialize is skipped; because
                // _appeared is already true, it will not run later for this instance either.
                if (LastNSWinState != LAST_NSWIN_STATE.Did_Miniaturize)
                {
                    _vm.Initialize();
                }
            }
        }

        public override void ViewWillDisappear()
        {
            base.ViewWillDisappear();

            // Pairs with the subscription in ViewWillAppear; without it, the static view model
            // would keep calling into this controller after it leaves the screen.
            _vm.PropertyChanged -= VM_PropertyChanged;
        }

        /// <summary>
        /// Listener for VM property changed notification.
        /// </summary>
        private void VM_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            string prop = e.PropertyName;
            var msg = "Property " + prop + " : ";

            // AppKit controls are updated here on the main thread whatever thread raised the
            // event; the lambda is async so the alert cases can await DisplayAlert.
            InvokeOnMainThread(async () =>
            {
                switch (prop)
                {
                    case (nameof(_vm.IsWifiSelection)):
                        msg += _vm.IsWifiSelection.ToString();
                        // The radio state mirrors the view model flag: true gives On, false gives
                        // Off.
                        WifiRadio.State = _vm.IsWifiSelection ? NSCellStateValue.On : NSCellStateValue.Off;
                        break;

                    case (nameof(_vm.IsEthernetSelection)):
                        msg += _vm.IsEthernetSelection.ToString();
                        EthernetRadio.State = _vm.IsEthernetSelection ? NSCellStateValue.On : NSCellStateValue.Off;
                        break;

                    case (nameof(_vm.EnableContinueButton)):
                        msg += _vm.EnableContinueButton.ToString();
                        // Continue is disabled in ViewDidLoad and becomes usable only when the
                        // view model raises this property as true.
                        Wizard.WizardRightButton.Enabled = _vm.EnableContinueButton;
                        break;

                    case (nameof(_vm.ShowInternetError)):
                        msg += _vm.ShowInternetError.ToString();
                        // Only a true value shows the alert; a change back to false does nothing
                        // here.
                        if(_vm.ShowInternetError)
                        {
                            // The message is the two description strings separated by a blank
                            // line.
                            var errmsg = _resourceInstance.GetString("ErrorInternetDesc.Text");
                            errmsg = errmsg + Environment.NewLine + Environment.NewLine;
                            errmsg = errmsg + _resourceInstance.GetString("ErrorInternetDesc2.Text");

                            var arg = new AlertArguments(AlertStyle.Error, _resourceInstance.GetString("ErrorInternetTitle.Text"), errmsg, null);
                            arg.AddButton(AlertButtonStyle.Primary, _resourceInstance.GetString("Continue.Content"), 1, true, true, null);

                            // Display error as an overlay
                            // Only a single 'Continue' button
                            await DisplayAlert(arg);
                        }

                        break;

                    case (nameof(_vm.ShowNetworkError)):
                        msg += _vm.ShowNetworkError.ToString();
                        if (_vm.ShowNetworkError)
                        {
                            var errmsg = _resourceInstance.GetString("SameNetworkDesc.Text");
                            errmsg = errmsg + Environment.NewLine + Environment.NewLine;
                            errmsg = errmsg + _resourceInstance.GetString("SameNetworkDesc2.Text");

                            var arg = new AlertArguments(AlertStyle.Error, _resourceInstance.GetString("SameNetworkHeader.Text"), errmsg, null);
                            arg.AddButton(AlertButtonStyle.Primary, _resourceInstance.GetString("Continue.Content"), 1, true, true, null);
                            // The second button, with id 2, opens the Network pane of System
                            // Preferences through its callback; the Continue button has no
                            // callback.
                            arg.AddButton(AlertButtonStyle.Secondary, _resourceInstance.GetString("OpenSettingsButton.Content"), 2, true, false, 
                                (alert) =>
                                {
                                   SysPrefsAppUtils.LaunchMacOSSystemPreferencesWithPane(SysPrefsAppUtils.SysPrefsPanes.Network);
                                });

                            // Display error as an overlay
                            await DisplayAlert(arg);
                        }
                        break;

                    case (nameof(_vm.ShowCancelConfirmation)):
                        msg += _vm.ShowCancelConfirmation.ToString();
                        // As with the alerts, only true acts, here by handing the view model to
                        // the wizard's confirmation overlay, whose answer comes back through
                        // HandleConfirmCancelClick.
                        if(_vm.ShowCancelConfirmation)
                        {
                            // Display cancel confirmation overlay
                            Wizard.DisplayCancelConfirmation(_vm);
                        }
                        break;

                    default:
                        msg += "unhandled";
                        break;
                }
            });
        }

        public override void HandleHomeButtonClick(object sender, EventArgs args)
        {
            // The Home button is treated as cancel; the confirmation overlay appears only when the
            // view model then raises ShowCancelConfirmation as true.
            _vm.CancelButtonHandler();
        }

        public override void HandleRightButtonClick(object sender, EventArgs args)
        {
            _vm.NextButtonHandler();
        }

        /// <summary>
        /// Ok confirms the cancellation, Install starts a manual install, and Cancel hides the
        /// dialog; any other response is ignored.
        /// </summary>
        public override void HandleConfirmCancelClick(object sender, ConfirmCancelArgs args)
        {
            // delegate confirm cancel handling to view-model
            if (args.Value == ConfirmCancelResponse.Ok)
            {
                _vm.CancelConfirmedHandler();
            }
            else if (args.Value == ConfirmCancelResponse.Install)
            {
                _vm.ManualInstallHandler();
            }
            else if (args.Value == ConfirmCancelResponse.Cancel)
            {
                _vm.HideCancelDialog();
            }
        }

        /// <summary>
        /// Outlets are connected by name from the interface file when the view loads.
        /// </summary>
        [Outlet]
        private NSButton EthernetRadio { get; set; }

        [Outlet]
        private NSTextField ForceNote { get; set; }

        [Outlet]
        private TitleText ForceUsbTitle { get; set; }

        [Outlet]
        private EmbeddedLinksWebView ForceUseWebView { get; set; }

        [Outlet]
        private NSButton WifiRadio { get; set; }

        /// <summary>
        /// Disposes each connected outlet's native wrapper and clears the reference; the null
        /// checks let it run when outlets were never connected or were already released.
        /// </summary>
        private void ReleaseDesignerOutlets()
        {
            if (ForceUsbTitle != null)
            {
                ForceUsbTitle.Dispose();
                ForceUsbTitle = null;
            }

            if (WifiRadio != null)
            {
                WifiRadio.Dispose();
                WifiRadio = null;
            }

            if (EthernetRadio != null)
            {
                EthernetRadio.Dispose();
                EthernetRadio = null;
            }

            if (ForceNote != null)
            {
                ForceNote.Dispose();
                ForceNote = null;
            }

            if (ForceUseWebView != null)
            {
                ForceUseWebView.Dispose();
                ForceUseWebView = null;
            }
        }
    }
}
