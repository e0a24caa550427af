/*
 * Registers the support pages and the menu items that open three of them. Most pages build their
 * view model and await its setup before returning the controller, so each page shows with its data
 * loaded. VirtualAgent and SupportViewModel make a fresh view model on every call. The Action
 * Center, Diagnose and Fix and support pages call them again for the view models they pass to each
 * other, so these pages never share an instance.
 */
using System.Threading.Tasks;
using AppKit;
using Gotham_Common;
using HPResourceInstance.Abstractions;
using IXVEVO.CoreVm;
using IXVEVO.Diagnostics;
using IXVEVO.Diagnostics.Abstractions;
using IXVEVO.ExtensionsVm.ActionCenter;
using IXVEVO.ExtensionsVm.CustomerFeedback;
using IXVEVO.ExtensionsVm.ExtensionBase;
using IXVEVO.ExtensionsVm.PrinterControlContentVm.DataClasses;
using IXVEVO.ExtensionsVm.PsDrSoftwareVm;
using IXVEVO.ExtensionsVm.SolutionFinderVm;
using IXVEVO.ExtensionsVm.SupportVm;
using IXVEVO.ExtensionViewModels.CommonUi;
using IXVEVO.Jarvis.DeviceSvcs;
using IXVEVO.Jarvis.Http;
using IXVEVO.SolutionFinderService;
using Support;

namespace Gotham_Mac
{
    /// <summary>
    /// The pages of the printer's alerts and of support: the Action Center (in the printer settings'
    /// side menu), Diagnose and Fix, and, from the menu, support with the help center, the solutions
    /// for the selected printer's status and customer feedback.
    /// </summary>
    public partial class MainWindowController
    {
        /// <summary>
        /// The settings file name given to the solution finder, the feedback helper and every
        /// support view model.
        /// </summary>
        private const string SettingsFile = "HPSmartSettings.xml";

        private void AddSupportPages()
        {
            // Read once at registration and shared by the Action Center and Diagnose and Fix
            // pages.
            var diagnostics = AppDelegate.Diagnostics;
            _pages[PageId.ActionCenter] = async param =>
            {
                var device = BaseViewController.SelectedDevice?.Device;
                // With no selected device, the null status falls back to VirtualAgent's default.
                var vm = Hand(VirtualAgent(device?.PrinterStatus));
                // The navigation parameter reaches Init only when it is a string; any other type
                // passes null.
                await vm.Init(_titleBar, null, null, SupportViewModel(), AppDelegate.SystemUtilities.Launcher, ResourceModule.GetRegisteredInstance(ResourceModuleId.ActionCenter),
                    _titleBar, diagnostics, param as string, AppDelegate.DeveloperSettings, device);
                return new ActionCenterViewController(vm);
            };
            // Two separate ActionCenterViewModel instances are made here, one inside PsDrLinksVm
            // and one for the page itself; unlike the Action Center's, neither goes through Hand
            // or Init.
            _pages[PageId.DiagnoseAndFix] = param => Task.FromResult<NSViewController>(new DiagnoseAndFixViewController(diagnostics,
                new PsDrLinksVm(VirtualAgent(null), _logger), VirtualAgent(null), param as ExtensionCommandEventArgs));
            _pages[PageId.Support] = async param =>
            {
                var vm = Hand(SupportViewModel());
                // Startup runs before GenerateSupportUri, and the address is awaited so the page
                // opens with it ready.
                vm.Startup(AppDelegate.SystemUtilities.SystemInfo, VirtualAgent(null));
                await vm.GenerateSupportUri();
                return new SupportViewController(vm);
            };
            _pages[PageId.SolutionFinderSolutions] = async param =>
            {
                var device = BaseViewController.SelectedDevice?.Device;
                // The status is refreshed first, so the solutions shown match the printer's
                // current state; a selected device is required, as it is used without a null
                // check.
                await device.UpdateDeviceStatus(false);
                var solutionFinder = new SolutionFinder(new HttpProvider(_logger), AppDelegate.SystemUtilities.SystemInfo, AppDelegate.SystemUtilities.Launcher, _logger, AppDelegate.DeveloperSettings.IsTestMode);
                // The solutions page's support command leads to PageId.Support.
                var args = new SolutionFinderExtensionArgs { Type = SolutionFinderExtensionArgs.SolutionType.Status, SupportCommand = new GenericCommand("Support", null) { CommandPageType = PageId.Support } };
                var vm = new SolutionFinderVm(solutionFinder, device.PrinterStatus, args, AppDelegate.AppSettings, _titleBar, AppDelegate.DeviceManager) { AppSettingsXml = SettingsFile };
                var model = device.DeviceModel;
                // The solutions are fetched before the controller exists, from the model's
                // identity and the status just refreshed.
                await vm.DisplaySolutions(new DeviceStatusInfo
                {
                    DisplayName = model.DisplayName,
                    ModelName = model.ModelName,
                    SerialNumber = model.SerialNumber,
                    ServiceId = model.ServiceId,
                    ProductNumber = model.ProductNumber,
                    Status = device.PrinterStatus.SupportedCurrentStatus,
                    FirmwareVersion = model.FirmwareVersion,
                    IsNetworkConnected = model.IsNetworkConnected
                });
                return new SolutionFinderViewController(vm, solutionFinder);
            };
            _pages[PageId.CustomerFeedback] = async param =>
            {
                var vm = Hand(new CustomerFeedbackViewModel(AppDelegate.DeviceManager, AppDelegate.ConnectionHelper, AppDelegate.SystemUtilities.SystemInfo, AppDelegate.SystemUtilities));
                vm.SetAdditionalParameters(new ContentCommonHelper(AppDelegate.AppSettings, AppDelegate.SystemUtilities.SystemInfo.GetAppVersion(), _logger) { AppSettingsXml = SettingsFile });
                // Both checks are awaited in turn before the page is made.
                await vm.IsFeedbackAlreadyComplete();
                await vm.GetPrinterInformation();
                return new CustomerFeedbackViewController(vm);
            };
            AddMenuItem("Support", () => _titleBar.NavigateTo(PageId.Support));
            AddMenuItem("Solutions", () => _titleBar.NavigateTo(PageId.SolutionFinderSolutions));
            AddMenuItem("Feedback", () => _titleBar.NavigateTo(PageId.CustomerFeedback));
        }

        /// <summary>
        /// The Action Center's view model, which is also the virtual agent of the support pages.
        /// </summary>
        private ActionCenterViewModel VirtualAgent(IDeviceStatus status)
        {
            // A null status is replaced by a StandInDeviceStatus built over the device manager, so
            // the device manager has to be a StandInDeviceManager for the cast to succeed.
            return new ActionCenterViewModel(AppDelegate.DeviceManager, status ?? new StandInDeviceStatus((StandInDeviceManager)AppDelegate.DeviceManager),
                AppDelegate.ConnectionHelper, AppDelegate.FileSystem, AppDelegate.SystemUtilities.SystemInfo, AppDelegate.AppSettings, _logger);
        }

        private SupportInfoViewModel SupportViewModel()
        {
            // A new instance on each call, already bound to the title bar and the settings file.
            return new SupportInfoViewModel(AppDelegate.DeviceManager, new HttpProvider(_logger), AppDelegate.AppSettings, AppDelegate.SystemUtilities.Launcher,
                _logger, AppDelegate.ConnectionHelper, AppDelegate.SystemUtilities)
            {
                ShellTitleBar = _titleBar,
                AppSettingsXml = SettingsFile
            };
        }
    }
}
