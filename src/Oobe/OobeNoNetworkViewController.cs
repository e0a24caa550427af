/*
 * Asks whether to connect the Mac to a network, with Yes and No as a pair of radio buttons whose
 * marks follow the view model's two selection flags. The label switches between the no-network and
 * connect-to-network texts based on ShowConnectToNetworkPage. ShowOKButton sets whether the
 * wizard's right button is visible.
 */
using System;
using System.Threading.Tasks;
using AppKit;
using IXVEVO.ExtensionsVm.OobeSetup;

namespace Oobe
{
    /// <summary>
    /// The Mac is on no network: connect it to one, or set the printer up over USB.
    /// </summary>
    public class OobeNoNetworkViewController : OobePageViewController<OobeNoNetworkViewModel>
    {
        public OobeNoNetworkViewController(OobeNoNetworkViewModel vm)
            : base(vm)
        {
            AddLabel("NoNetwork", nameof(vm.ShowConnectToNetworkPage), () => Text(_vm.ShowConnectToNetworkPage ? "ConnectToNetwork/Text" : "NoNetwork/Text"));
            // Both buttons take the negated ShowConnectToNetworkPage as their condition, so they
            // follow the no-network wording and not the connect wording.
            var yes = AddButton("YesConnect", Text("YesConnect/Content"), () => Choose(true), nameof(vm.ShowConnectToNetworkPage), () => !_vm.ShowConnectToNetworkPage);
            var no = AddButton("NoThanks", Text("NO_THANKS/Content"), () => Choose(false), nameof(vm.ShowConnectToNetworkPage), () => !_vm.ShowConnectToNetworkPage);
            yes.SetButtonType(NSButtonType.Radio);
            no.SetButtonType(NSButtonType.Radio);
            Follow(nameof(vm.YesConnectToNetworkSelected), () => yes.State = _vm.YesConnectToNetworkSelected ? NSCellStateValue.On : NSCellStateValue.Off);
            Follow(nameof(vm.NoThanksSelected), () => no.State = _vm.NoThanksSelected ? NSCellStateValue.On : NSCellStateValue.Off);
            Follow(nameof(vm.ShowOKButton), () => Wizard.RightButtonVisible = _vm.ShowOKButton);
        }

        private void Choose(bool connect)
        {
            // The flags are always set as opposites, so Choose(true) gives Yes true and No false.
            // RadioButtonHandler runs only after both are set.
            _vm.YesConnectToNetworkSelected = connect;
            _vm.NoThanksSelected = !connect;
            _vm.RadioButtonHandler();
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


        public override void HandleHomeButtonClick(object sender, EventArgs args)
        {
            _vm.CancelButtonHandler();
        }
    }
}
