using System.Threading.Tasks;
using AppKit;
using IXVEVO.ExtensionsVm.ProductMaintenanceVm;
using IXVEVO.ExtensionViewModels.CommonUi;
using IXVEVO.Jarvis.DeviceSvcs;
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
                var status = new StandInDeviceStatus((StandInDeviceManager)AppDelegate.DeviceManager);
                var vm = Hand(new ProductMaintenanceViewModel(AppDelegate.DeviceManager, status, AppDelegate.ConnectionHelper, _logger));
                vm.Initialize(_titleBar);
                await vm.ConnectDevice();
                return new ProductMaintenanceViewController(vm);
            };
        }
    }
}
