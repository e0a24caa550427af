using System;
using System.Threading.Tasks;
using IXVEVO.ExtensionsVm.OobeSetup;

namespace Oobe
{
    /// <summary>
    /// The wizard's first page: it looks for the printer to set up and goes on to the page that fits.
    /// </summary>
    public class OobeInitializeViewController : OobePageViewController<OobeInitializeViewModel>
    {
        public OobeInitializeViewController(OobeInitializeViewModel vm)
            : base(vm)
        {
            AddLabel("Initializing", nameof(vm.InitializingText), () => _vm.InitializingText);
            AddProgress("Progress", nameof(vm.WaitingForData), () => _vm.WaitingForData);
            Follow(string.Empty, () => Wizard.RightButtonVisible = false);
        }

        protected override Task Initialize()
        {
            return _vm.Initialize();
        }


        public override void HandleHomeButtonClick(object sender, EventArgs args)
        {
            _vm.CancelButtonHandler();
        }
    }
}
