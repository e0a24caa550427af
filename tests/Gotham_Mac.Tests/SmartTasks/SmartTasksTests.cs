/*
 * Drives the Smart Tasks page through Screen.Run, checking both what the screen printed and what
 * the cloud holds for the signed-in user. Before the first action, SignedIn signs a user in and
 * writes any preset Smart Tasks to the vault. Each test uses its own email, so Cloud() sees only
 * that test's vault, sync sessions and jobs; a later run with the same email finds them again.
 * Output is split on "window ", so element 1 holds the first "show" dump plus whatever the program
 * printed before the next one. Settings that a test changes are deleted in finally blocks, because
 * the program and its folder are shared across the collection.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Gotham_Mac;
using IXVEVO.ExtensionsVm.SmartTasks.Utils;
using IXVEVO.Jarvis.Auth;
using IXVEVO.Jarvis.DeviceSvcs;
using IXVEVO.Jarvis.Storage;
using IXVEVO.OMP;
using IXVEVO.SmartTasks;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Gotham_Mac.Tests.SmartTasks
{
    /// <summary>
    /// The Smart Tasks page from its home tile, driven as a user drives it, each test as a user of
    /// its own so the cloud stand-ins keep their Smart Tasks apart.
    /// </summary>
    [Collection("Program")]
    public class SmartTasksTests
    {
        /// <summary>
        /// The visited-page key of the welcome carousel. SignedIn marks it visited so the tile
        /// opens straight onto the list, and the carousel test clears it to see the carousel again.
        /// </summary>
        private const string Welcome = "SmartTasksWelcomeScreenViewed";

        /// <summary>
        /// Signs the user in as the program starts, past the welcome, with the Smart Tasks given
        /// already in the vault.
        /// </summary>
        private static Action SignedIn(string email, params (string Title, SmartTaskConfig Config)[] smartTasks)
        {
            // This is returned as an action so Screen.Run runs it on the main thread once the main
            // window shows, before the first line is fed.
            return () =>
            {
                ((LogonService)LogonServiceActive.Instance).SignInTestUser("Tess", "Tester", email);
                // Waits for the setting to be written, so the first "click Smart Tasks" already
                // finds the welcome marked visited.
                AppDelegate.AppSettings.SetPageVisited(Welcome).Wait();
                foreach (var (title, config) in smartTasks)
                {
                    // Each preset is stored as a Shortcut whose job name equals its title, with a
                    // fresh Guid so repeated runs for the same user never reuse an id.
                    var shortcut = new Shortcut { Id = Guid.NewGuid().ToString(), Title = title, SmartTask = new SmartTask { JobName = title, SmartTaskConfig = config } };
                    new VaultSwaggerClient(null).CreateVaultDataUsingPOSTAsync(new VaultDataCreatable { __class = ShortcutsManager.SHORTCUT_CLASSNAME, __item = shortcut }).Wait();
                }
            };
        }

        private static SmartTaskConfig Email(string to)
        {
            // The subject is non-blank, so presets pass the subject check; the run test expects
            // "Scans" in its delivery line.
            return new SmartTaskConfig { Email = new EmailConfig { Tos = new ObservableCollection<string> { to }, Subject = "Scans", Message = string.Empty } };
        }

        private static StandInSmartTasksCloud.UserData Cloud()
        {
            // The identity selector returns the user's whole record, so assertions can reach its
            // Vault, Sessions and Jobs.
            return StandInSmartTasksCloud.Read(null, user => user);
        }

        [Fact]
        public void ASmartTaskIsCreatedListedEditedAndDeleted()
        {
            // Empty lines dismiss the alert after each Save and the bare "Delete" answers the
            // delete confirmation. Elements 1 to 4 hold the list before creating, after creating,
            // after editing and after deleting.
            var shown = Screen.Run(SignedIn("create@example.com"), "click Smart Tasks", "show",
                "click CreateSmartTask", "type Title Receipts", "select Destinations 2", "click Email", "type Recipients bob@example.com; carol@example.com",
                "type Subject Receipts of the week", "click Save", "", "show",
                "select CollectionView 1", "click Edit", "type Title Receipts 2024", "click Save", "", "show",
                "select CollectionView 1", "click Delete", "Delete", "show").Split("window ");

            Assert.Contains("button CreateSmartTask \"Create Smart Task\"", shown[1]);
            Assert.Contains("alert [Informational] Smart Task created", shown[1]);
            Assert.Contains("label \"Receipts\"\n", shown[2]);
            Assert.Contains("label \"Email: bob@example.com, carol@example.com\"", shown[2]);
            Assert.Contains("label \"Receipts 2024\"", shown[3]);
            Assert.DoesNotContain("label \"Receipts\"\n", shown[3]);
            Assert.Contains("view Empty", shown[4]);
            Assert.DoesNotContain("Receipts 2024", shown[4]);
            // Deleting on the page removes the vault entry too, not just the row.
            Assert.Empty(Cloud().Vault);
        }

        [Fact]
        public void AWrongRecipientATakenTitleOrNoSubjectIsNotSaved()
        {
            // One form gets three failed saves: a taken title with a malformed recipient, a new
            // title with that recipient still wrong, then a fixed recipient with a subject of only
            // spaces. The output is not split, so each message only has to appear somewhere.
            var shown = Screen.Run(SignedIn("checks@example.com", ("Bills", Email("dan@example.com"))), "click Smart Tasks",
                "click OnCreate_Click", "type Title Bills", "select Destinations 2", "click Email", "type Recipients dan(at)example.com", "type Subject Scans",
                "click Save", "", "type Title Post", "click Save", "", "type Recipients dan@example.com", "type Subject  ", "click Save", "");

            Assert.Contains("A Smart Task with this name already exists.", shown);
            Assert.Contains("One or more e-mail recipients are not valid e-mail addresses.", shown);
            Assert.Contains("Enter a subject for the e-mail.", shown);
            // Only the preset is left, so none of the three saves reached the vault.
            Assert.Equal("Bills", Cloud().Vault.Select(v => ((JObject)v.__item)["Title"].ToString()).Single());
        }

        [Fact]
        public void SyncGoesOnAndOffForThePrinter()
        {
            // The second run signs the same user in without presets. The task and the sync session
            // from the first run still belong to that user, so the page opens with sync already
            // on.
            var on = Screen.Run(SignedIn("sync@example.com", ("Bills", Email("dan@example.com"))), "click Smart Tasks", "click On", "click OnSync", "show");
            var session = Cloud().Sessions.Single();
            var off = Screen.Run(SignedIn("sync@example.com"), "click Smart Tasks", "show", "click Off", "click OnSync", "show").Split("window ");

            Assert.Contains("segments SyncSegBtn \"[Off] [*On]\"", on);
            // The session is tied to the printer selected in the device manager.
            Assert.Equal(AppDelegate.DeviceManager.SelectedItem.Uuid, session.DeviceId);
            Assert.Contains("segments SyncSegBtn \"[Off] [*On]\"", off[1]);
            Assert.Contains("segments SyncSegBtn \"[*Off] [On]\"", off[2]);
            // Turning sync off removes the session, not only the switch state.
            Assert.Empty(Cloud().Sessions);
        }

        [Fact]
        public async Task TheSortOrderIsSavedAndRestored()
        {
            try
            {
                // Apples is created first, so it leads in the default order; Name (Z to A) puts
                // Bananas first.
                var sorted = Screen.Run(SignedIn("sort@example.com", ("Apples", Email("ann@example.com")), ("Bananas", Email("bob@example.com"))),
                    "click Smart Tasks", "show", "click SortBtn", "click Name (Z to A)", "show").Split("window ");
                var restored = Screen.Run(SignedIn("sort@example.com"), "click Smart Tasks", "show", "click SortBtn", "click Oldest first", "show").Split("window ");

                Assert.True(sorted[1].IndexOf("\"Apples\"") < sorted[1].IndexOf("\"Bananas\""));
                Assert.True(sorted[2].IndexOf("\"Bananas\"") < sorted[2].IndexOf("\"Apples\""));
                // The second run opens with Bananas first, which shows the Z to A choice was saved
                // and read back on start.
                Assert.True(restored[1].IndexOf("\"Bananas\"") < restored[1].IndexOf("\"Apples\""));
                Assert.True(restored[2].IndexOf("\"Apples\"") < restored[2].IndexOf("\"Bananas\""));
            }
            finally
            {
                // The sort order lives in a settings file, so it is removed to give other tests
                // the default order again.
                await AppDelegate.AppSettings.DeleteAppSetting("HPSmartSettings.xml", "SmartTaskSortOrder");
            }
        }

        [Fact]
        public void ARunEmailsAndSavesTheFileAndTheCloudRecordsTheJob()
        {
            var page = Path.Combine(TestEnvironment.DataHome, "receipt.pdf");
            // The file holds only a PDF header line. Its path is fed as the answer to the file
            // chooser, and "Sign in" answers the storage sign-in prompt whose "Sign in at " text
            // is checked below.
            File.WriteAllText(page, "%PDF-1.4 a receipt");
            var config = Email("bob@example.com");
            config.Repositories = new ObservableCollection<RepositoryConfig> { new RepositoryConfig { Type = "dropbox", RelativeFolderName = "Receipts" } };

            var shown = Screen.Run(SignedIn("run@example.com", ("Receipts", config)), "click Smart Tasks", "select CollectionView 1", "click Start", page, "Sign in", "show");

            Assert.Contains("Sign in at ", shown);
            Assert.Contains("label \"Done\"", shown);
            var job = Cloud().Jobs.Single();
            Assert.Equal(StateCode.Completed.ToString(), job.State);
            Assert.Equal(new[] { "receipt.pdf" }, job.Pages);
            // Delivered lists one entry per destination, in config order; the storage path nests
            // the relative folder under a fixed root.
            Assert.Equal(new[] { "e-mail to bob@example.com: \"Scans\" with receipt.pdf", "dropbox: IXVEVO Smart/Receipts/receipt.pdf" }, job.Delivered);
        }

        [Fact]
        public void ARunThatPrintsSendsTheFileToThePrintPageWithItsCopiesAndColor()
        {
            var config = new SmartTaskConfig { Prints = new ObservableCollection<PrintConfig> { new PrintConfig { NumberOfCopies = 2, Color = PrintConfigColor.Mono, PrintDuplex = PrintConfigPrintDuplex.None } } };
            try
            {
                // A Func<bool> step from PrintTests.Status holds "click Done" back until the print
                // page reports completion, since printing ends asynchronously.
                var shown = Screen.RunWaiting(SignedIn("print@example.com", ("Copies", config)), "click Smart Tasks", "select CollectionView 1", "click Start",
                    Print.PrintTests.Pdf.Value, "click Print", Print.PrintTests.Status("Print job completed"), "click Done", "show");

                // JobId > 0 picks the print job out of the printer's job list.
                var job = ((StandInDeviceManager)AppDelegate.DeviceManager).Printers.Single(p => p.ModelName == "IXVEVO Velvo Works 900").Jobs.Single(j => j.JobId > 0);
                Assert.Equal((2, "monochrome", 2), (job.Copies, job.ColorMode, job.Pages));
                Assert.Contains("toolbar: [Back] [Home] [Smart Tasks]", shown);
            }
            finally
            {
                // The print page saves its settings to this file, so it is deleted to leave later
                // print tests at defaults.
                AppDelegate.AppSettings.DeleteSettingsFile("HPPrintSavedSettings.xml").Wait();
            }
        }

        [Fact]
        public void TheDestinationCheckRefusesUnsupportedDuplexAndAnOfflinePrinter()
        {
            var config = Email("bob@example.com");
            config.Prints = new ObservableCollection<PrintConfig> { new PrintConfig { NumberOfCopies = 1, Color = PrintConfigColor.Color, PrintDuplex = PrintConfigPrintDuplex.LongEdge } };
            // The printer can't do long-edge duplex, so the destination check raises Printer Error
            // before any file is asked for; "Cancel" answers it.
            var duplex = Screen.Run(SignedIn("check@example.com", ("Two-sided", config)), "click Smart Tasks", "select CollectionView 1", "click Start", "Cancel");

            // Duplex is turned off so only the offline state can fail the second check.
            config.Prints[0].PrintDuplex = PrintConfigPrintDuplex.None;
            var offline = Screen.Run(() =>
            {
                SignedIn("check@example.com", ("One-sided", config))();
                var printer = AppDelegate.DeviceManager.SelectedItem;
                // Both the device manager's printer record and the discovery network flag are set
                // offline, so every check sees the printer as offline.
                StandInDeviceManager.Current.FindPrinter(printer).Online = false;
                printer.Discovery.Network.IsOnline = false;
            }, "click Smart Tasks", "select CollectionView 2", "click Start", "Cancel");

            Assert.Contains("alert [Informational] Printer Error\n  The printer can't print with this Smart Task's copies, color or 2-sided settings.\n  buttons: [Skip printing] [Cancel]", duplex);
            Assert.Contains("alert [Informational] Printer Offline\n  The selected printer is offline. Check the printer or skip this step.", offline);
            Assert.DoesNotContain("open panel", duplex + offline);
            Assert.Empty(Cloud().Jobs);
        }

        [Fact]
        public async Task TheWelcomeCarouselShowsItsPagesAndClosingItLeavesSmartTasks()
        {
            // Clearing the visit makes the tile show the carousel. No user is signed in here, so
            // closing it leads to the sign-in alert that "Cancel" answers.
            await AppDelegate.AppSettings.DeleteAppSetting(AppSettings.VisitedPagesFile, "AppLevel/" + Welcome + "/Visit");
            var shown = Screen.Run("click Smart Tasks", "show", "click SecondDotClick", "show", "click ThirdDotClick", "show", "click CloseClick", "show",
                "click Smart Tasks", "Cancel", "show").Split("window ");

            Assert.Contains("field DescriptionLabel \"Smart Tasks let you scan and share documents in one click.\"", shown[1]);
            Assert.Contains("button \"I already have Smart Tasks\"", shown[1]);
            Assert.Contains("field DescriptionLabel \"Choose where your scans go, such as email or cloud storage.\"", shown[2]);
            Assert.Contains("field DescriptionLabel \"Sign in to create and sync your Smart Tasks.\"", shown[3]);
            Assert.Contains("button SmartTasks \"Smart Tasks\"", shown[4]);
            Assert.Contains("alert [Informational] Sign in to use Smart Tasks", shown[4]);
            Assert.Contains("button SmartTasks \"Smart Tasks\"", shown[5]);
            // Closing the carousel marked the welcome page visited.
            Assert.True(await AppDelegate.AppSettings.HasVisitedPage(Welcome));
        }
    }
}
