/*
 * Recommends moving the USB-attached printer onto Wi-Fi, using a fixed label and a "Not now"
 * button whose visibility follows ShowNotNowButton. The wizard's right button and Home go to the
 * view model's Next and Cancel handlers.
 */
using System;
using System.Threading.Tasks;
using IXVEVO.ExtensionsVm.OobeSetup;

namespace Oobe
{
    /// <summary>
    /// Recommends moving the printer attached by USB to the Wi-Fi network.
    /// </summary>
    public class OobeUsbToWifiRecommendViewController : OobePageViewController<OobeUSBToWifiRecommendViewModel>
    {
        public OobeUsbToWifiRecommendViewController(OobeUSBToWifiRecommendViewModel vm)
            : base(vm)
        {
            AddLabel("Recommend", string.Empty, () => Text("UsbToWifiRecommend/Text"));
            AddButton("NotNow", Text("NotNow/Content"), _vm.NotNowButtonHandler, nameof(vm.ShowNotNowButton), () => _vm.ShowNotNowButton);
        }

        protected override Task Initialize()
        {
            // A completed task is returned, so nothing here waits on the view model's
            // initialization.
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
