using System.Threading.Tasks;
using AppKit;
using Gotham_Common;
using HPResourceInstance.Abstractions;
using IXVEVO.ExtensionsVm.ConnectAnywhereVm;
using IXVEVO.ExtensionViewModels.CommonUi;
using IXVEVO.Jarvis.Http;
using IXVEVO.OwsCommunication;
using IXVEVO.OwsCommunication.Abstractions;
using Settings;

namespace Gotham_Mac
{
    public partial class MainWindowController
    {
        /// <summary>
        /// The client of the online setup service, which the setup pages share.
        /// </summary>
        private IOwsCommunication _owsLib;

        /// <summary>
        /// Enable Web Services (in the printer settings' side menu): the online setup of the selected
        /// printer.
        /// </summary>
        private void AddOwsPages()
        {
            _owsLib = new OwsCommunications(new HttpProvider(_logger), AppDelegate.SystemUtilities.SystemInfo, _logger);
            _pages[PageId.CAEnableWebServices] = param =>
            {
                var vm = Hand(new CAEnableWebServicesVm(AppDelegate.DeviceManager, AppDelegate.SystemUtilities.Launcher, AppDelegate.AppSettings,
                    AppDelegate.SystemUtilities, _logger, AppDelegate.DeveloperSettings));
                vm.ShellTitleBar = _titleBar;
                vm.CurrentDeviceVm = BaseViewController.SelectedDevice?.Device;
                vm.FirstTimeInit(_owsLib, AppDelegate.ConnectionHelper);
                return Task.FromResult<NSViewController>(new EnableWebServicesViewController(vm));
            };
        }
    }
}
