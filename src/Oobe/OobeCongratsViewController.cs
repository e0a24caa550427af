using System;
using System.Threading.Tasks;
using IXVEVO.ExtensionsVm.OobeSetup;

namespace Oobe
{
    /// <summary>
    /// The setup is done: a first print of the document the setup gives, or the printing pages.
    /// </summary>
    public class OobeCongratsViewController : OobePageViewController<OobeCongratsViewModel>
    {
        public OobeCongratsViewController(OobeCongratsViewModel vm)
            : base(vm)
        {
            AddLabel("Congrats", string.Empty, () => Text("SetupComplete/Text"));
            AddLabel("Printer", string.Empty, () => _vm.PrinterModelName);
            AddLabel("FirstPrint", nameof(vm.FirstPrintDocument), () => _vm.ShowFirstPrintScreen ? _vm.FirstPrintDocument?.Name : string.Empty);
            AddButton("Print", Text("IppPrint_PrintButtonShort"), _vm.PrintButtonHandler, nameof(vm.ShowFirstPrintScreen), () => _vm.ShowFirstPrintScreen);
            AddButton("Skip", Text("Skip/Content"), _vm.SkipButtonHandler);
        }

        /// <summary>
        /// Once the page is ready it may go home at once.
        /// </summary>
        protected override async Task Initialize()
        {
            await _vm.Initialize();
            _vm.OnLoadedHandler();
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
