/*
 * Shows a header from the view model, and lets ShowOkButton and ShowBackButton set whether the
 * wizard's right and left buttons are visible. Initialize starts the view model's setup without
 * awaiting anything and reports completion at once. The right, left and home buttons go to the
 * view model's next, back and cancel handlers.
 */
using System;
using System.Threading.Tasks;
using IXVEVO.ExtensionsVm.OobeSetup;

namespace Oobe
{
    /// <summary>
    /// The user connects the printer with an Ethernet cable, then the setup waits for it.
    /// </summary>
    public class OobeConnectionEthernetViewController : OobePageViewController<OobeConnectionEthernetViewModel>
    {
        public OobeConnectionEthernetViewController(OobeConnectionEthernetViewModel vm)
            : base(vm)
        {
            AddLabel("Header", nameof(vm.TextHeader), () => _vm.TextHeader);
            Follow(nameof(vm.ShowOkButton), () => Wizard.RightButtonVisible = _vm.ShowOkButton);
            Follow(nameof(vm.ShowBackButton), () => Wizard.LeftButtonVisible = _vm.ShowBackButton);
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
