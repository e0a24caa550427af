/*
 * Shows a fixed invite title and the view model's invite text. Initialize runs the view model's
 * setup synchronously and returns a completed task. The right button goes to NextButtonHandler and
 * home goes to CancelButtonHandler; the left button is not handled here.
 */
using System;
using System.Threading.Tasks;
using IXVEVO.ExtensionsVm.OobeSetup;

namespace Oobe
{
    /// <summary>
    /// Invites others to print to the printer set up.
    /// </summary>
    public class OobeInviteViewController : OobePageViewController<OobeInviteViewModel>
    {
        public OobeInviteViewController(OobeInviteViewModel vm)
            : base(vm)
        {
            AddLabel("InviteTitle", string.Empty, () => Text("InviteTitle/Text"));
            AddLabel("Invite", nameof(vm.InviteText), () => _vm.InviteText);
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
