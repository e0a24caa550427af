/*
 * Drives the main window through Screen.Run text commands (choose, click, select, show) and reads
 * back the printed window. It checks the home tiles for the chosen printer, the page a tile opens,
 * hiding a tile in Personalize, a printer chosen by a launch argument, sign-in and sheet dialogs.
 * Every test shares one program, so tests that change the chosen printer or the saved tiles put
 * them back, in a finally block or at the end.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Gotham_Libraries;
using IXVEVO.ExtensionViewModels.CommonUi;
using IXVEVO.Jarvis.Auth;
using Xunit;

namespace Gotham_Mac.Tests.Window
{
    /// <summary>
    /// The program's window driven as a user drives it: the home page, its tiles and pages, the
    /// printer picker, Personalize, the launch argument, sign-in and a dialog.
    /// </summary>
    [Collection("Program")]
    public class MainWindowTests
    {
        /// <summary>
        /// Names as listed in the Printers picker; NetworkPrinter is the one other tests expect to
        /// be chosen.
        /// </summary>
        private const string NetworkPrinter = "IXVEVO Velvo Works 900 [127.0.0.1]";
        private const string OfflinePrinter = "Velvito Calmelix Jet 2600 [127.0.0.2]";

        [Fact]
        public void HomeListsTheTilesOfTheSelectedPrinterAndATileOpensItsPage()
        {
            // Splitting on "window " gives the text before the first show, then home, the
            // Shortcuts page and home again after Back.
            var shown = Screen.Run("choose Printers " + NetworkPrinter, "show", "click Shortcuts", "show", "click Back", "show").Split("window ");

            Assert.Contains("label Status \"A cartridge is low\"", shown[1]);
            Assert.Contains("button PrinterSettings \"Printer Information\"", shown[1]);
            // The trailing newline makes sure no state suffix such as "(disabled)" follows the
            // tile.
            Assert.Contains("button SmartTasks \"Smart Tasks\"\n", shown[1]);
            Assert.Contains("toolbar: [Back] [Home] [Shortcuts]", shown[2]);
            Assert.DoesNotContain("button SmartTasks", shown[2]);
            Assert.Contains("button Shortcuts \"Shortcuts\"", shown[3]);
        }

        [Fact]
        public void AnotherPrinterChangesTheHomePageAndStaysChosen()
        {
            try
            {
                var chosen = Screen.Run("choose Printers " + OfflinePrinter, "show");
                Assert.Contains("label Status \"The printer is offline\"", chosen);
                // With the offline printer chosen, PrinterSettings is greyed and SmartTasks
                // disabled.
                Assert.Contains("button PrinterSettings \"Printer Information\" (greyed)", chosen);
                Assert.Contains("button SmartTasks \"Smart Tasks\" (disabled)", chosen);

                // The asterisk marks the chosen printer; a separate run still shows it, so the
                // choice persists.
                Assert.Contains($"[*{OfflinePrinter}]", Screen.Run("show"));
            }
            finally
            {
                // Choosing the network printer again leaves the shared program on it even if an
                // assertion fails.
                Screen.Run("choose Printers " + NetworkPrinter);
            }
        }

        [Fact]
        public async void PersonalizeHidesATileAndHomeDropsIt()
        {
            try
            {
                // Row 3 is Fax; "Show or hide" unchecks it, shown as "3* [ ]", and Save removes
                // its button from home while CloudQueue stays.
                var shown = Screen.Run("click Personalize", "select Tiles 3", "click Show or hide", "show", "click Save", "show").Split("window ");

                Assert.Contains("3* [ ] Fax", shown[1]);
                Assert.DoesNotContain("button SoftFax", shown[2]);
                Assert.Contains("button CloudQueue", shown[2]);
            }
            finally
            {
                // Saving an empty list puts the shipped tile order back for later tests.
                await AppDelegate.AppStorage.SaveList<SortedTiles>("SortedTiles.xml", new List<SortedTiles>());
            }
        }

        [Fact]
        public void APrinterControlArgumentSelectsThatPrinter()
        {
            // Starts the program's executable (the assembly path without ".dll") as a separate
            // process, with a printer-control argument whose DeviceUrl names the offline printer.
            var start = new ProcessStartInfo(typeof(AppDelegate).Assembly.Location.Replace(".dll", string.Empty), "hpprintercontrol://?Name=Jet&DeviceUrl=ipp://127.0.0.2/ipp/print")
            {
                RedirectStandardInput = true,
                RedirectStandardOutput = true
            };
            using (var program = Process.Start(start))
            {
                program.StandardInput.WriteLine("show");
                // Closing standard input ends the command list, so the child process finishes and
                // ReadToEnd returns.
                program.StandardInput.Close();
                var shown = program.StandardOutput.ReadToEnd();
                program.WaitForExit();
                Assert.Contains($"[*{OfflinePrinter}]", shown);
            }
            Screen.Run("choose Printers " + NetworkPrinter);
        }

        [Fact]
        public void SignInTakesTheEmailTypedAndAnEmptyLineCancels()
        {
            // The first Sign in is answered with an empty line, which cancels; the second is
            // answered with an email, which signs that user in.
            var shown = Screen.Run("click Sign out", "click Sign in", "", "click Sign in", "ann.smith@example.com");
            Assert.Contains("alert [Informational] Sign in", shown);
            Assert.Equal("Ann", LogonServiceActive.Instance.GivenName);
            Assert.Equal("ann.smith@example.com", LogonServiceActive.Instance.EmailAddress);

            Screen.Run("click Sign out");
            // Signing out clears the access code, leaving no user signed in for later tests.
            Assert.Null(LogonServiceActive.Instance.AccessCode);
        }

        [Fact]
        public void ConfirmationDialogAnswersCancelAndOk()
        {
            var answers = new List<bool>();
            var shown = Screen.Run(() =>
            {
                var page = AppDelegate.MainWindow.CurrentPage;
                foreach (var title in new[] { "Keep it?", "Really?" })
                {
                    var dialog = new ConfirmationViewController { ConfirmTitle = title };
                    // Each handler records the answer and dismisses its own sheet, so the second
                    // click reaches the sheet still shown.
                    dialog.ConfirmationEvent += (sender, e) =>
                    {
                        answers.Add(((ConfirmationViewController.ConfirmationDialogArgs)e).Response);
                        page.DismissViewController(dialog);
                    };
                    page.PresentViewControllerAsSheet(dialog);
                }
            }, "show", "click OnCancel_Click", "click OnOk_Click", "show");

            // The first "show" prints a sheet. The two clicks answer false and then true, and the
            // final show prints the window again.
            Assert.StartsWith("sheet over", shown);
            Assert.Equal(new[] { false, true }, answers);
            Assert.Contains("window ", shown);
        }
    }
}
