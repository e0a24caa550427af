/*
 * Shows the view model's header and makes the wizard's left button visible; this page never sets
 * the right button's visibility. Initialize calls the view model's setup synchronously and returns
 * a completed task. The right, left and home buttons hand off to the view model's next, back and
 * cancel handlers.
 */
using System;
using System.Threading.Tasks;
using IXVEVO.ExtensionsVm.OobeSetup;

namespace Oobe
{
    /// <summary>
    /// The user connects the printer to the Wi-Fi network from its control panel, then the setup waits for it.
    /// </summary>
    public class OobeConnectionWifiViewController : OobePageViewController<OobeConnectionWifiViewModel>
    {
        public OobeConnectionWifiViewController(OobeConnectionWifiViewModel vm)
            : base(vm)
        {
            AddLabel("Header", nameof(vm.TextHeader), () => _vm.TextHeader);
            Follow(string.Empty, () => Wizard.LeftButtonVisible = true);
        }

        protected override Task Initialize()
        {
            _vm.Initialize();
            return Task.CompletedTask;
        }

        public override void HandleRightButtonClick(object sender, EventArgs args)
        {
            _vm.NextButtonHandler();
        }

        public override void HandleLeftButtonClick(object sender, EventArgs args)
        {
            _vm.BackButtonHandler();
        }


        public override void HandleHomeButtonClick(object sender, EventArgs args)
        {
            _vm.CancelButtonHandler();
        }
    }
}
