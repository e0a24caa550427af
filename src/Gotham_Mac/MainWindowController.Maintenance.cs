using System.Threading.Tasks;
using AppKit;
using IXVEVO.ExtensionsVm.ProductMaintenanceVm;
using IXVEVO.ExtensionViewModels.CommonUi;
using Settings;

namespace Gotham_Mac
{
    public partial class MainWindowController
    {
        /// <summary>
        /// Print Quality Tools, for the printer selected when the page opens, from the printer-settings
        /// side menu or any other page.
        /// </summary>
        private void AddMaintenancePages()
        {
            _pages[PageId.ProductMaintenance] = async param =>
            {
                var vm = Hand(new ProductMaintenanceViewModel(AppDelegate.DeviceManager, AppDelegate.DeviceManager.SelectedItem?.Status, AppDelegate.ConnectionHelper, _logger));
                vm.Initialize(_titleBar);
                await vm.ConnectDevice();
                return new ProductMaintenanceViewController(vm);
            };
        }
    }
}
