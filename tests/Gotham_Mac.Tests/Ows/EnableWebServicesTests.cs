/*
 * Drives the running program's printer settings page through Screen to start the web services
 * setup session for the network printer. It then checks both the session recorded by the OWS
 * service and the state the session left on the printer. The signed-in test waits on two
 * conditions in order: first the web frame appears, then the session ends and the page leaves the
 * setup controller. Its finally block clears the usage opt-in so other tests in the shared
 * "Program" collection start without it. The signed-out test shows that the page returns without
 * starting a session. The last test builds the web content view model by hand to run a user
 * onboarding session in which nobody signs in.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using AppKit;
using Gotham_Common;
using IXVEVO.AppTracking;
using IXVEVO.AppTracking.Abstractions;
using IXVEVO.ExtensionsVm.OobeSetup.Abstractions;
using IXVEVO.ExtensionsVm.OwsContentVm;
using IXVEVO.Jarvis.Auth;
using IXVEVO.Jarvis.DeviceSvcs;
using IXVEVO.Jarvis.DeviceSvcs.CdmBaseTypes.CloudServices;
using IXVEVO.Jarvis.Http;
using Settings;
using IXVEVO.OwsCommunication;
using StandInServices;
using Xunit;

namespace Gotham_Mac.Tests.Ows
{
    /// <summary>
    /// Enable Web Services runs the printer's online setup session against the OWS stand-in and the
    /// stand-in printer; a user's onboarding session runs the same way.
    /// </summary>
    [Collection("Program")]
    public class EnableWebServicesTests
    {
        /// <summary>
        /// Model name used to pick this printer's sessions from Ows.Sessions and its printer object
        /// from the device manager.
        /// </summary>
        private const string NetworkPrinter = "IXVEVO Velvo Works 900";

        /// <summary>
        /// Resolved on every access from the started program's server, so all tests share one
        /// service whose session list grows across tests.
        /// </summary>
        private static OwsService Ows => StartedProgram.Server.Service<OwsService>();

        [Fact]
        public async Task SignedInTheSessionRunsEachActionOnThePrinterClaimsItAndGoesBack()
        {
            LogonService user = null;
            // Taken before the run so that wentBack, through Skip(sessions), only considers
            // sessions this test started.
            var sessions = Ows.Sessions.Count;
            // With the app usage data chosen, the session's sign-in step reports the login, naming
            // the user.
            await AppDelegate.AppSettings.SaveAppSetting("HPSmartSettings.xml", "1", "AppUsageDataOptin", bool.TrueString);
            string frame = null;
            // The page shows the session's web frame while the session runs (the web services
            // registration takes ten seconds), then goes back once it has ended.
            Func<bool> frameShown = () => (frame = WebFrame(AppDelegate.MainWindow?.CurrentPage?.View)) != null;
            // True only once a session for this model has reached "ended" and the current page is
            // neither the setup controller nor holds one as a child; either check alone could pass
            // while the other side is still in progress.
            Func<bool> wentBack = () => Ows.Sessions.Skip(sessions).Any(s => s.Model == NetworkPrinter && s.State == "ended")
                && AppDelegate.MainWindow?.CurrentPage is NSViewController page && !(page is EnableWebServicesViewController)
                && !page.ChildViewControllers.Any(c => c is EnableWebServicesViewController);
            string[] shown;
            string loginUser;
            try
            {
                // The action signs the test user in before the scripted steps run, and the two
                // conditions are awaited in order, so the final "show" only captures the screen
                // after the page went back.
                shown = Screen.RunWaiting(() =>
                {
                    user = (LogonService)LogonServiceActive.Instance;
                    user.SignInTestUser("Ada", "Lovelace", "ada@example.com");
                }, "click PrinterSettings", "click Enable Web Services", frameShown, wentBack, "show").Split("window ");
                // Last login summary the tracker recorded during the run; its hpid_sub field is
                // compared with the signed-in user's Sub further down.
                loginUser = Tracker.Instance.PdsmqApi.Events.Last(e => e.Name == "hpclogin_summary").Fields["hpid_sub"];
            }
            finally
            {
                // Runs even if the run throws, so neither the stored opt-in setting nor the
                // tracker's opt-in carries into later tests.
                await AppDelegate.AppSettings.DeleteAppSetting("HPSmartSettings.xml", "AppUsageDataOptin");
                await TrackerSingleton.SetUserOptInAsync(false);
            }

            // frame holds the value frameShown last captured, which is the address of the visible
            // web frame; it must point at the local OWS installs path.
            Assert.StartsWith("http://127.0.0.1:8977/ows/v7/installs/", frame);
            Assert.Contains("view SideMenu", shown.Last());

            var session = Ows.Sessions.Last(s => s.Model == NetworkPrinter);
            Assert.Equal("ended", session.State);
            // Each entry is an action name and its result, in the order the session completed
            // them; SignInHp ends with -7 while every other action ends with 0.
            Assert.Equal(new[]
            {
                "StartWebFrame:0", "GetOobeStatus:0", "GetProductStatus:0", "SignInHp:-7", "ConfigAutoFWUpdate:0", "ConfigDeviceAnalytics:0",
                "GetSupportedLocales:0", "SetLocale:0", "SetSetupOOBEStage:0", "GetInstantInkSuppliesInfo:0", "SetInkSubscriptionDeclare:0",
                "GetClaimPostcard:0", "EnableWebServices:0", "SetOWSSetupCompletedFlag:0", "PerformPostOwsActivities:0", "StopWebFrame:0"
            }, session.Completions.Select(c => c.ToString()));
            // The session data carries the signed-in user's id token, so the sign-in step passed
            // the user's token to the service.
            Assert.Equal(user.IdToken, (string)session.Data["user"]["hpid_id_token"]);
            Assert.Equal(user.Sub, loginUser);
            Assert.NotNull((string)session.Data["device"]["claimPostcard"]);

            // Cast to reach the printer object that the session's actions changed.
            var printer = ((StandInDeviceManager)AppDelegate.DeviceManager).Printers.Single(p => p.ModelName == NetworkPrinter);
            Assert.Equal(EPrintRegistrationState.Registered, printer.WebServicesRegistration);
            // Country and language that the session left in the printer's settings.
            Assert.Equal(("DE", "de"), (printer.Settings.CountryRegion, printer.Settings.Language));
            Assert.Equal(OobeNameEnum.LoadTray, printer.SetupStage);
            Assert.True(printer.OwsCompleted);
            Assert.Equal("ada@example.com", printer.ClaimedBy);
            // The claim is also visible on the app side, through the selected device's model.
            Assert.True(BaseViewController.SelectedDevice.Device.DeviceModel.IsClaimedPrinter);
        }

        /// <summary>
        /// The address in the page's web frame, while it shows.
        /// </summary>
        private static string WebFrame(NSView view)
        {
            // Depth-first search through the view tree; a text field identified as WebFrame ends
            // the search at that branch.
            if (view is NSTextField field && field.Identifier == "WebFrame")
            {
                // A hidden frame counts as absent, so frameShown stays false until the frame is
                // visible.
                return field.Hidden ? null : field.StringValue;
            }
            // Otherwise the subviews are searched in order and the first address found wins; a
            // null view yields null.
            return view?.Subviews.Select(WebFrame).FirstOrDefault(f => f != null);
        }

        [Fact]
        public void SignedOutThePageGoesBackWithoutASession()
        {
            // Compared after the run to prove that no new session was started.
            var sessions = Ows.Sessions.Count;

            // No user is signed in, so the page is expected to return straight away.
            var shown = Screen.Run("click PrinterSettings", "click Enable Web Services", "show");

            // The last screen shown is the side menu, so the page went back.
            Assert.Contains("view SideMenu", shown.Split("window ").Last());
            Assert.Equal(sessions, Ows.Sessions.Count);
        }

        [Fact]
        public async Task AnOnboardingSessionReportsTheCancelledSignInAsFailed()
        {
            // The library and view model are built from the program's own services, bypassing the
            // page.
            var owsLib = new OwsCommunications(new HttpProvider(AppDelegate.Logger), AppDelegate.SystemUtilities.SystemInfo, AppDelegate.Logger);
            var content = new OwsWebContentVm(AppDelegate.DeviceManager, AppDelegate.SystemUtilities.Launcher, AppDelegate.AppSettings, AppDelegate.SystemUtilities,
                owsLib, AppDelegate.Logger, AppDelegate.DeveloperSettings);
            // Logs out first, so the onboarding's sign-in step runs with no user.
            await LogonServiceActive.Instance.Logout();
            try
            {
                // Runs before StartUserOnboardingSession; the session started next is then found
                // on the service as its last user session.
                await content.InitializeUserSession(AppDelegate.ConnectionHelper);
                // Nobody answers the sign-in prompt.
                var state = await content.StartUserOnboardingSession(new OobeExtCommandEventArgs { onBoardingType = OwsSetupOnboardingType.signin }, false);

                Assert.Equal(OobeOwsState.EndSession, state);
                var session = Ows.Sessions.Last(s => s.IsUserSession);
                // SignInHp ends with -5, yet the session still records the onboarding-completed
                // step and stops its frame.
                Assert.Equal(new[] { "StartWebFrame:0", "SignInHp:-5", "SetUserOnboardingCompleted:0", "StopWebFrame:0" }, session.Completions.Select(c => c.ToString()));
                // The view model does not count the onboarding as complete.
                Assert.False(content.IsUserOnboardingComplete);
            }
            finally
            {
                // Deletes the stored UserOnboardingCompleted setting whatever the outcome, so
                // later tests start without it.
                await AppDelegate.AppSettings.DeleteAppSetting("HPSmartSettings.xml", "UserOnboardingCompleted");
            }
        }
    }
}
