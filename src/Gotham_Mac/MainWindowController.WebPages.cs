/*
 * Registers the account, portal, security, cloud queue and Instant Ink pages, and builds menu
 * items for the portal pages from localized strings. Portal pages share one pattern through
 * JWebPage: each navigation makes a new view model, awaits its Init with the selected device and
 * shows it in a JWebPageViewController. The Instant Ink pages work as a pair: the state machine
 * shows nothing itself and decides where to go. The dashboard shows a web page only when its view
 * model produced an address. Cloud queue and private pickup use one controller type, told apart by
 * ViewType.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using AppKit;
using Gotham_Common;
using HPResource.SwitchExtension;
using HPResourceInstance.Abstractions;
using IXVEVO.CoreVm;
using IXVEVO.ExtensionsVm.Conventions;
using IXVEVO.ExtensionsVm.HpConnected;
using IXVEVO.ExtensionsVm.JWebVms;
using IXVEVO.ExtensionViewModels.CommonUi;
using IXVEVO.HpConnected;
using IXVEVO.Jarvis.Http;
using PrintOnTheGo;
using Settings;

namespace Gotham_Mac
{
    /// <summary>
    /// The web pages: the account and portal pages (menu), Smart Security and Instant Ink (the
    /// printer settings' side menu), the cloud queue (home tile) and private pickup.
    /// </summary>
    public partial class MainWindowController
    {
        private void AddWebPages()
        {
            // Read once here; the view model factories below capture these instances.
            var deviceManager = AppDelegate.DeviceManager;
            var devSettings = AppDelegate.DeveloperSettings;
            var appSettings = AppDelegate.AppSettings;
            var sysUtils = AppDelegate.SystemUtilities;
            // JWebPage returns the handler itself; the lambda passed in is called once per
            // navigation, so no view model is reused across visits.
            _pages[PageId.AccountDashboard] = JWebPage(() => new HpAccountDashboardVm(_logger, devSettings, deviceManager, appSettings, sysUtils));
            _pages[PageId.AccountNotifications] = JWebPage(() => new HpAccountNotificationsVm(_logger, devSettings, deviceManager, appSettings, sysUtils));
            _pages[PageId.SupplyNotifications] = JWebPage(() => new HpSupplyNotificationsVm(_logger, devSettings, deviceManager, appSettings, sysUtils));
            _pages[PageId.NotificationSettings] = JWebPage(() => new HpNotificationSettingsVm(_logger, devSettings, deviceManager, appSettings, sysUtils));
            _pages[PageId.ManagePersonalizedPromotions] = JWebPage(() => new HpPrivacySettingsVm(_logger, devSettings, deviceManager, appSettings, sysUtils));
            _pages[PageId.SecuritySettings] = JWebPage(() => new HpSecuritySettingsVm(_logger, devSettings, deviceManager, appSettings, sysUtils));
            _pages[PageId.POTGAwareness] = JWebPage(() => new HpPOTGAwarenessVm(_logger, devSettings, deviceManager, appSettings, sysUtils, sysUtils.SystemInfo));
            _pages[PageId.SmartSecurity] = param => Task.FromResult<NSViewController>(new SmartSecurityViewController());
            _masters[PageId.SmartSecurity] = PageId.PrinterInfoMaster;
            // The controller is built synchronously and wrapped in a completed task.
            _pages[PageId.CloudQueueDashboard] = param => Task.FromResult(CloudQueuePage(JarvisBandedDisplayType.JarvisCloudQueue));
            _pages[PageId.PrivatePickup] = param => Task.FromResult(CloudQueuePage(JarvisBandedDisplayType.JarvisPrivatePickup));
            _pages[PageId.HpInstantInkStateMachine] = InstantInkStateMachine;
            _pages[PageId.HpInstantInkDashboard] = InstantInkDashboard;

            var strings = ResourceModule.GetRegisteredInstance(ResourceModuleId.JWebViews);
            // Each key is a resource string id whose localized text becomes the menu item's title.
            var menu = new Dictionary<string, PageId>
            {
                { "AccountDashboardExtDescriptionId", PageId.AccountDashboard },
                { "AccountNotificationsExtDescriptionId", PageId.AccountNotifications },
                { "SupplyNotificationsExtDescriptionId", PageId.SupplyNotifications },
                { "NotificationSettingsExtDescriptionId", PageId.NotificationSettings },
                { "PrivacySettingsExtDescriptionId", PageId.ManagePersonalizedPromotions },
                { "SecuritySettingsExtDescriptionId", PageId.SecuritySettings },
                { "POTGAwarenessExtDisplayNameId", PageId.POTGAwareness },
            };
            foreach (var entry in menu)
            {
                // The foreach variable is a fresh copy on each pass, so each menu item's lambda
                // navigates to its own page rather than to the last one in the dictionary.
                AddMenuItem(strings.GetString(entry.Key), () => _titleBar.NavigateTo(entry.Value, null));
            }
        }

        /// <summary>
        /// A portal page: its view model started before the page shows.
        /// </summary>
        private Func<object, Task<NSViewController>> JWebPage(Func<HpJWebVmBase> make)
        {
            return async param =>
            {
                var vm = Hand(make());
                // Init is awaited before the controller is made; with no selected device it
                // receives null.
                await vm.Init(_titleBar, ResourceModule.GetRegisteredInstance(ResourceModuleId.JWebViews), BaseViewController.SelectedDevice?.Device);
                return new JWebPageViewController(vm);
            };
        }

        private NSViewController CloudQueuePage(JarvisBandedDisplayType viewType)
        {
            var page = new PrivatePickupViewController { ViewType = viewType };
            // Through this event the page can ask the home page to reload its cloud queue tile.
            page.ReloadBottomTileCloudQueueEvent += _home.ReloadBottomTileCloudQueue;
            return page;
        }

        private IHpcInstantInk InstantInk()
        {
            // A fresh client on each call, so the state machine and the dashboard each get their
            // own.
            return new HpcInstantInk(new HttpProvider(_logger), AppDelegate.SystemUtilities, _logger);
        }

        /// <summary>
        /// The state machine has no page: it goes on to the dashboard of an enrolled printer, or back.
        /// Coming back from the dashboard, it goes on back.
        /// </summary>
        private async Task<NSViewController> InstantInkStateMachine(object param)
        {
            // Example: the user opens Instant Ink, the state machine hands on to the dashboard,
            // and the user then presses back. The back navigation lands here with LastNavPageId
            // set to the dashboard, so this page goes back again instead of rerunning the checks,
            // and shows nothing.
            if (_titleBar.LastNavPageId == PageId.HpInstantInkDashboard)
            {
                _titleBar.GoBack();
                return null;
            }
            var deviceManager = AppDelegate.DeviceManager;
            // The status is null when no printer is selected.
            var vm = new HpInstantInkStateMachineVm(deviceManager, deviceManager.SelectedItem?.Status, AppDelegate.ConnectionHelper, _logger, AppDelegate.SystemUtilities.Launcher, InstantInk())
            {
                Navigation = _titleBar
            };
            vm.SetAdditionalParameters(_titleBar);
            // Initialize runs only after the enrollment check completes; the navigation that
            // follows is done by the view model through the title bar set above.
            await vm.CheckInstantInkEnrolled();
            vm.Initialize();
            // Always null: this page id never shows a controller of its own.
            return null;
        }

        /// <summary>
        /// The dashboard of the printer the state machine hands on; without one for the signed-in
        /// user, the view model opens the learn-more page and goes back.
        /// </summary>
        private async Task<NSViewController> InstantInkDashboard(object param)
        {
            var vm = new HpInstantInkDashboardVm(AppDelegate.DeviceManager, InstantInk(), AppDelegate.SystemUtilities, AppDelegate.SystemUtilities.Launcher, _logger);
            // The printer comes from the navigation parameter when it is an IDeviceVm and is
            // otherwise null; the dictionary passes the service's base address under "Uri".
            vm.SetAdditionalParameters(_titleBar, param as IDeviceVm, new Dictionary<string, string> { { "Uri", CommonConventionsPerServer.Singleton.INSTANT_INK_BASE_URL } });
            await vm.Initialize();
            // No address means the view model went elsewhere, so no page is shown.
            if (vm.NavigateUri == null)
            {
                return null;
            }
            var title = ResourceModule.GetRegisteredInstance(ResourceModuleId.Default).GetString("InstantInkExtDisplayNameId");
            // Only a view model that leads to a page goes through Hand.
            return new WebPageViewController(title, Hand(vm).NavigateUri.AbsoluteUri);
        }
    }
}
