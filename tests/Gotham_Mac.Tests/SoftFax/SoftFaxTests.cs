/*
 * Exercises soft fax in two ways: scripted through Screen.Run for the pages a user sees, and
 * directly through SoftFaxMainViewModel, built by Page, for the sign-in retry, callbacks and
 * upload retry. Page wires the view model to the program's shared services and to a title bar
 * whose navigation events are recorded in _navigated, so callbacks can be checked by the pages
 * they ask for. Uploaded reads back from SoftFaxService the files stored for the upload_id found
 * in an address. Tests that sign in log out in finally, so later tests start signed out.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using IXVEVO.ExtensionsVm.SoftFax;
using IXVEVO.ExtensionViewModels.CommonUi;
using IXVEVO.Jarvis.Auth;
using IXVEVO.Jarvis.DeviceSvcs;
using IXVEVO.Jarvis.Http;
using IXVEVO.Jarvis.Storage;
using StandInServices;
using Xunit;

namespace Gotham_Mac.Tests.SoftFax
{
    /// <summary>
    /// Soft fax: the fax page of a session made for the signed-in user, files and scans uploaded to it,
    /// its callbacks, the fax history saved; signed out, the sign-in-again modal.
    /// </summary>
    [Collection("Program")]
    public class SoftFaxTests
    {
        /// <summary>
        /// A regex prefix, not a literal: the session id must be 32 hex digits and the "?" is
        /// escaped. Tests append the rest of the pattern and check with Assert.Matches.
        /// </summary>
        private const string FaxPage = "web SoftFax \"http://127.0.0.1:8977/softfax/fax\\?session_id=[0-9a-f]{32}";
        private const string NetworkPrinter = "IXVEVO Velvo Works 900 [127.0.0.1]";

        /// <summary>
        /// xUnit builds a new class instance for each test, so this title bar and _navigated only
        /// ever hold one test's navigations.
        /// </summary>
        private readonly MacShellTitleBar _titleBar = new MacShellTitleBar();
        private readonly List<PageId> _navigated = new List<PageId>();

        public SoftFaxTests()
        {
            _titleBar.NavigationEvent += (sender, e) => _navigated.Add(e.Page);
        }

        private static void SignIn()
        {
            ((LogonService)LogonServiceActive.Instance).SignInTestUser("Ann", "Lee", "ann.lee@example.com");
        }

        private static string File(string name, string content)
        {
            var path = Path.Combine(TestEnvironment.DataHome, name);
            System.IO.File.WriteAllText(path, content);
            return path;
        }

        private SoftFaxMainViewModel Page()
        {
            // CurrentDevice is cast from the selected item, so a printer must be selected before
            // Page is called; Initialize runs before returning, so callers get a page ready to
            // use.
            var vm = new SoftFaxMainViewModel(AppDelegate.DeviceManager, new HttpProvider(AppDelegate.Logger), AppDelegate.FileSystem, AppDelegate.AppSettings,
                AppDelegate.SystemUtilities, AppDelegate.ConnectionHelper, AppDelegate.Logger) { ShellTitleBar = _titleBar, CurrentDevice = (DeviceDataContract)AppDelegate.DeviceManager.SelectedItem };
            vm.Initialize();
            return vm;
        }

        private static List<string> Uploaded(string address)
        {
            // Takes the 32-hex upload_id from a page address and asks SoftFaxService for the file
            // names stored under it.
            return StartedProgram.Server.Service<SoftFaxService>().Files(Regex.Match(address, "upload_id=([0-9a-f]{32})").Groups[1].Value);
        }

        [Fact]
        public void TheFaxPageUploadsTheFilesPickedThroughItAndSavesTheHistory()
        {
            // "%PDF-1.4 two pages" is 18 ASCII characters, which is the "18 bytes" the fax page
            // reports.
            var letter = File("letter.pdf", "%PDF-1.4 two pages");
            var history = Path.Combine(TestEnvironment.DataHome, "FaxHistory.pdf");
            try
            {
                // Download takes the history path as its next step, so the saved fax history is
                // written where the test reads it.
                var shown = Screen.Run(SignIn, "click Fax", "show", "click Files", letter, "show", "click Send", "show", "click Download", history).Split("window ");

                // Before any upload the address carries only session_id, and the page text says
                // there are no files.
                Assert.Matches(FaxPage + " \\| Fax from ann.lee@example.com: no files\"", shown[1]);
                Assert.Contains("button \"Files\"", shown[1]);
                Assert.Matches(FaxPage + "&upload_id=[0-9a-f]{32} \\| Fax from ann.lee@example.com: letter.pdf \\(18 bytes\\)\"", shown[2]);
                // The history line holds a timestamp, the printer and the file that was sent.
                Assert.Matches("Fax history of ann.lee@example.com: [-0-9: ]+ to the printer \\S+: letter.pdf", shown[3]);
                Assert.StartsWith("%PDF-1.4", System.IO.File.ReadAllText(history));
                Assert.Contains(") ' (", System.IO.File.ReadAllText(history));
            }
            finally
            {
                LogonServiceActive.Instance.Logout();
            }
        }

        [Fact]
        public void AScanStartedFromTheFaxPageIsUploadedToItFromTheScanResults()
        {
            try
            {
                // The network printer is chosen first because a scanner is needed. shown[1] is the
                // scan results page, which offers a Fax button, and clicking it opens the fax page
                // again with an upload_id.
                var shown = Screen.Run(SignIn, "choose Printers " + NetworkPrinter, "click Fax", "click Scanner", "click Scan", "click Done", "show", "click Fax", "show").Split("window ");

                Assert.Contains("button \"Fax\"", shown[1]);
                Assert.Matches(FaxPage + "&upload_id=[0-9a-f]{32} \\| Fax from ann.lee@example.com: \\S+\\.jpg \\([0-9]+ bytes\\)\"", shown[2]);
                // Exactly one file, the scanned JPEG, was uploaded.
                Assert.Single(Uploaded(shown[2]));
            }
            finally
            {
                LogonServiceActive.Instance.Logout();
            }
        }

        [Fact]
        public async Task SignedOutTheSignInAgainModalShowsAndRetryAfterSignInLoadsThePage()
        {
            // Logs out first so the test starts signed out, whatever earlier tests left.
            await LogonServiceActive.Instance.Logout();
            // Splitting on "alert " makes shown[1] start at the first alert; it then runs on
            // through the home page shown after Cancel.
            var shown = Screen.Run("click Fax", "Cancel", "show").Split("alert ");
            Assert.Contains("[Warning] Sign in again", shown[1]);
            Assert.Contains("buttons: [Retry] [Cancel]", shown[1]);
            Assert.Contains("button SoftFax \"Fax\"", shown[1]);

            // Startup(false) while signed out raises the sign-in-again flag and leaves NavigateUri
            // null, so there is no page address without a session.
            var vm = Page();
            await vm.Startup(false);
            Assert.True(vm.ShowSignInAgain);
            Assert.Null(vm.NavigateUri);
            try
            {
                // Signing in before RetrySignInHandler lets the retry make a session: no dialog
                // remains, and the address carries session_id only.
                SignIn();
                await vm.RetrySignInHandler();
                Assert.False(vm.IsAnyDialogDisplayed());
                Assert.Matches("^http://127.0.0.1:8977/softfax/fax\\?session_id=[0-9a-f]{32}$", vm.NavigateUri);
            }
            finally
            {
                await LogonServiceActive.Instance.Logout();
            }
        }

        [Fact]
        public void TheFaxPagesCallbacksAreHandledAndOtherAddressesLeft()
        {
            var vm = Page();

            // An action=Scanner callback stores its upload_id, marks the run as started from the
            // fax page and navigates to ScanStart; goback then navigates to HomePage.
            Assert.True(vm.ProcessSoftFaxCallback(new Uri("hpsmart-mac://softfax/?action=Scanner&upload_id=u1")));
            Assert.Equal("u1", vm.UploadId);
            Assert.True(vm.IsExecutedFromSoftFaxPage);
            Assert.True(vm.ProcessSoftFaxCallback(new Uri("hpsmart-mac://softfax/?action=goback")));
            Assert.Equal(new[] { PageId.ScanStart, PageId.HomePage }, _navigated);

            // A callback without an action, or an address outside the callback scheme, is refused
            // and navigates nowhere, so the count stays at 2.
            Assert.False(vm.ProcessSoftFaxCallback(new Uri("hpsmart-mac://softfax/?upload_id=u1")));
            Assert.False(vm.ProcessSoftFaxCallback(new Uri("http://127.0.0.1:8977/softfax/fax?action=goback")));
            Assert.Equal(2, _navigated.Count);
        }

        [Fact]
        public async Task AnUploadIdRefusedForWantOfASessionMakesANewSessionAndRetries()
        {
            // Two scan files made from plain text, uploaded in this order.
            var scanned = new List<IHPFile> { new HPFile(File("scan-1.jpg", "page one")), new HPFile(File("scan-2.jpg", "page two")) };
            SignIn();
            try
            {
                // The page is initialized but never started, so the upload begins with no session.
                // The final address carrying both a session_id and an upload_id, with both files
                // stored in order, shows that a new session was made and the upload retried.
                var vm = Page();
                await vm.UploadFilesFromScan(scanned);

                Assert.False(vm.IsAnyDialogDisplayed());
                Assert.Matches("^http://127.0.0.1:8977/softfax/fax\\?session_id=[0-9a-f]{32}&upload_id=[0-9a-f]{32}$", vm.NavigateUri);
                Assert.Equal(new[] { "scan-1.jpg", "scan-2.jpg" }, Uploaded(vm.NavigateUri));
            }
            finally
            {
                await LogonServiceActive.Instance.Logout();
            }
        }
    }
}
