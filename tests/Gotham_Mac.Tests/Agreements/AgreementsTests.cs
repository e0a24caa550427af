/*
 * Each test drives the running program through Screen.Run, which takes a script of lines and
 * returns a text transcript. The tests then check that transcript, the values saved in the
 * agreements settings file, and the consent records that OptedInPurposes fetches from the consent
 * service. The settings file is shared with the program, so every test that changes it first reads
 * its raw text and writes that text back in finally. Tests that can turn usage data on also reset
 * the tracker opt-in. The "Program" collection keeps these tests from running at the same time as
 * the other tests in that collection.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using IXVEVO.AppTracking;
using IXVEVO.AppTracking.Abstractions;
using IXVEVO.ExtensionsVm.Alpaca;
using IXVEVO.ExtensionsVm.PrinterControlContentVm;
using IXVEVO.ExtensionsVm.PrinterControlContentVm.DataClasses;
using IXVEVO.ExtensionViewModels.CommonUi;
using IXVEVO.Jarvis.Http;
using Xunit;

namespace Gotham_Mac.Tests.Agreements
{
    /// <summary>
    /// The welcome and agreements pages of a first launch, an upgrade and a newer consent statement, and
    /// the app usage data and personal data opt-ins of the menu. Each test puts the saved settings back.
    /// </summary>
    [Collection("Program")]
    public class AgreementsTests
    {
        /// <summary>
        /// Taken from the program's own constant, so the tests read and write the same file that
        /// the agreements page uses.
        /// </summary>
        private const string SettingsFile = MainWindowController.AgreementsSettingsFile;
        /// <summary>
        /// The consent purpose that the usage data opt-in records. The tests check whether it
        /// appears among the purposes the consent service returns.
        /// </summary>
        private const string UsageDataPurpose = "prodsupport.device.telemetry.-.hpsmart.print.google";

        private static string SettingsPath => Path.Combine(AppDelegate.FileSystem.GetLocalStorageFolderPath(), SettingsFile);

        /// <summary>
        /// Accepts the agreements of the test run's first launch as the agreements page does, usage data off,
        /// so that the program's later starts go home.
        /// </summary>
        internal static void AcceptFirstLaunch()
        {
            // The work runs on the thread pool and is waited on, so a synchronous caller can use
            // it. The settings must be initialized before the agreements settings, and the opt-in
            // handler runs last, as on the page.
            Task.Run(async () =>
            {
                var agreements = new AgreementsPageViewModel(AppDelegate.SystemUtilities.SystemInfo, new HttpProvider(), AppDelegate.AppSettings, AppDelegate.Logger);
                await agreements.InitializeSettings(AppDelegate.SettingsVersion, AppDelegate.AppSettings, SettingsFile, ContentType.OobeAgreement, UserType.NewUser, new MacShellTitleBar(), AppDelegate.ConnectionHelper);
                await agreements.InitializeAgreementsSettings(ContentType.OobeAgreement);
                await agreements.AppUsageDataOptInHandler(false);
            }).Wait();
        }

        private static async Task<string> Saved(string name)
        {
            // A setting that was never saved gives null rather than throwing.
            return (await AppDelegate.AppSettings.GetAppSetting(SettingsFile, name))?.SettingValue;
        }

        /// <summary>
        /// The purposes this computer's app has opted in to, as the consent service finds them.
        /// </summary>
        private static async Task<List<string>> OptedInPurposes()
        {
            var alpaca = new AlpacaVm(new HttpProvider(), AppDelegate.SystemUtilities.SystemInfo, AppDelegate.AppSettings, AppDelegate.Logger);
            await alpaca.InitializeSettings(AppDelegate.SettingsVersion, SettingsFile, AppDelegate.ConnectionHelper,
                new ContentCommonHelper(AppDelegate.AppSettings, AppDelegate.SettingsVersion) { AppSettingsXml = SettingsFile });
            // The search uses the service client that loading the statement sets up.
            await alpaca.LoadPeptoStatement();
            // Only the purpose id of each consent record is kept.
            return (await alpaca.SearchForConsents()).Records.Select(c => c.PurposeId).ToList();
        }

        [Fact]
        public async Task FirstLaunchShowsWelcomeThenAgreementsKeepsAndSendsTheChoiceAndNotAgain()
        {
            // The raw text is kept so that finally can restore the file exactly, whatever the test
            // deletes or saves.
            var saved = File.ReadAllText(SettingsPath);
            try
            {
                // With no settings file, the program starts as on a first launch.
                File.Delete(SettingsPath);

                // The transcript is cut at each "window " marker. Piece 1 is the welcome page, and
                // piece 2 is the agreements page plus the alerts that follow it.
                var shown = Screen.Run("show", "click Continue", "show", "click UsageData", "click Accept", "").Split("window ");

                // The welcome page's address must carry the same AlpacaId that was saved to the
                // settings.
                Assert.Contains("label WelcomePage \"http://127.0.0.1:8977/hpc3/in-app/mac/welcome?appInstanceId=" + await Saved("AlpacaId") + "&", shown[1]);
                Assert.Contains("&newUser=true\"", shown[1]);
                Assert.Contains("Share how you use the app and your printer", shown[2]);
                Assert.Contains("checkbox UsageData \"[ ] Share app usage data\"", shown[2]);
                // On to the setup wizard's user onboarding, which asks the user to sign in.
                Assert.Contains("alert [Informational] Sign in", shown[2]);
                // Clicking UsageData checked the box, so the opt-in is saved as True. Accepting
                // also records consent version 2 and marks the first launch complete.
                Assert.Equal(new[] { "True", "2", "True" }, new[] { await Saved("AppUsageDataOptin"), await Saved("AlpacaPeptoUserConsentVersion"), await Saved("FirstAppLaunchComplete") });
                Assert.Contains(UsageDataPurpose, await OptedInPurposes());

                // A later start skips the welcome and agreements pages and goes straight to a page
                // with PrinterSettings.
                Assert.Contains("button PrinterSettings", Screen.Run("show"));
            }
            finally
            {
                File.WriteAllText(SettingsPath, saved);
                // Accepting turned tracking on, so it is turned off again for the tests that
                // follow.
                await TrackerSingleton.SetUserOptInAsync(false);
            }
        }

        [Fact]
        public async Task ANewerStatementShowsTheAgreementsAgainAndANewerAppTheWelcomeBack()
        {
            var saved = File.ReadAllText(SettingsPath);
            try
            {
                // Consent was given to statement 1; the catalogue asks for 2 at least.
                await AppDelegate.AppSettings.SaveAppSetting(SettingsFile, AppDelegate.SettingsVersion, "AlpacaPeptoUserConsentVersion", "1");
                // Consent version 1 is below what is asked for, so a start shows the agreements
                // page alone.
                var agreements = Screen.Run("show");
                Assert.Contains("toolbar: [Agreements]", agreements);
                Assert.DoesNotContain("WelcomePage", agreements);

                // The file is restored first, so only the setting below differs from the saved
                // state.
                File.WriteAllText(SettingsPath, saved);
                // FirstAppLaunchComplete is saved under settings version "0.9" instead of the
                // app's own, so the welcome page comes back with newUser=false.
                await AppDelegate.AppSettings.SaveAppSetting(SettingsFile, "0.9", "FirstAppLaunchComplete", bool.TrueString);
                Assert.Contains("&newUser=false\"", Screen.Run("show"));
            }
            finally
            {
                File.WriteAllText(SettingsPath, saved);
            }
        }

        [Fact]
        public async Task UsageDataTurnedOffInTheMenuStopsTrackingAndSendsTheOptOut()
        {
            var saved = File.ReadAllText(SettingsPath);
            try
            {
                // The box ends unchecked, as the assertion below shows. The second click therefore
                // sends an opt-out after the first click's opt-in.
                var shown = Screen.Run("click App usage data", "click UsageData", "click UsageData", "show");

                Assert.Contains("checkbox UsageData \"[ ] Share app usage data\"", shown);
                Assert.Equal(bool.FalseString, await Saved("AppUsageDataOptin"));
                var api = Tracker.Instance.PdsmqApi;
                // The most recent report_optin event must carry optin_analytics False.
                Assert.Equal(bool.FalseString, api.Events.Last(e => e.Name == "report_optin").Fields["optin_analytics"]);
                Assert.Null(TrackerSingleton.Instance);
                var count = api.Events.Count;
                await Tracker.Instance.TrackDriverInstall("success", "1", new Dictionary<string, string>());
                Assert.Equal(count, api.Events.Count);
                Assert.DoesNotContain(UsageDataPurpose, await OptedInPurposes());
            }
            finally
            {
                File.WriteAllText(SettingsPath, saved);
            }
        }

        [Fact]
        public async Task UsageDataTurnedOnInTheMenuWhileOfflineIsSentAtTheNextStart()
        {
            var saved = File.ReadAllText(SettingsPath);
            try
            {
                // These two clicks leave usage data off before the offline part begins.
                Screen.Run("click App usage data", "click UsageData", "click UsageData");
                // The opt-in is clicked while the program is offline, so the consent service is
                // not told of it yet.
                await StartedProgram.Offline(() => Task.FromResult(Screen.Run("click App usage data", "click UsageData")));
                Assert.DoesNotContain(UsageDataPurpose, await OptedInPurposes());

                // A run with no lines only starts the program again, and that start sends the
                // pending opt-in.
                Screen.Run();
                Assert.Contains(UsageDataPurpose, await OptedInPurposes());
            }
            finally
            {
                File.WriteAllText(SettingsPath, saved);
                await TrackerSingleton.SetUserOptInAsync(false);
            }
        }

        [Fact]
        public async Task PersonalDataOptInIsSaved()
        {
            try
            {
                // A single click checks the box.
                Assert.Contains("checkbox PersonalData \"[x]", Screen.Run("click Personal data", "click PersonalData", "show"));
                Assert.Equal(bool.TrueString, await Saved("PIIDataTransmissionOptin"));
                // Reopening the page shows that the saved value is read back.
                Assert.Contains("checkbox PersonalData \"[x]", Screen.Run("click Personal data", "show"));
            }
            finally
            {
                // Deleting the setting leaves it absent again, so no snapshot of the file is
                // needed.
                await AppDelegate.AppSettings.DeleteAppSetting(SettingsFile, "PIIDataTransmissionOptin");
            }
        }
    }
}
