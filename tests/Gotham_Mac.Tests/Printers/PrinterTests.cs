/*
 * Checks what the running program and its view models make of the printers that
 * StandInDeviceManager serves: the selection and device list surviving a fresh load, a picker
 * row's status and supplies, status texts, setup utilities, cookie consent, installed devices and
 * usage uploads. NetworkPrinter is the first app device at 127.0.0.1. The usage tests wait for the
 * shared UsageTracker to go idle, delete its settings file and turn the opt-in on. They count
 * PdsmqApi events before each run so that only new events are inspected, and they turn the opt-in
 * off again in finally.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using HPResourceInstance.Abstractions;
using IXVEVO.AppTracking.Abstractions;
using IXVEVO.CoreVm;
using IXVEVO.CoreVm.Converters;
using IXVEVO.Jarvis.DeviceSvcs;
using IXVEVO.Jarvis.DeviceSvcs.Definitions;
using IXVEVO.SmartAppVm;
using IXVEVO.UsageTracking;
using Xunit;

namespace Gotham_Mac.Tests.Printers
{
    /// <summary>
    /// The printers the started program found, and what the view models make of them.
    /// </summary>
    [Collection("Program")]
    public class PrinterTests
    {
        private static StandInDeviceManager Manager => (StandInDeviceManager)AppDelegate.DeviceManager;

        private static SmartAppDeviceDataContract NetworkPrinter => (SmartAppDeviceDataContract)AppDelegate.DeviceManager.AppUserDevices.First(d => d.IpAddress == "127.0.0.1");

        [Fact]
        public async Task TheStartSelectsADiscoveredPrinterAndKeepsTheList()
        {
            var selected = AppDelegate.DeviceManager.SelectedItem;
            Assert.NotNull(selected);
            Assert.Contains(selected, AppDelegate.DeviceManager.AppUserDevices);

            // A second manager loading the saved devices acts as a restart: it must find as many
            // devices and select the same serial number, typed as a smart app device.
            var restarted = new StandInDeviceManager(AppDelegate.Logger);
            await restarted.LoadApplicationDevicesAsync();
            Assert.Equal(AppDelegate.DeviceManager.AppUserDevices.Count, restarted.AppUserDevices.Count);
            Assert.Equal(selected.SerialNumber, restarted.SelectedItem.SerialNumber);
            Assert.IsType<SmartAppDeviceDataContract>(restarted.SelectedItem);
        }

        [Fact]
        public async Task PickerRowShowsThePrinterItsStatusTextAndSupplies()
        {
            // A picker row for the network printer, given a status source built over the manager;
            // Initialize must finish before the row's fields are read.
            var row = PickerDeviceVm.GetNewDevice(NetworkPrinter, AppDelegate.DeviceManager, new StandInDeviceStatus(Manager), AppDelegate.ConnectionHelper, logHelper: AppDelegate.Logger);
            await row.Initialize();

            Assert.Equal("127.0.0.1", row.AddressString);
            // The status text goes through the same converter the picker uses.
            Assert.Equal("A cartridge is low", new StatusToStringConverter().Convert(row.CompositeStatusVm, typeof(string), null));
            // Four supplies, with black at level 20 carrying a warning image and cyan carrying
            // none.
            Assert.Equal(4, row.SuppliesData.Count);
            Assert.True(row.SuppliesLowOrMissing);
            Assert.Equal(DeviceStatusIconEnum.Warning, row.DeviceStatusIconState);

            var black = row.SuppliesData.Single(s => s.SupplyLabelCode == "K");
            Assert.Equal(20, black.SupplyLevel);
            Assert.NotNull(black.WarningImage);
            Assert.Null(row.SuppliesData.Single(s => s.SupplyLabelCode == "C").WarningImage);
        }

        [Fact]
        public void StatusTextFollowsSupplyTypeAndAlertDetails()
        {
            var helper = new StatusHelper();

            // The same status reads differently depending on the supply type passed in.
            Assert.Equal("A cartridge is low (toner)", helper.GetString(StatusType.StatusReplaceCartridgeInIH, supplyType: "toner"));
            Assert.Equal("A cartridge is low (ink tank)", helper.GetString(StatusType.StatusReplaceCartridgeInIH, supplyType: "inkTank"));
            var frontDoor = new ProductAlertDetails { AlertDetailsDoorCoverLocationType = AlertDetailsDoorCoverLocationEnum.FrontDoor };
            // With front-door alert details the converter returns the front-door resource string,
            // which differs from the generic door-open text.
            var doorText = new StatusToStringConverter().Convert(new CompositeStatusVm { PrinterStatus = StatusType.StatusDoorOpen, AlertDetails = frontDoor }, typeof(string), null);
            Assert.Equal(ResourceModule.GetRegisteredInstance(ResourceModuleId.DeviceStatus).GetString("DeviceStatus_FrontDoorOpen"), doorText);
            Assert.NotEqual(helper.GetString(StatusType.StatusDoorOpen), doorText);
            // An unknown status gives empty text, and so does ready-or-not-associated while the
            // progress ring is shown.
            Assert.Equal(string.Empty, helper.GetString(StatusType.STATUS_UNKNOWN));
            Assert.Equal(string.Empty, new StatusToStringConverter().Convert(new CompositeStatusVm { PrinterStatus = StatusType.ReadyornotAssociated, ShowProgressRing = true }, typeof(string), null));
        }

        [Fact]
        public async Task SetupUtilsFindsThePrintersAndRejectsBadAddresses()
        {
            var setup = new IXVEVO.SetupUtils.SetupUtils(AppDelegate.DeviceManager, AppDelegate.ConnectionHelper, AppDelegate.Logger);

            // Discovery must find the network printer online and at least one USB printer.
            var found = await setup.DiscoverPrinters();
            Assert.Contains(found, p => p.IpAddress == "127.0.0.1" && p.IsOnline);
            Assert.Contains(found, p => p.IsUsbConnected);

            // Three IPv4 addresses are refused, while a 10.x address and an IPv6 address are
            // accepted.
            Assert.True(setup.IsInvalidIpAddress("169.254.10.2"));
            Assert.True(setup.IsInvalidIpAddress("192.168.223.1"));
            Assert.True(setup.IsInvalidIpAddress("230.1.1.1"));
            Assert.False(setup.IsInvalidIpAddress("10.0.0.8"));
            Assert.False(setup.IsInvalidIpAddress("2001:db8::8"));
            // The all-zero GUID is refused, while the network printer's uuid is accepted.
            Assert.True(setup.IsInvalidUuid(Guid.Empty.ToString()));
            Assert.False(setup.IsInvalidUuid(NetworkPrinter.Uuid));
        }

        [Fact]
        public void SetupUtilsTakesAWepKeyOfTenHexDigitsOrThirteenCharacters()
        {
            var setup = new IXVEVO.SetupUtils.SetupUtils(AppDelegate.DeviceManager, AppDelegate.ConnectionHelper, AppDelegate.Logger);
            // Network info whose encryption type is WEP; the remaining arguments are null,
            // defaults or 1.
            var wep = new IXVEVO.Jarvis.SysUtils.WifiNetworkInfo("Harbor View", null, default, 1, default, default, IXVEVO.Jarvis.Definitions.WifiEncryptionType.Wep);

            // Ten hex digits are accepted, ten characters that are not hex are refused, and
            // thirteen characters are accepted.
            Assert.True(setup.ValidateSecurityKey(wep, "0a1b2c3d4e"));
            Assert.False(setup.ValidateSecurityKey(wep, "harborview"));
            Assert.True(setup.ValidateSecurityKey(wep, "harbor-view-1"));
        }

        [Fact]
        public async Task CookieBannerConsentFollowsTheOptIn()
        {
            const string page = "https://127.0.0.1:8977/account/privacy";
            var cookies = AppDelegate.SystemUtilities.GetCookieMgr(AppDelegate.Logger);
            // Clears the cookies first so the consent read below comes from this run.
            cookies.ClearAllCookies(page);
            await AppDelegate.AppSettings.SaveAppSetting("HPSmartSettings.xml", "1.0", "AppUsageDataOptin", bool.TrueString);
            try
            {
                // With the opt-in on, the banner check writes the consent cookie with the groups
                // value asserted below and sets the alert-box-closed cookie.
                await Utilities.CheckAndUpdateCookieBanner(page, AppDelegate.SystemUtilities, AppDelegate.AppSettings, AppDelegate.Logger);
                var consent = cookies.GetCookies("https://127.0.0.1").Single(c => c.Name == "OptanonConsent");
                Assert.Equal("groups=1%3A1%2C2%3A1%2C4%3A0%2C3%3A0", consent.Value);
                Assert.Contains(cookies.GetCookies("https://127.0.0.1"), c => c.Name == "OptanonAlertBoxClosed");

                // While the banner is closed the consent is left as it is.
                await AppDelegate.AppSettings.SaveAppSetting("HPSmartSettings.xml", "1.0", "AppUsageDataOptin", bool.FalseString);
                // Now that the alert box is closed, turning the opt-in off leaves the consent
                // value unchanged.
                await Utilities.CheckAndUpdateCookieBanner(page, AppDelegate.SystemUtilities, AppDelegate.AppSettings, AppDelegate.Logger);
                Assert.Equal(consent.Value, cookies.GetCookies("https://127.0.0.1").Single(c => c.Name == "OptanonConsent").Value);
            }
            finally
            {
                await AppDelegate.AppSettings.DeleteAppSetting("HPSmartSettings.xml", "AppUsageDataOptin");
                cookies.ClearAllCookies(page);
            }
        }

        [Fact]
        public async Task InstalledPrintersAreListed()
        {
            // Every device returned is associated, and the network printer's serial is among them.
            var installed = await AssociatedProvider.GetInstalledDevicesAsync(AppDelegate.DeviceManager, AppDelegate.Logger);

            Assert.Contains(installed, d => d.SerialNumber == NetworkPrinter.SerialNumber);
            Assert.All(installed, d => Assert.True(d.IsAssociated));
        }

        [Fact]
        public async Task UsageDataOfAPrinterIsUploadedOnceInTwoDays()
        {
            var tracker = UsageTracker.Instance;
            // Waits up to 30 seconds for a tracker run started elsewhere to finish; the result of
            // SpinUntil is not checked.
            SpinWait.SpinUntil(() => !tracker.IsActive, TimeSpan.FromSeconds(30));
            // Deleting UsageSettings.xml drops the stored upload times, so the first run below
            // uploads.
            await AppDelegate.AppSettings.DeleteSettingsFile("UsageSettings.xml");
            await TrackerSingleton.SetUserOptInAsync(true);
            try
            {
                var events = tracker.PdsmqApi.Events.Count;
                // A fresh event the tracker signals when a run completes; each WaitOne fails the
                // test if 30 seconds pass without a signal.
                tracker.EventUsageTrackerCompleted = new AutoResetEvent(false);
                await tracker.Start(AppDelegate.DeviceManager, AppDelegate.ConnectionHelper, AppDelegate.AppSettings, "1.0", true);
                Assert.True(tracker.EventUsageTrackerCompleted.WaitOne(TimeSpan.FromSeconds(30)));

                var uploads = tracker.PdsmqApi.Events.Skip(events).Where(e => e.Name == "dev_detail_ledm").ToList();
                Assert.NotEmpty(uploads);
                // The upload time stored under the printer's uuid followed by LastUploadTime is
                // what keeps the second run from uploading.
                Assert.NotNull(await AppDelegate.AppSettings.GetAppSetting("UsageSettings.xml", NetworkPrinter.Uuid + "LastUploadTime"));

                // Uploaded just now: nothing is sent again before two days have passed.
                events = tracker.PdsmqApi.Events.Count;
                // Second run right after the first, waited on through the same event.
                await tracker.Start(AppDelegate.DeviceManager, AppDelegate.ConnectionHelper, AppDelegate.AppSettings, "1.0", true);
                Assert.True(tracker.EventUsageTrackerCompleted.WaitOne(TimeSpan.FromSeconds(30)));
                Assert.DoesNotContain(tracker.PdsmqApi.Events.Skip(events), e => e.Name == "dev_detail_ledm");
            }
            finally
            {
                await TrackerSingleton.SetUserOptInAsync(false);
            }
        }

        [Fact]
        public async Task UsageDataOfAUsbPrinterOptedOutIsNotUploaded()
        {
            var tracker = UsageTracker.Instance;
            SpinWait.SpinUntil(() => !tracker.IsActive, TimeSpan.FromSeconds(30));
            await AppDelegate.AppSettings.DeleteSettingsFile("UsageSettings.xml");
            await TrackerSingleton.SetUserOptInAsync(true);
            // The USB printer, found by serial number, is marked opted out; finally sets its
            // consent back to None.
            var usb = Manager.Printers.Single(p => p.SerialNumber == "VNB3K04512");
            usb.UsageDataConsent = UserConsentEnum.OptedOut;
            try
            {
                var events = tracker.PdsmqApi.Events.Count;
                tracker.EventUsageTrackerCompleted = new AutoResetEvent(false);
                await tracker.Start(AppDelegate.DeviceManager, AppDelegate.ConnectionHelper, AppDelegate.AppSettings, "1.0");
                Assert.True(tracker.EventUsageTrackerCompleted.WaitOne(TimeSpan.FromSeconds(30)));

                // Only events carrying the USB printer's uuid are ruled out; other printers may
                // still upload.
                Assert.DoesNotContain(tracker.PdsmqApi.Events.Skip(events), e => e.Name == "dev_detail_ledm" && e.Fields["dev_uuid"] == usb.Uuid);
            }
            finally
            {
                usb.UsageDataConsent = UserConsentEnum.None;
                await TrackerSingleton.SetUserOptInAsync(false);
            }
        }
    }
}
