/*
 * Runs the user's onboarding in a web frame, showing a status label and a progress ring that
 * follows ShowProgressRing, with the wizard's right button hidden. Both Initialize and the Retry
 * in the internet-error alert go through Session with the view model's OwsContentVm. The first
 * time it is given Initialize, and on Retry it is given OnErrorOkHandler.
 */
using System;
using System.Threading.Tasks;
using Gotham_CustomControls;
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
            AddWebFrame();
            Follow(string.Empty, () => Wizard.RightButtonVisible = false);
            AddProgress("Progress", nameof(vm.ShowProgressRing), () => _vm.ShowProgressRing);
            AddAlert(nameof(vm.ShowInternetError), () => _vm.ShowInternetError, () => Alert(AlertStyle.Error, "ErrorInternetTitle/Text", Text("ErrorInternetDesc2/Text"), "RetryBtn/Content"),
                async answer => await Session(_vm.OwsContentVm, _vm.OnErrorOkHandler));
        }

        protected override Task Initialize()
        {
            return Session(_vm.OwsContentVm, _vm.Initialize);
        }

        public override void HandleHomeButtonClick(object sender, EventArgs args)
        {
            _vm.CancelButtonHandler();
        }
    }
}
