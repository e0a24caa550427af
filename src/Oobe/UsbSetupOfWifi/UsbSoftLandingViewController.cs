using Foundation;
using System;
using System.Linq;
using AppKit;
using Gotham_Common;
using Gotham_CustomControls;
using IXVEVO.ExtensionsVm.OobeSetup;
using IXVEVO.ExtensionsVm.OobeSetup.Abstractions;
using IXVEVO.ExtensionViewModels.CommonUi;
using StandardStyles;

namespace Oobe.UsbSetupOfWifi
{
    /// <summary>
    /// Landing page shown after USB setup. Its only view-model notification that it handles is the
    /// cancel confirmation; Continue and Home go straight to the view model.
    /// </summary>
    [Register("UsbSoftLandingViewController")]
    public class UsbSoftLandingViewController : OobeViewController
    {
        /// <summary>
        /// Currently active OOBE session. Newly constructed instances subscribe to messages published for this session.
        /// </summary>
        private static Guid _currentSession;

        /// <summary>
        /// View model of this page; it maintains its own state.
        /// </summary>
        private OobeUsbSoftLandingViewModel _vm;

        private bool _appeared;

        #region Constructors

        // Called when created from unmanaged code
        public UsbSoftLandingViewController(nint handle) : base(handle)
        {
            Initialize();
        }

        // Called when created directly from a XIB file
        [Export("initWithCoder:")]
        public UsbSoftLandingViewController(NSCoder coder) : base(coder)
        {
            Initialize();
        }

        // Call to load from the XIB/NIB file
        public UsbSoftLandingViewController() : base("NSView", NSBundle.MainBundle)
        {
            Initialize();
        }

        /// <summary>
        /// Initializes any fields or properties needed by this instance.
        /// </summary>
        private void Initialize()
        {
            // The field is null on entry from every constructor, so this always builds a new view
            // model for the instance.
            if (_vm == null)
            {
                _vm = new OobeUsbSoftLandingViewModel(_deviceManager, _logHelper);
            }
        }
        #endregion

        public override void ViewDidLoad()
        {
            base.ViewDidLoad();

            // Prepare localized strings for labels
            var PageTitle = _resourceInstance.GetString("SoftLandingTitle.Text");
            // A missing string is logged and the null value is still assigned to the title.
            if (PageTitle == null)
            {
                Console.WriteLine("!! ERROR !! Cannot load strings from 'ResourceModuleId.OobeSetup'");
            }
            SoftLandingTitle.StringValue = PageTitle;

            // Prepare body text
            string htmlStart11 = "<p style=\"font-family:HPSimplified-Light;" + "font-size:18px" + ";" + "line-height:1.7;" + "\">";
            string htmlEnd = "</p>";
            // The two body strings are separated by a blank line and wrapped in one styled
            // paragraph. They are passed as HTML, so any markup in them is rendered.
            var thetext = _resourceInstance.GetString("SoftLandingBody.Text") + "<br><br>";
            thetext = thetext + _resourceInstance.GetString("SoftLandingBody2.Text");
            thetext = htmlStart11 + thetext + htmlEnd;
            SoftLandingText.SetWebViewContent(thetext, true, false);
        }

        public override void ViewWillAppear()
        {
            base.ViewWillAppear();

            // we only want to call this once, but different instances of this viewcontroller will be constructed for each OOBE session,
            // so we'll compare the OobeSession shared static to
            // see whether or not we've already handled a viewfirstappears event
            if (!Wizard.OobeSession.Equals(_currentSession))
            {
                _currentSession = Wizard.OobeSession;
                OobeExtCommandEventArgs ooc = Wizard.OobeCommandArgs;
                _vm.FirstTimeInit(ooc);
            }

            // Must stay paired with the removal in ViewWillDisappear. Otherwise each reappearance
            // adds another handler and the cancel overlay could be requested more than once.
            _vm.PropertyChanged += VM_PropertyChanged;
        }

        public override void ViewDidAppear()
        {
            base.ViewDidAppear();

            if (!_appeared)
            {
                _appeared = true;

                // Returning from a miniaturized window does not re-run view-model initialization.
                if (LastNSWinState != LAST_NSWIN_STATE.Did_Miniaturize)
                {
                    _vm.Initialize();
                }
            }
        }

        public override void ViewWillDisappear()
        {
            base.ViewWillDisappear();

            _vm.PropertyChanged -= VM_PropertyChanged;
        }

        /// <summary>
        /// Listener for VM property changed notification.
        /// </summary>
        private void VM_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            string prop = e.PropertyName;
            var msg = "Property " + prop + " : ";

            // Outlets and the wizard overlay may only be touched on the main thread, while
            // notifications can arrive from any thread.
            InvokeOnMainThread(() =>
           {
               switch (prop)
               {
                   case (nameof(_vm.ShowCancelConfirmation)):
                       msg += _vm.ShowCancelConfirmation.ToString();
                       // Only a change to true opens the overlay. A false value is noted in the
                       // message and otherwise ignored.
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
            _vm.CancelButtonHandler();
        }

        public override void HandleRightButtonClick(object sender, EventArgs args)
        {
            _vm.NextButtonHandler();
        }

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

        [Outlet]
        private EmbeddedLinksWebView SoftLandingText { get; set; }

        [Outlet]
        private TitleText SoftLandingTitle { get; set; }

        private void ReleaseDesignerOutlets()
        {
            if (SoftLandingTitle != null)
            {
                SoftLandingTitle.Dispose();
                SoftLandingTitle = null;
            }

            if (SoftLandingText != null)
            {
                SoftLandingText.Dispose();
                SoftLandingText = null;
            }
        }
    }
}
