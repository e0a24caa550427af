/*
 * Tests that drive the printer settings pages through Screen.Run scripts. They check both the
 * printed windows and the settings the device manager's printers end up holding. Printer finds a
 * printer by serial number so its stored settings can be read or reset. The program, its chosen
 * printer and its app settings are shared across the Program collection, so each test that changes
 * them restores them in a finally block.
 */
using System.Linq;
using System.Threading.Tasks;
using AppKit;
using IXVEVO.Jarvis.Auth;
using IXVEVO.Jarvis.DeviceSvcs;
using IXVEVO.Jarvis.DeviceSvcs.StandIn;
using StandInServices;
using Xunit;

namespace Gotham_Mac.Tests.Settings
{
    /// <summary>
    /// The printer settings as a user drives them: the side menu of the PrinterSettings tile, the
    /// printer information and its preferences with the administrator sign-in, registration, network
    /// information and supply status.
    /// </summary>
    [Collection("Program")]
    public class PrinterSettingsTests
    {
        /// <summary>
        /// Entries exactly as the Printers chooser lists them. The third one is shown offline.
        /// </summary>
        private const string NetworkPrinter = "IXVEVO Velvo Works 900 [127.0.0.1]";
        private const string UsbPrinter = "IXVEVO LaserVelvo 110 [usb://IXVEVO/LaserVelvo%20110?serial=VNB3K04512]";
        private const string OfflinePrinter = "Velvito Calmelix Jet 2600 [127.0.0.2]";
        /// <summary>
        /// The app settings file that holds the opt-in keys these tests set and delete.
        /// </summary>
        private const string Settings = "HPSmartSettings.xml";

        /// <summary>
        /// Single throws unless exactly one printer has the serial, and the cast fails for any
        /// other device manager.
        /// </summary>
        private static StandInPrinter Printer(string serialNumber) => ((StandInDeviceManager)AppDelegate.DeviceManager).Printers.Single(p => p.SerialNumber == serialNumber);

        [Fact]
        public void TheSideMenuListsThePrinterPagesAndGreysThoseThatNeedThePrinterWhileItIsOffline()
        {
            try
            {
                // The first "show" is for the online printer and the second for the offline one,
                // so they land in shown[1] and shown[2].
                var shown = Screen.Run("click PrinterSettings", "show", "click Home", "choose Printers " + OfflinePrinter, "click PrinterSettings", "show").Split("window ");

                // All four pages are listed, none selected ("( )"), in this order under
                // Information.
                Assert.Contains("label \"Information\"\n      radio PrinterInformation \"( ) Printer Information\"\n      radio NetworkInformation \"( ) Network Information\"\n      radio SupplyDetail \"( ) Supply Status\"\n      radio RegistrationProgress \"( ) Register Printer\"\n", shown[1]);
                Assert.Contains("radio NetworkInformation \"( ) Network Information\" (disabled)", shown[2]);
                // Supply Status stays enabled while offline: its line ends without "(disabled)".
                Assert.Contains("radio SupplyDetail \"( ) Supply Status\"\n", shown[2]);
            }
            finally
            {
                Screen.Run("click Home", "choose Printers " + NetworkPrinter);
            }
        }

        [Fact]
        public void PrinterInformationShowsThePrinterAndItsCloudAddressForTheUserWhoClaimedIt()
        {
            // The action runs before the steps and signs in a test user, whose claim on the
            // printer makes its cloud email appear.
            var shown = Screen.Run(() => ((LogonService)LogonServiceActive.Instance).SignInTestUser("Ann", "Smith", "ann.smith@example.com"),
                "click PrinterSettings", "click PrinterInformation", "show");

            // "(o)" marks the selected radio and "*" marks the chosen popup entry.
            Assert.Contains("radio PrinterInformation \"(o) Printer Information\"", shown);
            Assert.Contains("Status A cartridge is low", shown);
            Assert.Contains("Printer Email velvo900-7e2a11@print.example", shown);
            Assert.Contains("IP Address 127.0.0.1", shown);
            Assert.Contains("Host Name velvo900.local", shown);
            Assert.Contains("MAC Address 0C-8D-DF-7E-2A-11", shown);
            Assert.Contains("Serial Number TH9A1B2C3D", shown);
            Assert.Contains("Firmware Version VW900_2405A", shown);
            Assert.Contains("popup RegionPopupId \"[*United States] [Canada]", shown);
        }

        [Fact]
        public void APreferenceSavedIsKeptByThePrinterAndOneCancelledIsNot()
        {
            // Language is saved, then an auto-off change is cancelled; reopening the page shows
            // what the printer kept.
            var shown = Screen.Run("click PrinterSettings", "click PrinterInformation", "choose LanguagePopupId Deutsch", "Save",
                "choose AutoOffPopupId 30 minutes", "Cancel", "click Home", "click PrinterSettings", "click PrinterInformation", "show");

            Assert.Contains("popup LanguagePopupId \"[English] [*Deutsch] [français] [español]\"\n", shown);
            Assert.Contains("popup AutoOffPopupId \"[15 minutes] [30 minutes] [60 minutes] [*120 minutes]", shown);
            // The printer stores the language as a short code, not the name shown in the popup.
            Assert.Equal("de", Printer("TH9A1B2C3D").Settings.Language);
            Assert.Equal(120, Printer("TH9A1B2C3D").Settings.AutoOffMinutes);
        }

        [Fact]
        public void ACancelledChangeIsNotSentWithTheNextSave()
        {
            try
            {
                // The region change is cancelled before the auto-off change is saved, so only
                // auto-off should reach the printer.
                Screen.Run("click PrinterSettings", "click PrinterInformation", "choose RegionPopupId Canada", "Cancel",
                    "choose AutoOffPopupId 30 minutes", "Save");

                Assert.Equal("US", Printer("TH9A1B2C3D").Settings.CountryRegion);
                Assert.Equal(30, Printer("TH9A1B2C3D").Settings.AutoOffMinutes);
            }
            finally
            {
                // Puts back the auto-off value that the other tests expect.
                Printer("TH9A1B2C3D").Settings.AutoOffMinutes = 120;
            }
        }

        [Fact]
        public void APrinterWithAnAdministratorPasswordTakesTheChangeOnlyWithIt()
        {
            try
            {
                // Split at window titles, so shown[0] holds every sheet printed before the first
                // titled window.
                var shown = Screen.Run("choose Printers " + UsbPrinter, "click PrinterSettings", "click PrinterInformation",
                    "choose LanguagePopupId español", "Save", "show", "type PasswordEntry wrong", "click OK", "show", "type PasswordEntry velvo110", "click OK",
                    "click Home", "click PrinterSettings", "click PrinterInformation", "choose AutoOffPopupId 60 minutes", "Save", "click Cancel", "show").Split("window \"");

                // The password sheet appears twice: on Save, and again after the wrong password.
                Assert.Equal(2, shown[0].Split("sheet over").Length - 1);
                Assert.Contains("field TitleView \"IXVEVO LaserVelvo 110\"", shown[0]);
                Assert.Contains("field UserEntry \"admin\"", shown[0]);
                // Cancelling the password sheet leaves auto-off at 30; this printer offers only 30
                // and 60.
                Assert.Contains("popup AutoOffPopupId \"[*30 minutes] [60 minutes]\"", shown[1]);
                Assert.Equal("es", Printer("VNB3K04512").Settings.Language);
                Assert.Equal(30, Printer("VNB3K04512").Settings.AutoOffMinutes);
            }
            finally
            {
                Screen.Run("click Home", "choose Printers " + NetworkPrinter);
            }
        }

        [Fact]
        public async Task RegistrationSendsThePrinterDetailsOnlyWithThePrivacyOptIn()
        {
            try
            {
                // Without the opt-in, the link opens the registration site with no printer
                // details.
                Screen.Run("click PrinterSettings", "click PrinterInformation", "click RegisterHyperLink", "click Cancel");
                Assert.Equal("http://register.vendor.example", NSWorkspace.SharedWorkspace.OpenedUrls.Last());

                await AppDelegate.AppSettings.SaveAppSetting(Settings, "1.0", "PIIDataTransmissionOptin", bool.TrueString);
                Screen.Run("click PrinterSettings", "click PrinterInformation", "click RegisterHyperLink", "click Cancel");
                // With the opt-in, the link carries the model, product name and serial as query
                // parameters.
                Assert.Equal("https://register.vendor.example/servlet/WebReg.servlets.ProdReg1Servlet?application=9650&modelID=V1X23A&PRODUCT_NAME=IXVEVO%20Velvo%20Works%20900&PROD_SERIAL_ID=TH9A1B2C3D",
                    NSWorkspace.SharedWorkspace.OpenedUrls.Last());
            }
            finally
            {
                await AppDelegate.AppSettings.DeleteAppSetting(Settings, "PIIDataTransmissionOptin");
            }
        }

        [Fact]
        public void NetworkInformationShowsHowThePrinterIsConnected()
        {
            var network = Screen.Run("click PrinterSettings", "click NetworkInformation", "show");
            // The labels must appear in exactly this order and with this indentation.
            Assert.Contains("label WifiNetworkStatus \"Connected\"\n        label WifiNetworkName \"Office-Net\"\n        label WifiOnOff \"On\"\n        label EthernetNetworkStatus \"Not connected\"\n        label WifiDirectOnOff \"On\"\n        label IpAddress \"127.0.0.1\"\n        label HostName \"velvo900.local\"\n        label MacAddress \"0C-8D-DF-7E-2A-11\"\n        label BonjourName \"IXVEVO Velvo Works 900 [7E2A11]\"", network);

            try
            {
                var usb = Screen.Run("choose Printers " + UsbPrinter, "click PrinterSettings", "click NetworkInformation", "show");
                // The USB printer reports Ethernet as not supported and its USB link as connected.
                Assert.Contains("label WifiNetworkStatus \"Not connected\"\n        label EthernetNetworkStatus \"Not supported\"\n        label USBStatus \"Connected\"\n        label WifiDirectOnOff \"Off\"\n", usb);
            }
            finally
            {
                Screen.Run("click Home", "choose Printers " + NetworkPrinter);
            }
        }

        [Fact]
        public async Task SupplyStatusShowsALowSupplyAndWithConsentTheReplenishmentSettingsOfAnEnrolledPrinter()
        {
            // Removes any earlier consent so the first checks run without it.
            await AppDelegate.AppSettings.DeleteAppSetting(Settings, "VirtualAlertsPromoOptin");
            var low = Screen.Run("click PrinterSettings", "click SupplyDetail", "show");
            // The black cartridge at 12% is flagged at its low threshold.
            Assert.Contains("1  Black Ink Cartridge [K] 12% consumableAtLowThreshold\n", low);
            Assert.Contains("2  Cyan Ink Cartridge [C] 64% ", low);
            // The USB printer stays selected after this line, so the checks below are made against
            // it.
            Assert.DoesNotContain("AutoReplenishSettings", Screen.Run("choose Printers " + UsbPrinter, "click PrinterSettings", "click SupplyDetail", "show"));
            try
            {
                await AppDelegate.AppSettings.SaveAppSetting(Settings, "1.0", "VirtualAlertsPromoOptin", bool.TrueString);
                // With consent, the Manage Supplies button appears; clicking it opens a management
                // page ending in the printer's serial.
                var shown = Screen.Run("click PrinterSettings", "click SupplyDetail", "show", "click AutoReplenishSettings");

                Assert.Contains("button AutoReplenishSettings \"Manage Supplies\"", shown);
                Assert.Equal("http://127.0.0.1:8977/ars/manage/VNB3K04512", NSWorkspace.SharedWorkspace.OpenedUrls.Last());
                // The last request recorded by the replenishment service names the printer by make
                // and model.
                var request = StartedProgram.Server.Service<AutoReplenishmentStandInService>().Requests.Last();
                Assert.Equal("IXVEVO LaserVelvo 110", (string)request["printer"]["printerMakeAndModel"]);
            }
            finally
            {
                await AppDelegate.AppSettings.DeleteAppSetting(Settings, "VirtualAlertsPromoOptin");
                // Removes the consent and puts back the network printer for later tests.
                Screen.Run("click Home", "choose Printers " + NetworkPrinter);
            }
        }
    }
}
