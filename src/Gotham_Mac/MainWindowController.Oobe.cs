/*
 * Registers the setup wizard's pages in the page table: each entry wraps a page controller in an
 * OobeWizardViewController and returns it as an already completed task. Wizard decides whether a
 * navigation begins a new run. A new run builds a fresh OobeSetupHelper, clears the cached view
 * models and starts the session, and only then asks the page factory for its controller. For pages
 * with a view model, AddOobePage's factory looks in _oobeVms first, so a view model is made and
 * given FirstTimeInit at most once per run and is reused when the user returns to its page. The
 * cache and OobeWizardViewController.SessionArgs change together, and Wizard does both before any
 * factory runs.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using AppKit;
using IXVEVO.ExtensionsVm.OobeSetup;
using IXVEVO.ExtensionsVm.OobeSetup.Abstractions;
using IXVEVO.ExtensionViewModels.CommonUi;
using IXVEVO.Jarvis.SysUtils;
using Oobe;
using Oobe.ManualPrinterSetup;
using Oobe.UsbSetupOfWifi;

namespace Gotham_Mac
{
    public partial class MainWindowController
    {
        /// <summary>
        /// The setup pages' view models of the wizard's run now, by page.
        /// </summary>
        private readonly Dictionary<PageId, CancelPageViewModel> _oobeVms = new Dictionary<PageId, CancelPageViewModel>();

        /// <summary>
        /// The printer setup wizard: each page shows in the wizard host. A navigation to a setup page
        /// with arguments that carry no setup helper (the printer picker's Add printer, a printer in
        /// setup mode chosen in the picker, the user onboarding) starts a run of the wizard with a
        /// new helper; the pages of a run share it, and their view models start once in it.
        /// </summary>
        private void AddOobePages()
        {
            // Read once, when the pages are registered; every view model the lambdas below make
            // gets these captured instances, while Wizard reads AppDelegate.DeviceManager again on
            // each new run.
            var deviceManager = AppDelegate.DeviceManager;
            var devSettings = AppDelegate.DeveloperSettings;
            var appSettings = AppDelegate.AppSettings;
            var sysUtils = AppDelegate.SystemUtilities;
            // Each call pairs a page id with a view model constructor, the init step and the
            // controller over that view model; the init step always receives
            // OobeWizardViewController.SessionArgs, not the arguments of the navigation that shows
            // the page.
            AddOobePage(PageId.OobeInitialize, () => new OobeInitializeViewModel(deviceManager, devSettings, _logger), (vm, args) => vm.FirstTimeInit(args), vm => new OobeInitializeViewController(vm));
            AddOobePage(PageId.OobePrinterFound, () => new OobePrinterFoundViewModel(deviceManager, _logger), (vm, args) => vm.FirstTimeInit(args), vm => new OobePrinterFoundViewController(vm));
            AddOobePage(PageId.OobeSelectBeaconingPrinter, () => new OobeSelectBeaconingPrinterViewModel(deviceManager, devSettings, _logger), (vm, args) => vm.FirstTimeInit(args),
                vm => new OobeSelectBeaconingPrinterViewController(vm));
            AddOobePage(PageId.OobeSelectDiscoveredPrinter, () => new OobeSelectDiscoveredPrinterViewModel(deviceManager, _logger), (vm, args) => vm.FirstTimeInit(args),
                vm => new OobeSelectDiscoveredPrinterViewController(vm));
            AddOobePage(PageId.OobeDiscoveredPrinterFound, () => new OobeDiscoveredPrinterFoundViewModel(deviceManager, _logger), (vm, args) => vm.FirstTimeInit(args),
                vm => new OobeDiscoveredPrinterFoundViewController(vm));
            AddOobePage(PageId.OobeTurnPrinterOn, () => new OobeTurnPrinterOnViewModel(deviceManager, _logger), (vm, args) => vm.FirstTimeInit(args), vm => new OobeTurnPrinterOnViewController(vm));
            AddOobePage(PageId.OobeNoNetwork, () => new OobeNoNetworkViewModel(deviceManager, _logger), (vm, args) => vm.FirstTimeInit(args), vm => new OobeNoNetworkViewController(vm));
            AddOobePage(PageId.OobeChooseConnection, () => new OobeChooseConnectionViewModel(deviceManager, _logger), (vm, args) => vm.FirstTimeInit(args), vm => new OobeChooseConnectionViewController(vm));
            AddOobePage(PageId.OobeConnectionEthernet, () => new OobeConnectionEthernetViewModel(deviceManager, _logger), (vm, args) => vm.FirstTimeInit(args),
                vm => new OobeConnectionEthernetViewController(vm));
            // Same view model and controller types as OobeConnectionEthernet, but a separate cache
            // key, so the two pages keep separate state within a run.
            AddOobePage(PageId.OobeEthernet, () => new OobeConnectionEthernetViewModel(deviceManager, _logger), (vm, args) => vm.FirstTimeInit(args), vm => new OobeConnectionEthernetViewController(vm));
            AddOobePage(PageId.OobeConnectionWifi, () => new OobeConnectionWifiViewModel(deviceManager, _logger), (vm, args) => vm.FirstTimeInit(args), vm => new OobeConnectionWifiViewController(vm));
            AddOobePage(PageId.OobePrinterNetwork, () => new OobePrinterNetworkViewModel(deviceManager, _logger), (vm, args) => vm.FirstTimeInit(args), vm => new OobePrinterNetworkViewController(vm));
            AddOobePage(PageId.OobeUsbSowSelectWifiNetwork, () => new OobeUsbSowSelectWifiNetworkViewModel(deviceManager, _logger), (vm, args) => vm.FirstTimeInit(args),
                vm => new OobeUsbSowSelectWifiNetworkViewController(vm));
            AddOobePage(PageId.OobeConnections, () => new OobeConnectionsViewModel(deviceManager, appSettings, devSettings, _logger), (vm, args) => vm.FirstTimeInit(args),
                vm => new OobeConnectionsViewController(vm));
            AddOobePage(PageId.OobeUnplugUsbCable, () => new OobeUnplugUSBCableViewModel(deviceManager, _logger), (vm, args) => vm.FirstTimeInit(args), vm => new OobeUnplugUsbCableViewController(vm));
            AddOobePage(PageId.OobeRemoveUsbInstance, () => new OobeRemoveUSBInstanceViewModel(deviceManager, _logger), (vm, args) => vm.FirstTimeInit(args),
                vm => new OobeRemoveUsbInstanceViewController(vm));
            AddOobePage(PageId.OobePrinterConnected, () => new OobePrinterConnectedViewModel(deviceManager, appSettings, _logger, devSettings), (vm, args) => vm.FirstTimeInit(args),
                vm => new OobePrinterConnectedViewController(vm));
            AddOobePage(PageId.OobeUsbToWifiRecommend, () => new OobeUSBToWifiRecommendViewModel(deviceManager, _logger), (vm, args) => vm.FirstTimeInit(args),
                vm => new OobeUsbToWifiRecommendViewController(vm));
            AddOobePage(PageId.OobeFlexUsbToNetwork, () => new OobeFlexUsbToNetworkViewModel(deviceManager, _logger), (vm, args) => vm.FirstTimeInit(args),
                vm => new OobeFlexUsbToNetworkViewController(vm));
            // This page's init also takes _owsLib, read when the view model is first made in a run
            // rather than at registration.
            AddOobePage(PageId.OobeStartOws, () => new OobeStartOwsViewModel(deviceManager, sysUtils.Launcher, appSettings, sysUtils, _logger, devSettings), (vm, args) => vm.FirstTimeInit(args, _owsLib),
                vm => new OobeStartOwsViewController(vm));
            AddOobePage(PageId.OobeUserOnboarding, () => new OobeUserOnboardingViewModel(deviceManager, sysUtils.Launcher, appSettings, sysUtils, _logger, devSettings),
                (vm, args) => vm.FirstTimeInit(args, _owsLib), vm => new OobeUserOnboardingViewController(vm));
            AddOobePage(PageId.OobeOwsDone, () => new OobeOwsDoneViewModel(deviceManager, appSettings, _logger), (vm, args) => vm.FirstTimeInit(args), vm => new OobeOwsDoneViewController(vm));
            AddOobePage(PageId.OobeInvite, () => new OobeInviteViewModel(deviceManager, _logger), (vm, args) => vm.FirstTimeInit(args), vm => new OobeInviteViewController(vm));
            AddOobePage(PageId.OobeCongrats, () => new OobeCongratsViewModel(deviceManager, appSettings, _logger), (vm, args) => vm.FirstTimeInit(args), vm => new OobeCongratsViewController(vm));
            AddOobePage(PageId.OobeManualInstall, () => new OobeManualInstallViewModel(deviceManager, _logger), (vm, args) => vm.FirstTimeInit(args), vm => new OobeManualInstallViewController(vm));
            AddOobePage(PageId.OobeWaitForPrinter, () => new OobeWaitForPrinterViewModel(_logger), (vm, args) => vm.FirstTimeInit(args), vm => new OobeWaitForPrinterViewController(vm));
            // These three pages have no view model to cache, but they still go through Wizard, so
            // arriving here with new arguments also starts a run.
            _pages[PageId.OobeConnectionUsb] = param => Wizard(param, () => new ConnectionTempUsbViewController());
            _pages[PageId.OobeForceUsbToNetwork] = param => Wizard(param, () => new ForceUsbToNetworkViewController());
            _pages[PageId.OobeUsbSoftLanding] = param => Wizard(param, () => new UsbSoftLandingViewController());
        }

        /// <summary>
        /// The setup page over its view model, made and started (FirstTimeInit) once in each run of
        /// the wizard.
        /// </summary>
        private void AddOobePage<TVm>(PageId pageId, Func<TVm> make, Action<TVm, OobeExtCommandEventArgs> firstTimeInit, Func<TVm, OobeViewController> page) where TVm : CancelPageViewModel
        {
            _pages[pageId] = param => Wizard(param, () =>
            {
                // Returning to a page in the same run, for example going back from
                // OobeChooseConnection to OobePrinterFound, finds the view model made the first
                // time and skips construction and FirstTimeInit.
                if (!_oobeVms.TryGetValue(pageId, out var vm))
                {
                    vm = Hand(make());
                    // The cast holds because each page id is registered once with one TVm, and the
                    // value stored under it came from the same make. SessionArgs is already set
                    // here, since Wizard starts the session before calling this factory.
                    firstTimeInit((TVm)vm, OobeWizardViewController.SessionArgs);
                    // Stored only after FirstTimeInit returns; if it throws, nothing is cached and
                    // the next visit tries again.
                    _oobeVms[pageId] = vm;
                }
                return page((TVm)vm);
            });
        }

        /// <summary>
        /// The page in the wizard host; arguments without a setup helper (or a command) start a new
        /// run, no arguments (going back) stay in the run.
        /// </summary>
        private Task<NSViewController> Wizard(object param, Func<OobeViewController> page)
        {
            // Null when the parameter is missing or of another type.
            var args = param as OobeExtCommandEventArgs;
            // A new run starts when there is no session yet, or when a non-null parameter carries
            // no helper, including a parameter that is not OobeExtCommandEventArgs at all. A null
            // parameter, as when going back, and arguments that already hold a helper both keep
            // the current run; those arguments are then unused, since the page factory reads
            // SessionArgs.
            if (OobeWizardViewController.SessionArgs == null || (param != null && args?.OobeSetupHelper == null))
            {
                // A parameter of another type is replaced by empty arguments, so the run still
                // gets a helper.
                args = args ?? new OobeExtCommandEventArgs();
                var wifiAdapter = new WifiAdapter { Logger = _logger };
                args.OobeSetupHelper = new OobeSetupHelper(_titleBar, AppDelegate.DeviceManager, AppDelegate.ConnectionHelper, wifiAdapter,
                    new IXVEVO.SetupUtils.SetupUtils(AppDelegate.DeviceManager, AppDelegate.ConnectionHelper, _logger), AppDelegate.Diagnostics, AppDelegate.FileSystem, _logger);
                // Clearing before StartSession and before page() runs means each page of the new
                // run makes its view model afresh against the new helper, instead of reusing one
                // bound to the previous run's helper.
                _oobeVms.Clear();
                OobeWizardViewController.StartSession(args);
            }
            // page() runs here, after any session change, so a newly made view model's
            // FirstTimeInit sees the session just started.
            return Task.FromResult<NSViewController>(new OobeWizardViewController(page()));
        }
    }
}
