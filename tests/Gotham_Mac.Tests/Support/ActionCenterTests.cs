/*
 * Drives the Action Center, reached through printer settings, for printers picked in the Printers
 * chooser. It checks the shown alerts and the printer's own record of answers, and it also builds
 * an ActionCenterViewModel directly to test reloads. The chosen printer stays selected into later
 * runs, and deleted or acknowledged alerts are kept in per-model folders in local storage. That is
 * why finally blocks switch back to the network printer and call ForgetAlerts.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using IXVEVO.ActionCenterVm.DataStructures;
using IXVEVO.CoreVm;
using IXVEVO.ExtensionsVm.ActionCenter;
using IXVEVO.ExtensionsVm.ActionCenter.Ui;
using IXVEVO.ExtensionViewModels.CommonUi;
using IXVEVO.Jarvis.DeviceSvcs;
using Xunit;

namespace Gotham_Mac.Tests.Support
{
    /// <summary>
    /// The Action Center of the selected printer: its alerts, kept per printer, acknowledged to the
    /// printer, and Diagnose and Fix for an offline printer.
    /// </summary>
    [Collection("Program")]
    public class ActionCenterTests
    {
        /// <summary>
        /// These are the entries as the Printers chooser lists them: the model, then its address in
        /// brackets.
        /// </summary>
        internal const string NetworkPrinter = "IXVEVO Velvo Works 900 [127.0.0.1]";
        internal const string UsbPrinter = "IXVEVO LaserVelvo 110 [usb://IXVEVO/LaserVelvo%20110?serial=VNB3K04512]";
        internal const string OfflinePrinter = "Velvito Calmelix Jet 2600 [127.0.0.2]";

        [Fact]
        public void AlertsOfAPrinterLowOnInkAndOfOneWithAJam()
        {
            try
            {
                // Element 1 is the list, and element 2 is the detail of the first alert once it is
                // selected.
                var lowInk = Screen.Run("click PrinterSettings", "click ActionCenter", "show", "select Alerts 1", "show").Split("window ");
                Assert.Contains("1* * A cartridge is low (Black)", lowInk[1]);
                Assert.Contains("button idShopForSupplies \"Shop for supplies\"", lowInk[1]);
                Assert.Contains("1* A cartridge is low (Black)", lowInk[2]);
                Assert.Contains("You do not need to replace a cartridge", lowInk[2]);

                // Choosing a printer is a run of its own; the choice carries into the next run.
                Screen.Run("choose Printers " + UsbPrinter);
                var jam = Screen.Run("click PrinterSettings", "click ActionCenter", "show");
                Assert.Contains("label State \"Paper is jammed in the printer\"", jam);
                Assert.Contains("1* * Paper is jammed in the printer\n", jam);
            }
            finally
            {
                Screen.Run("choose Printers " + NetworkPrinter);
                ForgetAlerts();
            }
        }

        [Fact]
        public void ADeletedAlertStaysDeletedAfterARestart()
        {
            try
            {
                Assert.Contains("label NoAlerts", Screen.Run("click PrinterSettings", "click ActionCenter", "select Alerts 1", "click idDelete", "show"));

                // After a restart the printer still reports the low cartridge, but the list stays
                // empty because the deletion was saved in local storage.
                var again = Screen.Run("click PrinterSettings", "click ActionCenter", "show");
                Assert.Contains("label State \"A cartridge is low\"", again);
                Assert.Contains("label NoAlerts", again);
            }
            finally
            {
                ForgetAlerts();
            }
        }

        [Fact]
        public void AcknowledgedAlertsGoFromThePrinterAndTheList()
        {
            try
            {
                Assert.Contains("label NoAlerts", Screen.Run("click PrinterSettings", "click ActionCenter", "select Alerts 1", "click idOK", "show"));
                var inkPrinter = Printer("IXVEVO Velvo Works 900");
                // Acknowledging clears the alert on the printer and the supply's pending action,
                // not only the row.
                Assert.Empty(inkPrinter.Alerts);
                Assert.Null(inkPrinter.Supplies[0].PendingActionData);

                Screen.Run("choose Printers " + UsbPrinter);
                Assert.Contains("label NoAlerts", Screen.Run("click PrinterSettings", "click ActionCenter", "select Alerts 1", "click idOK", "show"));
                // For the USB printer, the answer shows up as the last entry in its event log.
                Assert.EndsWith("PaperJam answered Ok", Printer("IXVEVO LaserVelvo 110").EventLog.Last());
            }
            finally
            {
                Screen.Run("choose Printers " + NetworkPrinter);
                ForgetAlerts();
            }
        }

        [Fact]
        public async Task AReloadKeepsTheSelectedAlertHighlightedAndAHelpLinkNeedsNoPrinter()
        {
            try
            {
                Screen.Run("click PrinterSettings", "click ActionCenter");
                // The view model is built with the program's own services, so the two
                // LoadAlertData calls reload the same alerts the page shows.
                var vm = new ActionCenterViewModel(AppDelegate.DeviceManager, new StandInDeviceStatus((StandInDeviceManager)AppDelegate.DeviceManager),
                    AppDelegate.ConnectionHelper, AppDelegate.FileSystem, AppDelegate.SystemUtilities.SystemInfo, AppDelegate.AppSettings, null);
                vm.CurrentDevice = (SmartAppDeviceDataContract)AppDelegate.DeviceManager.SelectedItem;
                await vm.LoadAlertData();
                await vm.LoadAlertData();

                // After the second load, the first item must still carry the ShowAsSelected bit.
                Assert.Equal((uint)ActionViewRec.UserViewUpdatesEnum.ShowAsSelected, vm.ActionCenterList[0].DisplayFlags & (uint)ActionViewRec.UserViewUpdatesEnum.ShowAsSelected);
                // No printer is passed, yet the help link is still built and carries the alert's
                // IORef as its StringID.
                var url = await OnlineHelpHelper.GetBitTriggerURL(null, AppDelegate.SystemUtilities.SystemInfo, AppDelegate.AppSettings, vm.ActionCenterList[0].IORef);
                Assert.Contains("StringID=" + vm.ActionCenterList[0].IORef, url);
            }
            finally
            {
                ForgetAlerts();
            }
        }

        [Fact]
        public void AnOfflinePrinterIsDiagnosed()
        {
            try
            {
                Screen.Run("choose Printers " + OfflinePrinter);
                var shown = Screen.Run("click PrinterSettings", "click ActionCenter", "click Diagnose and Fix", "show");

                // The queue name is the model name with spaces turned into underscores.
                Assert.Contains("label Queue \"Print queue: Velvito_Calmelix_Jet_2600\"", shown);
                Assert.Contains("progress Progress \"100/100\"", shown);
                Assert.Contains("PrinterOffline: ProblemFound - PrinterStateOffline", shown);
                Assert.Contains("PrintSpooler: NoProblemFound", shown);
                Assert.Contains("button \"Support forum\"", shown);
            }
            finally
            {
                Screen.Run("choose Printers " + NetworkPrinter);
            }
        }

        private static IXVEVO.Jarvis.DeviceSvcs.StandIn.StandInPrinter Printer(string model)
        {
            // Single throws if no printer, or more than one, has this model name.
            return ((StandInDeviceManager)AppDelegate.DeviceManager).Printers.Single(p => p.ModelName == model);
        }

        private static void ForgetAlerts()
        {
            // These are the two models whose alerts the tests touch; each keeps its alert state in
            // a folder named after the model.
            foreach (var model in new[] { "IXVEVO Velvo Works 900", "IXVEVO LaserVelvo 110" })
            {
                var folder = Path.Combine(AppDelegate.FileSystem.GetLocalStorageFolderPath(), model);
                // The folder may not exist if the test stored nothing, so it is checked before
                // deleting.
                if (Directory.Exists(folder))
                {
                    Directory.Delete(folder, true);
                }
            }
        }
    }
}
