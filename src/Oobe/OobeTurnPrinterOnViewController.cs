using System;
using System.Threading.Tasks;
using IXVEVO.ExtensionsVm.OobeSetup;

namespace Oobe
{
    /// <summary>
    /// No printer in setup mode was found: the user turns the printer on, then the search runs again.
    /// </summary>
    public class OobeTurnPrinterOnViewController : OobePageViewController<OobeTurnPrinterOnViewModel>
    {
        public OobeTurnPrinterOnViewController(OobeTurnPrinterOnViewModel vm)
            : base(vm)
        {
            AddLabel("TurnPrinterOn", string.Empty, () => Text("TurnPrinterOn/Text"));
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
