using System;
using System.Collections.Generic;
using System.Linq;
using Gotham_Common;
using IXVEVO.ExtensionViewModels.CommonUi;
using IXVEVO.Jarvis.DeviceSvcs;
using IXVEVO.Jarvis.DeviceSvcs.Definitions;
using IXVEVO.Jarvis.DeviceSvcs.StandIn;
using Xunit;

namespace Gotham_Mac.Tests.Maintenance
{
    /// <summary>
    /// Print Quality Tools driven as a user drives them: aligning the print heads (automatically,
    /// through a scanned page, by patterns picked), cleaning them level by level, and the printers
    /// the tools refuse. The page is opened from the printer-settings side menu.
    /// </summary>
    [Collection("Program")]
    public class PrintQualityToolsTests
    {
        private const string NetworkPrinter = "TH9A1B2C3D";
        private const string OfflinePrinter = "VC26B00913";
        private const string RemotePrinter = "TH86P0R4E7";

        private static StandInPrinter Printer(string serialNumber) => ((StandInDeviceManager)AppDelegate.DeviceManager).Printers.Single(p => p.SerialNumber == serialNumber);

        /// <summary>
        /// Runs the lines on the page for the printer, set up first; gives what the screen showed and
        /// what the printer did meanwhile.
        /// </summary>
        private static (string Shown, List<string> Done) Run(string serialNumber, Action<StandInPrinter> setUp, params string[] lines)
        {
            // The count is taken after setUp runs, so entries from earlier tests or from the
            // set-up itself are not returned.
            var logged = 0;
            var shown = Screen.Run(() =>
            {
                var printer = Printer(serialNumber);
                setUp?.Invoke(printer);
                logged = printer.EventLog.Count;
                // The app's device entry with the same serial number becomes the selected printer
                // for the pages that follow.
                AppDelegate.DeviceManager.SelectedItem = AppDelegate.DeviceManager.AppUserDevices.Single(d => d.SerialNumber == serialNumber);
                ((BaseViewController)AppDelegate.MainWindow.CurrentPage).RaiseNavigationCommandEvent(PageId.HomePage);
            }, new[] { "click PrinterSettings", "click ProductMaintenance" }.Concat(lines).ToArray());
            // Everything up to and including the first space is removed, so an entry "x printed
            // Cleaning" gives "printed Cleaning". An entry with no space is kept whole, because
            // IndexOf gives -1 and adding 1 gives 0.
            return (shown, Printer(serialNumber).EventLog.Skip(logged).Select(e => e.Substring(e.IndexOf(' ') + 1)).ToList());
        }

        [Fact]
        public void AutomaticAlignmentRunsToTheEnd()
        {
            // The first "show" proves the page is open. The last one shows the page again after
            // the completion alert is closed.
            var (shown, done) = Run(NetworkPrinter, null, "show", "click Align", "Close", "show");

            Assert.Contains("button Align \"Align Printheads\"", shown);
            // Splitting at the completion alert must leave exactly one piece after it, so the
            // alert appears once.
            Assert.Single(shown.Split("alert [Informational] Alignment Complete").Skip(1));
            Assert.Equal(new[] { "printed alignment page", "read the alignment page, aligned the print heads" }, done);
            // Once alignment ends, the printer's calibration state is back to idle.
            Assert.Equal(PenCalibrationState.IDLE, Printer(NetworkPrinter).CalibrationState);
        }

        [Fact]
        public void SemiAutomaticAlignmentPrintsThePageThenScansIt()
        {
            // In semi-automatic mode, alignment takes two alerts, one to print and one to scan.
            var (shown, done) = Run(NetworkPrinter, p => p.PenAlignmentMode = PenAlignmentMode.SemiAuto,
                "click Align", "Print Alignment Page", "Scan Alignment Page", "Close");

            // Piece 0 is the text before the first alert, so steps[1] through steps[3] are the
            // alerts in order.
            var steps = shown.Split("alert ");
            Assert.Contains("Step 1 of 2", steps[1]);
            Assert.Contains("Step 2 of 2", steps[2]);
            Assert.Contains("Alignment Complete", steps[3]);
            Assert.Equal(new[] { "printed alignment page", "scanned the alignment page, aligned the print heads" }, done);
        }

        [Fact]
        public void ScanningBeforeThePageIsPrintedFailsAndCancelEnds()
        {
            // "Next" moves past the print step without printing, so the scan that follows has no
            // page to read.
            var (shown, done) = Run(NetworkPrinter, p => p.PenAlignmentMode = PenAlignmentMode.SemiAuto,
                "click Align", "Next", "Scan Alignment Page", "Cancel", "show");

            Assert.Contains("Fix the problem, then click Retry.\n  buttons: [Retry] [Cancel]", shown);
            // After Cancel, the last window shown is the tools page again.
            Assert.Contains("button Align", shown.Split("window ").Last());
            Assert.Empty(done);
        }

        [Fact]
        public void TheActionCentersAlignOpensTheToolsWhereAManualAlignmentSendsThePatternsPicked()
        {
            // This test signs in and picks a printer by its picker entry, then reaches the tools
            // through the first Action Center alert. The first Done, with rows A and C picked but
            // row B not, is refused. Row B is then picked and Done is clicked again.
            var shown = Screen.Run("click Sign in", "ann.smith@example.com", "choose Printers IXVEVO Velvo Pro 8600 [127.0.0.4]", "click PrinterSettings", "click ActionCenter",
                "select Alerts 1", "click idAlignCartridges", "show", "click Align", "show", "choose RowA A3", "choose RowC C5", "click Done", "Close", "choose RowB B2",
                "click Done", "Close", "click Sign out").Split("window ");

            Assert.Contains("toolbar: [Back] [Home] [Print Quality Tools]", shown[1]);
            // Row B is still unpicked when the first Done is refused.
            Assert.Contains("popup RowB \"[*-] [B1] [B2] [B3] [B4] [B5]\"", shown[2]);
            Assert.Contains("Select a pattern for each row.", shown[2]);
            // The whole event log is compared, not just what Run would skip to, so this printer's
            // log must hold only these two entries.
            Assert.Equal(new[] { "printed manual alignment page", "aligned the print heads to patterns A3 B2 C5" },
                Printer(RemotePrinter).EventLog.Select(e => e.Substring(e.IndexOf(' ') + 1)));
        }

        [Fact]
        public void CleaningRunsTheFirstLevelThenTheSecond()
        {
            // Each level's completion alert leads on, first to the second-level clean and then to
            // Done.
            var (shown, done) = Run(NetworkPrinter, null, "click Clean", "Second-Level Clean", "Done", "show");

            var levels = shown.Split("alert ");
            Assert.Contains("First-Level Cleaning Complete", levels[1]);
            Assert.Contains("Second-Level Cleaning Complete", levels[2]);
            // Each level prints its cleaning page and then a verification page.
            Assert.Equal(new[] { "printed Cleaning", "printed CleaningVerificationPage", "printed PenCleaning", "printed CleaningVerificationPage" }, done);
        }

        [Fact]
        public void APrinterWithAnErrorShowsItAndAlignsNothing()
        {
            // The open-door alert is marked as an error, so the tools must stop before aligning
            // anything.
            var (shown, done) = Run(NetworkPrinter, p => p.Alerts.Add(new StandInAlert { Status = StatusType.StatusDoorOpen, IsError = true }),
                "click Align", "Cancel", "show");

            Assert.Contains("alert [Critical] A door is open", shown);
            Assert.Empty(done);
            // No job reached the printer at all, not even an alignment page.
            Assert.Empty(Printer(NetworkPrinter).Jobs);
        }

        [Fact]
        public void AnOfflinePrinterIsRefusedBeforeAnythingRuns()
        {
            // The offline printer is refused as the tools page opens, so the script needs only to
            // close the alert.
            var (offline, _) = Run(OfflinePrinter, null, "Close", "show");

            Assert.Contains("alert [Critical] The printer is offline", offline);
            // Closing the alert leaves the user on the side menu.
            Assert.Contains("view SideMenu", offline.Split("window ").Last());

            // The network printer is still selected from earlier runs. Here it goes offline once
            // the tools page is open, so the refusal comes at Align instead.
            var turnedOff = Screen.Run(() =>
            {
                ((BaseViewController)AppDelegate.MainWindow.CurrentPage).RaiseNavigationCommandEvent(PageId.ProductMaintenance);
                Printer(NetworkPrinter).Online = false;
            }, "show", "click Align", "Close");
            Assert.Contains("button Align", turnedOff);
            Assert.Contains("alert [Critical] The printer is offline", turnedOff);
            // No job was sent after the refusal.
            Assert.Empty(Printer(NetworkPrinter).Jobs);
        }
    }
}
