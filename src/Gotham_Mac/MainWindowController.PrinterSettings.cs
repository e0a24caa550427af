/*
 * Registers the printer settings pages. The side-menu entry PrinterInfoMaster only makes sure its
 * view model exists and shows no controller of its own. PrinterInformation, and the other pages
 * mapped to it in _masters, are shown beside that menu. Network information and supply details
 * gather their data before the controller is built, so those pages open already filled.
 */
using System.Threading.Tasks;
using AppKit;
using Gotham_Common;
using IXVEVO.ExtensionsVm.Conventions;
using IXVEVO.ExtensionsVm.NetworkInformation;
using IXVEVO.ExtensionsVm.PrinterInformation;
using IXVEVO.ExtensionsVm.RegistrationVm;
using IXVEVO.ExtensionsVm.SupplyDetail;
using IXVEVO.ExtensionsVm.VirtualAlerts;
using IXVEVO.ExtensionViewModels.CommonUi;
using IXVEVO.Jarvis.Http;
using IXVEVO.SuppliesSubscription.Shared;
using Settings;

namespace Gotham_Mac
{
    /// <summary>
    /// The printer settings: the side menu (the home tile PrinterSettings opens it) and its pages,
    /// for the selected printer.
    /// </summary>
    public partial class MainWindowController
    {
        /// <summary>
        /// Given to both the supply and registration view models as their settings file.
        /// </summary>
        private const string AppSettingsXml = "HPSmartSettings.xml";

        private void AddPrinterSettingsPages()
        {
            // The side menu alone; its view model is kept, so it rebuilds only on the changes it follows.
            _pages[PageId.PrinterInfoMaster] = param =>
            {
                // Only the first navigation makes the view model; later ones find it through the
                // title bar and leave it as it is.
                if (_titleBar.GetViewModel(PageId.PrinterInfoMaster) == null)
                {
                    Hand(new PrinterInfoMasterViewModel(AppDelegate.DeviceManager, _appCaps, AppDelegate.SystemUtilities.SystemInfo));
                }
                // Resolves to no controller: this page id exists to hold the menu's view model.
                return Task.FromResult<NSViewController>(null);
            };
            _pages[PageId.PrinterInformation] = param => Task.FromResult<NSViewController>(new PrinterInformationViewController());
            // This mapping places the page beside the PrinterInfoMaster side menu.
            _masters[PageId.PrinterInformation] = PageId.PrinterInfoMaster;
            NSStoryboard.RegisterSegue("PiiOptinSegue", () => new PiiOptinViewController());
            _pages[PageId.NetworkInformation] = async param =>
            {
                var vm = Hand(new NetworkInformationViewModel(AppDelegate.DeviceManager, _logger));
                await vm.CollectNetworkInfoAsync();
                return new NetworkInformationViewController(vm);
            };
            _pages[PageId.SupplyDetail] = async param =>
            {
                // The selected device is read without null checks, so a printer must be selected
                // before this page is opened.
                var status = BaseViewController.SelectedDevice.Device.PrinterStatus;
                var vm = Hand(new SupplyDetailViewModel(AppDelegate.DeviceManager, status, AppDelegate.AppSettings, AppDelegate.DeveloperSettings) { AppSettingsXml = AppSettingsXml });
                var promotions = new StandInVirtualAlerts(AppDelegate.DeviceManager);
                promotions.InitializeVirtualAlertsViewModelVm(AppDelegate.SystemUtilities.SystemInfo);
                var conventions = CommonConventionsPerServer.Singleton;
                var replenishment = new AutoReplenishmentService(conventions.ARS_API_KEY, conventions.ARS_BASE_URL, new HttpProvider(_logger), false, _logger);
                // Awaited so the supply data, including the promotions and the replenishment
                // service built above, is ready before the page exists.
                await vm.InitializeSupplyDetailDataVm(AppDelegate.ConnectionHelper, new CommonUiHelper(), status, promotions, replenishment, AppDelegate.SystemUtilities.SystemInfo);
                return new SupplyDetailViewController(vm);
            };
            // The view model gets the same settings file as the supply page, plus the opt-in
            // setting name given here.
            _pages[PageId.RegistrationProgress] = param => Task.FromResult<NSViewController>(new RegistrationViewController(
                Hand(new RegistrationViewModel(AppDelegate.DeviceManager, AppDelegate.AppSettings, _logger) { AppSettingsXml = AppSettingsXml, PiiOptInSettingName = "PIIDataTransmissionOptin" })));
        }
    }
}
