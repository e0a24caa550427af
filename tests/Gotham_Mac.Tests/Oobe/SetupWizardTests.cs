/*
 * These tests drive the setup wizard in two ways. Some use Screen.RunWaiting, whose script mixes
 * typed lines with conditions such as HomeLoaded and Shows<T> that the run waits on. Others build
 * an OobeSetupHelper with NewHelper, drive a page's view model directly, and watch its navigations
 * through a MacShellTitleBar's NavigationEvent. AssertInOrder checks the helper's cumulative state
 * record to confirm the path the wizard took. SavedState is created before a test that changes the
 * printers or print queues and disposed after it, putting the printer list file back and deleting
 * any queues the test added.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Gotham_Common;
using IXVEVO.CoreVm;
using IXVEVO.Diagnostics;
using IXVEVO.ExtensionsVm.OobeSetup;
using IXVEVO.ExtensionsVm.OobeSetup.Abstractions;
using IXVEVO.ExtensionViewModels.CommonUi;
using IXVEVO.Jarvis.Auth;
using IXVEVO.Jarvis.DeviceSvcs;
using IXVEVO.Jarvis.DeviceSvcs.StandIn;
using IXVEVO.Jarvis.SysUtils;
using Oobe;
using Oobe.UsbSetupOfWifi;
using Xunit;

namespace Gotham_Mac.Tests.Oobe
{
    /// <summary>
    /// The printer setup wizard driven as a user drives it, from the printer picker to the pages'
    /// ends, and the pages' rules that the paths rest on.
    /// </summary>
    [Collection("Program")]
    public class SetupWizardTests
    {
        /// <summary>
        /// The printer's entry as the picker lists it. The tests choose it by this text.
        /// </summary>
        private const string SetupModePrinter = "IXVEVO Velvo Smart 4100 [HP-Setup-4B-Velvo Smart 4100]";
        private const string UsbPrinter = "IXVEVO LaserVelvo 110";
        private const string Password = "lighthouse-4471";

        private static StandInDeviceManager Printers => (StandInDeviceManager)AppDelegate.DeviceManager;

        /// <summary>
        /// The helper that the running wizard's session uses, read after a run to check its states.
        /// </summary>
        private static IOobeSetupHelper Helper => OobeWizardViewController.SessionArgs.OobeSetupHelper;

        /// <summary>
        /// The home page shows the printers, those in setup mode too.
        /// </summary>
        private static readonly Func<bool> HomeLoaded = () => AppDelegate.MainWindow?.Home.Loaded is Task loaded && loaded != Task.CompletedTask && loaded.IsCompleted;

        /// <summary>
        /// The wizard shows the page.
        /// </summary>
        private static Func<bool> Shows<T>()
        {
            // The wizard's first child view controller is the page it shows.
            return () => AppDelegate.MainWindow?.CurrentPage is OobeWizardViewController wizard && wizard.ChildViewControllers.FirstOrDefault() is T;
        }

        /// <summary>
        /// The states appear in this order in the helper's record.
        /// </summary>
        private static void AssertInOrder(string record, params OobeProgressStates[] states)
        {
            // Each search starts where the previous state was found, so the states must appear in
            // the given order.
            var at = 0;
            foreach (var state in states)
            {
                // The trailing comma keeps a state from matching a longer name: "AwcConn," does
                // not match "AwcConnBle,". A missing state gives -1, and the assertion fails
                // before that -1 is used as the next start index.
                at = record.IndexOf(state + ",", at, StringComparison.Ordinal);
                Assert.True(at >= 0, $"{state} after the states before it in {record}");
            }
        }

        [Fact]
        public void APrinterInSetupModeIsSetUpOnTheMacsWifiThroughToCongratsAndItsFirstPrint()
        {
            using (new SavedState())
            {
                // The test user is signed in before the script starts, so the wizard can run
                // through to the invitation and congrats pages.
                var shown = Screen.RunWaiting(() => ((LogonService)LogonServiceActive.Instance).SignInTestUser("Ada", "Lovelace", "ada@example.com"),
                    HomeLoaded, "choose Printers " + SetupModePrinter, Shows<OobePrinterFoundViewController>(), "click Continue", "No", "type Password " + Password, "click Continue",
                    Shows<OobePrinterConnectedViewController>(), "click Continue", Shows<OobeOwsDoneViewController>(), "click Continue", "click Continue", "click Continue",
                    Shows<OobeCongratsViewController>(), "show", "click Print", "click Print", Print.PrintTests.Status("Print job completed"), "click Home", "show").Split("window ");

                AssertInOrder(Helper.CumulativeStateString.ToString(), OobeProgressStates.BeacFromPicker, OobeProgressStates.PrnChosen, OobeProgressStates.NetwPassword,
                    OobeProgressStates.AwcConnBle, OobeProgressStates.AwcCmplt, OobeProgressStates.StartOws, OobeProgressStates.OwsCmplt, OobeProgressStates.Invite,
                    OobeProgressStates.Congrats);
                var printer = Printers.Printers.Single(p => p.ModelName == "IXVEVO Velvo Smart 4100");
                // WiFi is still set after a cancelled setup, as the cancel test shows, but it is
                // null once setup has finished.
                Assert.Null(printer.WiFi);
                Assert.Equal(("Harbor View", "127.0.0.3"), (printer.WifiSsid, printer.Network.IpAddress));
                Assert.Contains("IXVEVO Velvo Smart 4100", StandInPrintQueues.Names());
                Assert.Contains("label FirstPrint \"hp_smart.pdf\"", shown[1]);
                // The first print left exactly one job with a positive id.
                Assert.Single(printer.Jobs, j => j.JobId > 0);
                // The home page's printer picker now lists the printer at its new address.
                Assert.Contains("[*IXVEVO Velvo Smart 4100 [127.0.0.3]]", shown[2]);
            }
        }

        [Fact]
        public void AWrongPassphraseShowsTheErrorAndTheRightOneThenConnects()
        {
            using (new SavedState())
            {
                // Clicking OK closes the Wrong Password alert. The next "No" gives the same answer
                // as before the first passphrase, which brings the password field back.
                var shown = Screen.RunWaiting(null, HomeLoaded, "choose Printers " + SetupModePrinter, Shows<OobePrinterFoundViewController>(), "click Continue", "No",
                    "type Password wrong-passphrase", "click Continue", "OK", "No", "show", "type Password " + Password, "click Continue",
                    Shows<OobePrinterConnectedViewController>(), "show", "click Cancel", "Exit").Split("window ");

                Assert.Contains("alert [Critical] Wrong Password", shown[0]);
                Assert.Contains("password Password", shown[1]);
                Assert.Contains("label Network \"Harbor View\"", shown[2]);
                // The record shows one failed connection attempt, a new passphrase, and a second
                // attempt that completes.
                AssertInOrder(Helper.CumulativeStateString.ToString(), OobeProgressStates.AwcConnBle, OobeProgressStates.AwcFailWrongCred, OobeProgressStates.NetwPassword,
                    OobeProgressStates.AwcConnBle, OobeProgressStates.AwcCmplt);
                Assert.Equal("Harbor View", Printers.Printers.Single(p => p.ModelName == "IXVEVO Velvo Smart 4100").WifiSsid);
            }
        }

        [Fact]
        public void CancelAsksFirstAndLeavesTheSetupOnlyOnExit()
        {
            // On the first Cancel, clicking Continue keeps the wizard open. Only the second
            // Cancel, answered with Exit, leaves it.
            var shown = Screen.RunWaiting(null, HomeLoaded, "choose Printers " + SetupModePrinter, Shows<OobePrinterFoundViewController>(), "click Cancel", "Continue", "show",
                "click Cancel", "Exit", "show").Split("window ");

            Assert.Contains("alert [Warning] Exit printer setup?", shown[0]);
            Assert.Contains("label Printer \"IXVEVO Velvo Smart 4100\"", shown[1]);
            Assert.Contains("button AddPrinter", shown[2]);
            Assert.True(Helper.ExitOobeSetup);
            Assert.Equal(OobeProgressStates.CancelNoDevice, Helper.CurrentState);
            // After the setup is cancelled, the printer's WiFi is still set.
            Assert.NotNull(Printers.Printers.Single(p => p.ModelName == "IXVEVO Velvo Smart 4100").WiFi);
        }

        [Fact]
        public void APrinterOnUsbMovesToTheWifiNetworkAndReplacesItsUsbEntry()
        {
            using (new SavedState())
            {
                Screen.RunWaiting(() => Task.Run(async () =>
                    {
                        // The user unplugs the cable once the printer is on the Wi-Fi network.
                        var laser = Printers.Printers.Single(p => p.ModelName == UsbPrinter);
                        // Polls every 20 ms until the printer has joined a network, and only then
                        // clears Usb.
                        while (laser.WifiSsid == null)
                        {
                            await Task.Delay(20);
                        }
                        laser.Usb = null;
                    }),
                    HomeLoaded, "click Add Printer", Shows<OobePrinterFoundViewController>(), "click Select a different printer", Shows<OobeSelectDiscoveredPrinterViewController>(),
                    "select Printers 2", Shows<OobeDiscoveredPrinterFoundViewController>(), "click Continue", Shows<OobePrinterConnectedViewController>(), "click Continue",
                    Shows<UsbSoftLandingViewController>(), "click Continue", Shows<ForceUsbToNetworkViewController>(), "click WifiRadio", "click Continue", "No",
                    "type Password " + Password, "click Continue", Shows<OobeUnplugUsbCableViewController>(), "click Continue", Shows<OobeRemoveUsbInstanceViewController>(),
                    "click Continue", Shows<OobePrinterConnectedViewController>(), "click Cancel", "Exit");

                AssertInOrder(Helper.CumulativeStateString.ToString(), OobeProgressStates.DiscMultiple, OobeProgressStates.AwcCmplt, OobeProgressStates.ForceWifi,
                    OobeProgressStates.NetwPassword, OobeProgressStates.AwcConn, OobeProgressStates.AwcCmplt);
                var laser = Printers.Printers.Single(p => p.ModelName == UsbPrinter);
                Assert.Equal("Harbor View", laser.WifiSsid);
                // Exactly one app entry is left for the printer. It carries the network address
                // and is not USB connected, so the USB entry was replaced rather than added to.
                var entries = Printers.AppUserDevices.Where(d => d.ModelName == UsbPrinter).ToList();
                Assert.Single(entries);
                Assert.Equal(laser.Network.IpAddress, entries[0].IpAddress);
                Assert.False(entries[0].IsUsbConnected);
            }
        }

        [Fact]
        public async Task AUserOnboardingNavigationStartsTheWizardWhichRunsTheUsersSessionAndGoesHome()
        {
            // The session count is taken before the run, so Skip below leaves only the session
            // this run created.
            var sessions = StartedProgram.Server.Service<StandInServices.OwsService>().Sessions.Count;
            try
            {
                var shown = Screen.RunWaiting(() =>
                    {
                        ((LogonService)LogonServiceActive.Instance).SignInTestUser("Ada", "Lovelace", "ada@example.com");
                        // The navigation looks like a user onboarding launch for a fresh install,
                        // so the wizard runs the user's session instead of a printer setup.
                        var args = new OobeExtCommandEventArgs { LaunchFrom = OobeLaunchFrom.UserOnboardingLaunch.ToString(), onBoardingType = IXVEVO.OwsCommunication.OwsSetupOnboardingType.freshInstall };
                        AppDelegate.MainWindow.Home.RaiseNavigationCommandEvent(PageId.OobeInitialize, args);
                    },
                    () => Helper.CurrentState == OobeProgressStates.OwsUserCmplt, HomeLoaded, "show");

                Assert.Contains("button AddPrinter", shown);
                var session = StartedProgram.Server.Service<StandInServices.OwsService>().Sessions.Skip(sessions).Single();
                Assert.True(session.IsUserSession);
                AssertInOrder(Helper.CumulativeStateString.ToString(), OobeProgressStates.User, OobeProgressStates.OwsUserCmplt);
            }
            finally
            {
                // The onboarding setting lives in a different settings file, so it is deleted
                // rather than restored from a snapshot.
                await AppDelegate.AppSettings.DeleteAppSetting("HPSmartSettings.xml", "UserOnboardingCompleted");
            }
        }

        [Fact]
        public async Task TheUsbInstanceRemovalRefusesWhileTheOldQueueIsThereAndGoesOnOnceItIsGone()
        {
            using (new SavedState())
            {
                var titleBar = new MacShellTitleBar();
                PageId shownPage = PageId.None;
                // The helper navigates through this title bar, so the last page it asked for is
                // recorded here.
                titleBar.NavigationEvent += (sender, e) => shownPage = e.Page;
                var usb = Printers.AppUserDevices.OfType<SmartAppDeviceDataContract>().Single(d => d.ModelName == UsbPrinter);
                var networked = new SmartAppDeviceDataContract { ModelName = UsbPrinter, IpAddress = "127.0.0.9" };
                var helper = NewHelper(titleBar);
                helper.PreviousDevice = usb;
                helper.CurrentDevice = networked;
                var vm = new OobeRemoveUSBInstanceViewModel(Printers, AppDelegate.Logger);
                vm.FirstTimeInit(new OobeExtCommandEventArgs { OobeSetupHelper = helper });
                await vm.Initialize();
                // A print queue named after the USB entry is added, so removing the USB instance
                // must be refused.
                StandInPrintQueues.Add(usb.DisplayName);
                var laser = Printers.Printers.Single(p => p.ModelName == UsbPrinter);
                laser.Usb = null;

                vm.NextButtonHandler();
                // SpinUntil waits up to 10 seconds and returns false on timeout, which fails the
                // assertion.
                Assert.True(SpinWait.SpinUntil(() => vm.ShowRemoveUsbInstanceFailedDialog, TimeSpan.FromSeconds(10)));
                Assert.Contains(usb.DisplayName, vm.RemoveUSBInstancesErrorText);

                // Once the queue is deleted, pressing Next again lets the removal go through.
                StandInPrintQueues.Delete(usb.DisplayName);
                vm.NextButtonHandler();
                Assert.True(SpinWait.SpinUntil(() => shownPage == PageId.OobePrinterConnected, TimeSpan.FromSeconds(10)));
                Assert.False(vm.ShowRemoveUsbInstanceFailedDialog);
                Assert.Contains(networked, Printers.AppUserDevices);
                // The check is by reference, so it is this very USB object that must be gone from
                // the list.
                Assert.DoesNotContain(Printers.AppUserDevices, d => ReferenceEquals(d, usb));
            }
        }

        [Fact]
        public async Task TheWaitForPrinterPageGivesUpAfterItsTriesWhenNoNewPrinterComes()
        {
            var titleBar = new MacShellTitleBar();
            PageId shownPage = PageId.None;
            titleBar.NavigationEvent += (sender, e) => shownPage = e.Page;
            var helper = NewHelper(titleBar);
            // An Ethernet setup in the ConnDet state makes the page wait for a printer that was
            // not already discovered.
            helper.ConnectionTypeSelected = ConnectionType.Ethernet;
            helper.CurrentState = OobeProgressStates.ConnDet;
            // Every printer found now is recorded as already discovered, so no new printer can
            // turn up.
            helper.DiscoveredPrinters.AddRange(await helper.SetupUtils.DiscoverPrinters());
            var vm = new OobeWaitForPrinterViewModel(AppDelegate.Logger);
            vm.FirstTimeInit(new OobeExtCommandEventArgs { OobeSetupHelper = helper });

            // Initialize returns only after the page has given up and navigated.
            await vm.Initialize();

            Assert.Equal(PageId.OobeDiscoveredPrinterFound, shownPage);
            // Giving up clears the list of discovered printers.
            Assert.Empty(helper.DiscoveredPrinters);
            Assert.False(vm.WaitingForData);
        }

        [Fact]
        public async Task ThePrinterListFillsAgainAfterPrinterNotListedWasPressedDuringALoad()
        {
            var helper = NewHelper(new MacShellTitleBar());
            helper.DiscoveredPrinters.AddRange(await helper.SetupUtils.DiscoverPrinters());
            var vm = new OobeSelectDiscoveredPrinterViewModel(Printers, AppDelegate.Logger);
            vm.FirstTimeInit(new OobeExtCommandEventArgs { OobeSetupHelper = helper });

            // The load is started but not awaited, so the button is pressed while it is still
            // running.
            var loading = vm.Initialize();
            vm.PrinterNotListedButtonHandler();
            await loading;
            // The second Initialize must fill the list again, even though the first load was
            // interrupted by the button.
            await vm.Initialize();

            Assert.NotEmpty(vm.Devices);
        }

        private static OobeSetupHelper NewHelper(IShellTitleBar titleBar)
        {
            // A fresh helper built on the program's shared services, so the test does not touch
            // the running wizard's own helper.
            return new OobeSetupHelper(titleBar, Printers, AppDelegate.ConnectionHelper, new WifiAdapter(), new IXVEVO.SetupUtils.SetupUtils(Printers, AppDelegate.ConnectionHelper, AppDelegate.Logger),
                AppDelegate.Diagnostics, AppDelegate.FileSystem, AppDelegate.Logger);
        }

        /// <summary>
        /// Puts the user's printer list and the print queues back as they were.
        /// </summary>
        private class SavedState : IDisposable
        {
            /// <summary>
            /// Field initializers take the snapshot when SavedState is constructed. If no printer
            /// list file existed, nothing is written back.
            /// </summary>
            private readonly string _devices = File.Exists(Printers.DevicesFile) ? File.ReadAllText(Printers.DevicesFile) : null;
            private readonly string[] _queues = StandInPrintQueues.Names().ToArray();

            public void Dispose()
            {
                if (_devices != null)
                {
                    File.WriteAllText(Printers.DevicesFile, _devices);
                }
                // Only queues added since the snapshot are deleted. Queues removed during the test
                // are not added back.
                foreach (var queue in StandInPrintQueues.Names().Except(_queues))
                {
                    StandInPrintQueues.Delete(queue);
                }
            }
        }
    }
}
