using System;
using System.Threading.Tasks;
using IXVEVO.ExtensionsVm.OobeSetup;

namespace Oobe
{
    /// <summary>
    /// The printer's online setup: its session runs with the setup's web frame while it shows one.
    /// </summary>
    public class OobeStartOwsViewController : OobePageViewController<OobeStartOwsViewModel>
    {
        public OobeStartOwsViewController(OobeStartOwsViewModel vm)
            : base(vm)
        {
            AddLabel("Status", string.Empty, () => Text("ConnectToOws/Text"));
            AddWebFrame();
            Follow(string.Empty, () => Wizard.RightButtonVisible = false);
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
