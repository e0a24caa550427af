/*
 * Drives the program's web-backed pages through Screen.Run and a few view models, checking which
 * page addresses load under Served, the toolbar that is shown, and the no-internet dialogs raised
 * while StartedProgram.Offline holds the connection down. Pages with a menu entry are opened by
 * clicking it; others are opened by raising a navigation event on the home page. Pages opened in
 * the browser are checked through NSWorkspace.SharedWorkspace.OpenedUrls. Because that list grows
 * over the whole shared program run, its count is taken first and earlier entries are skipped.
 * SignIn uses the LogonService test user, so signed-in pages need no real account.
 */
using System.Linq;
using System.Threading.Tasks;
using AppKit;
using Gotham_Common;
using HPResourceInstance.Abstractions;
using IXVEVO.CoreVm;
using IXVEVO.ExtensionsVm.CloudQueue;
using IXVEVO.ExtensionsVm.JWebVms;
using IXVEVO.ExtensionViewModels.CommonUi;
using IXVEVO.HpConnected;
using IXVEVO.Jarvis.Auth;
using IXVEVO.Jarvis.Http;
using IXVEVO.Jarvis.Storage.Credentials;
using IXVEVO.Jarvis.WebView;
using Xunit;

namespace Gotham_Mac.Tests.WebPages
{
    /// <summary>
    /// The web pages: portal pages from the menu, Smart Security, the cloud queue and private pickup,
    /// Instant Ink and sign-out; offline while the stand-in server is stopped.
    /// </summary>
    [Collection("Program")]
    public class WebPagesTests
    {
        /// <summary>
        /// Base of every page address expected below; each expected page is this prefix followed by
        /// its path.
        /// </summary>
        private const string Served = "http://127.0.0.1:8977/";

        private static void NavigateTo(PageId page)
        {
            // Raising the home page's navigation command opens a page that has no entry to click.
            AppDelegate.MainWindow.Home.RaiseNavigationCommandEvent(page);
        }

        private static void SignIn()
        {
            ((LogonService)LogonServiceActive.Instance).SignInTestUser("Ann", "Smith", "ann.smith@example.com");
        }

        [Fact]
        public async Task APortalPageShowsItsAddressAndOfflineItsDialogUntilNoRetryIsLeft()
        {
            // Screen.Run feeds the commands in order and returns the text the program printed;
            // "show" prints the current window.
            var shown = Screen.Run("click Notification settings", "show");
            Assert.Contains($"web JWebRef \"{Served}portal/notifications/settings | Notification settings\"", shown);
            Assert.Contains("toolbar: [Back] [Home] [Notification settings]", shown);

            // While offline, three warnings appear: the first two still offer Retry and the third
            // only Cancel, so retries run out after two. Once the last warning is dismissed, the
            // window is back on home.
            await StartedProgram.Offline(() => Task.Run(() => shown = Screen.Run("click Privacy settings", "Retry", "", "", "show")));
            // Splitting on the warning title gives the text before the first dialog plus one piece
            // per dialog, so 4 pieces means three dialogs.
            var dialogs = shown.Split("alert [Warning] No Internet Connection");
            Assert.Equal(4, dialogs.Length);
            Assert.Contains("buttons: [Retry] [Cancel]", dialogs[1]);
            Assert.Contains("buttons: [Retry] [Cancel]", dialogs[2]);
            Assert.Contains("buttons: [Cancel]\n", dialogs[3]);
            Assert.Contains("button PrinterSettings", dialogs[3]);
        }

        [Fact]
        public async Task RetryLoadsThePortalPageOnceTheInternetIsBack()
        {
            var vm = new HpSecuritySettingsVm(AppDelegate.Logger, AppDelegate.DeveloperSettings, AppDelegate.DeviceManager, AppDelegate.AppSettings, AppDelegate.SystemUtilities);
            var strings = ResourceModule.GetRegisteredInstance(ResourceModuleId.JWebViews);
            // Offline, Init returns false, sets the NoInternetRetry dialog and leaves JWebPageUri
            // null.
            await StartedProgram.Offline(async () => Assert.False(await vm.Init(null, strings, null)));
            Assert.Equal(HpJWebVmBase.ErrorModalDlg.NoInternetRetry, vm.ActiveModalDlg);
            Assert.Null(vm.JWebPageUri);

            // Offline has returned, so the connection is back; Retry now loads the security page
            // and returns true.
            Assert.True(await vm.HandleErrorModalDlgResponse(HpJWebVmBase.ErrorModalDlgResponse.Retry));
            Assert.Equal(Served + "portal/account/security", vm.JWebPageUri);
        }

        [Fact]
        public async Task SmartSecurityIsOfferedAndShownForAPrinterThatSupportsIt()
        {
            var shown = Screen.Run(() => NavigateTo(PageId.SmartSecurity), "show");
            Assert.Contains($"web JWebRef \"{Served}portal/smartsecurity?serialNumber=TH9A1B2C3D | Smart Security for serialNumber=TH9A1B2C3D\"", shown);

            // For the first two user printers, the information list always offers InstantInk and
            // offers SmartSecurity exactly when the printer supports it.
            foreach (var printer in AppDelegate.DeviceManager.AppUserDevices.OfType<SmartAppDeviceDataContract>().Take(2))
            {
                var device = new DeviceVm(printer, AppDelegate.DeviceManager);
                await device.Initialize();
                var groups = await new ApplicationCapabilitiesVm(AppDelegate.ApplicationCapabilities).GetListAvailableMasterDetailGroups(device, "PrinterInformation");
                var entries = groups.SelectMany(g => g.Items).Select(i => i.SortId).ToList();
                Assert.Contains("InstantInk", entries);
                Assert.Equal(printer.IsSmartSecuritySupported, entries.Contains("SmartSecurity"));
                Assert.Equal(printer.SerialNumber == "TH9A1B2C3D", printer.IsSmartSecuritySupported);
            }
        }

        [Fact]
        public async Task SmartSecurityOpenedWhileTheWindowIsMiniaturizedMakesNoWebView()
        {
            var state = BaseViewController.LastNSWinState;
            // LastNSWinState is static and shared by every view, so the miniaturized state is set
            // only for this check and restored in finally.
            BaseViewController.LastNSWinState = LAST_NSWIN_STATE.Did_Miniaturize;
            try
            {
                var page = new global::Settings.SmartSecurityViewController();
                await page.InitializeWebView();

                // While miniaturized, InitializeWebView must add no JWebView subview.
                Assert.DoesNotContain(page.View.Subviews, v => v is JWebView);
            }
            finally
            {
                BaseViewController.LastNSWinState = state;
            }
        }

        [Fact]
        public async Task TheCloudQueueAndPrivatePickupShowTheirPagesAndOfflineTheirDialog()
        {
            // "click Home" returns to home, so the next run starts from there.
            var shown = Screen.Run("click CloudQueue", "show", "click Home");
            Assert.Contains($"web JWebRef \"{Served}hpc3/gateway/services/print-on-the-go/printers | Print Anywhere printers\"", shown);
            Assert.Contains("toolbar: [Back] [Home] [Print on the Go]", shown);

            shown = Screen.Run(() => NavigateTo(PageId.PrivatePickup), "show");
            Assert.Contains($"web JWebRef \"{Served}hpc3/gateway/services/print-on-the-go/jobQueue | Private Pickup jobs\"", shown);

            // The cloud-queue offline dialog offers three buttons and is answered with Cancel.
            await StartedProgram.Offline(() => Task.Run(() => shown = Screen.Run("click CloudQueue", "Cancel")));
            Assert.Contains("buttons: [Try Again] [Cancel] [Network Preferences]", shown);
        }

        [Fact]
        public async Task TryAgainReloadsTheCloudQueueOnceTheInternetIsBack()
        {
            var loads = 0;
            var vm = new CloudQueueViewModel(null, AppDelegate.DeviceManager, null, AppDelegate.Logger);
            await StartedProgram.Offline(() =>
            {
                // Offline, Initialize raises the error modal and never calls the loader.
                vm.Initialize(() => loads++);
                return Task.CompletedTask;
            });
            Assert.True(vm.ShowErrorModal);
            Assert.Equal(0, loads);

            // With the connection back, TryAgainHandler hides the modal, calls the loader exactly
            // once and sets the queue address.
            await vm.TryAgainHandler();
            Assert.False(vm.ShowErrorModal);
            Assert.Equal(1, loads);
            Assert.Equal(Served + "hpc3/gateway/services/print-on-the-go/printers", vm.CloudQueueUri);
        }

        [Fact]
        public void InstantInkShowsTheDashboardOfTheUsersClaimedPrinterAndSignedOutTheLearnMorePage()
        {
            var shown = Screen.Run(() =>
            {
                SignIn();
                NavigateTo(PageId.HpInstantInkStateMachine);
            }, "show");
            // Signed in, the dashboard address carries a requester with dotted version digits and
            // a 12-hex-digit session; ? and | are escaped for the regex, and {{12}} is the
            // interpolated-string escape for {12}.
            Assert.Matches($"web JWebRef \"{Served}instantink/dashboard\\?requester=gotham-mac_[0-9.]+&session=[0-9a-f]{{12}} \\| Instant Ink dashboard requester=gotham-mac_", shown);
            Assert.Contains("toolbar: [Back] [Home] [Instant Ink]", shown);

            var opened = NSWorkspace.SharedWorkspace.OpenedUrls.Count;
            // This navigation must open exactly one address in the browser, the tile variant of
            // the learn-more page, and leave the window on home.
            var home = Screen.Run(() => NavigateTo(PageId.HpInstantInkStateMachine), "show");
            Assert.Equal(Served + "instantink/?jumpID=in_r11549_ii2_winhpsmart_tile_062018", NSWorkspace.SharedWorkspace.OpenedUrls.Skip(opened).Single());
            Assert.Contains("button PrinterSettings", home);
        }

        [Fact]
        public async Task InstantInkPlansStartAtTheRegionsCheapestForASignedInUser()
        {
            var instantInk = new HpcInstantInk(new HttpProvider(AppDelegate.Logger), AppDelegate.SystemUtilities, AppDelegate.Logger);
            var user = new UserCredential { Name = "ann.smith@example.com", Value = "token" };

            // Prices are in cents and differ by region; without a credential the result is 0.
            Assert.Equal(299, await instantInk.GetLeastCostPlanPriceInCents("US", user));
            Assert.Equal(199, await instantInk.GetLeastCostPlanPriceInCents("GB", user));
            Assert.Equal(0, await instantInk.GetLeastCostPlanPriceInCents("US", null));
        }

        [Fact]
        public void InstantInkOnAPrinterNotEnrolledOpensTheLearnMorePageFromTheMenu()
        {
            var opened = NSWorkspace.SharedWorkspace.OpenedUrls.Count;
            Screen.Run(() =>
            {
                // A printer not enrolled is selected; navigating then opens the menu variant of
                // the learn-more page in the browser, and nothing else.
                AppDelegate.DeviceManager.SelectedItem = AppDelegate.DeviceManager.AppUserDevices.First(d => d.SerialNumber == "VNB3K04512");
                NavigateTo(PageId.HpInstantInkStateMachine);
            });
            Assert.Equal(new[] { Served + "instantink/?jumpID=in_r11549_ii2_winhpsmart_menu_062018" }, NSWorkspace.SharedWorkspace.OpenedUrls.Skip(opened));
        }

        [Fact]
        public void SignOutSignsTheUserOutAndDropsThePrintersCloudId()
        {
            SmartAppDeviceDataContract printer = null;
            Screen.Run(() =>
            {
                SignIn();
                printer = (SmartAppDeviceDataContract)AppDelegate.DeviceManager.SelectedItem;
                // A cloud id is set first, so its clearing by sign-out can be observed.
                printer.PrinterCloudId = "cloud-" + printer.SerialNumber;
            }, "click Sign out");

            Assert.Null(LogonServiceActive.Instance.AccessCode);
            Assert.Null(printer.PrinterCloudId);
        }
    }
}
