using System;
using System.Threading.Tasks;
using System.ComponentModel;
using AppKit;
using Gotham_CustomControls;
using IXVEVO.ExtensionsVm.OwsContentVm;
using IXVEVO.ExtensionsVm.OobeSetup;

namespace Oobe
{
    /// <summary>
    /// The user's onboarding: its session runs with the setup's web frame while it shows one.
    /// </summary>
    public class OobeUserOnboardingViewController : OobePageViewController<OobeUserOnboardingViewModel>
    {
        public OobeUserOnboardingViewController(OobeUserOnboardingViewModel vm)
            : base(vm)
        {
            AddLabel("Status", string.Empty, () => Text("SpinnerInternet1/Text"));
            AddView(_webFrame);
            _webFrame.Identifier = "WebFrame";
            _webFrame.Hidden = true;
            Follow(string.Empty, () => Wizard.RightButtonVisible = false);
            AddProgress("Progress", nameof(vm.ShowProgressRing), () => _vm.ShowProgressRing);
            AddAlert(nameof(vm.ShowInternetError), () => _vm.ShowInternetError, () => Alert(AlertStyle.Error, "ErrorInternetTitle/Text", Text("ErrorInternetDesc2/Text"), "RetryBtn/Content"),
                async answer => await Session(_vm.OnErrorOkHandler));
        }

        private readonly NSTextField _webFrame = NSTextField.CreateLabel(string.Empty);

        protected override Task Initialize()
        {
            return Session(_vm.Initialize);
        }

        /// <summary>
        /// Runs the session step with the page of its web frame shown while the session shows one.
        /// </summary>
        private async Task Session(Func<Task> step)
        {
            var content = _vm.OwsContentVm;
            if (content != null)
            {
                content.PropertyChanged += Content_PropertyChanged;
            }
            await step();
            if (content != null)
            {
                content.PropertyChanged -= Content_PropertyChanged;
            }
        }

        private void Content_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var content = (OwsWebContentVm)sender;
            InvokeOnMainThread(() =>
            {
                _webFrame.StringValue = content.NavigateUri ?? string.Empty;
                _webFrame.Hidden = !content.ShowWebFrame;
            });
        }


        public override void HandleHomeButtonClick(object sender, EventArgs args)
        {
            _vm.CancelButtonHandler();
        }
    }
}
