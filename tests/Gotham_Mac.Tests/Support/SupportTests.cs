/*
 * Checks the menu's support pages through Screen.Run and the requests the StartedProgram server's
 * services recorded: the support and help center addresses, the solution search for the printer's
 * status with the usage opt-in on and off, and the feedback form sent through Tracker. Settings
 * written to HPSmartSettings.xml are deleted in finally, so other tests start with no opt-in and
 * no feedback marked as sent.
 */
using System.Linq;
using System.Threading.Tasks;
using IXVEVO.AppTracking;
using StandInServices;
using Xunit;

namespace Gotham_Mac.Tests.Support
{
    /// <summary>
    /// The menu's support pages: support with the help center, the solutions for the printer's
    /// status, customer feedback.
    /// </summary>
    [Collection("Program")]
    public class SupportTests
    {
        private const string SettingsFile = "HPSmartSettings.xml";

        [Fact]
        public void SupportShowsTheIdentifiedProductsAddressAndTheHelpCentersLinks()
        {
            // shown[2] comes from Diagnose and Fix opened from Support, which lists the selected
            // printer's queue.
            var shown = Screen.Run("click Support", "show", "click Diagnose and Fix", "show").Split("window ");

            Assert.Contains("label SupportAddress \"http://127.0.0.1:8977/support/product/V1X23A?lc=en&cc=", shown[1]);
            Assert.Contains("label HelpCenter \"http://127.0.0.1:8977/helpcenter/us/en/?hpSmartCustom=", shown[1]);
            // The last product identification request carries the same product number that the
            // support address uses.
            Assert.Contains("V1X23A", StartedProgram.Server.Service<ProductIdentificationService>().Requests.Last());
            Assert.Contains("label Queue \"Print queue: IXVEVO_Velvo_Works_900\"", shown[2]);
        }

        [Fact]
        public async Task SolutionsAreFoundWithTheUsageOptInAndOtherwiseItIsOffered()
        {
            try
            {
                // The opt-in is saved as the string True under section "1"; with it on, Solutions
                // searches at once and lists what it found.
                await AppDelegate.AppSettings.SaveAppSetting(SettingsFile, "1", "AppUsageDataOptin", bool.TrueString);
                var found = Screen.Run("click Solutions", "show");
                Assert.Contains("label Found \"1 solution found for A cartridge is low\"", found);
                Assert.Contains("Check the estimated ink levels: ", found);
                var search = StartedProgram.Server.Service<SolutionFinderService>().Searches.Last();
                // The search string starts with the client and product and ends with the issue and
                // sub-issue for the printer's status, so the parameters between them are not
                // checked.
                Assert.StartsWith("?client=PrtCtrl-01&ProductNumber=V1X23A&", search);
                Assert.EndsWith("&PrtrIssue=DeviceStatus&PrtrSubIssue=StatusReplaceCartridgeInIH", search);

                // With the opt-in off, the page offers sharing and shows no solutions table.
                await AppDelegate.AppSettings.SaveAppSetting(SettingsFile, "1", "AppUsageDataOptin", bool.FalseString);
                var offered = Screen.Run("click Solutions", "show");
                Assert.Contains("label OptIn", offered);
                Assert.Contains("button \"Turn on sharing\"", offered);
                Assert.DoesNotContain("table Solutions", offered);
            }
            finally
            {
                await AppDelegate.AppSettings.DeleteAppSetting(SettingsFile, "AppUsageDataOptin");
            }
        }

        [Fact]
        public async Task FeedbackIsSentOnceBothRatingsAreChosenAndThenShownAsSent()
        {
            try
            {
                // The first Send is clicked before any rating, so it is reported as disabled;
                // after both ratings, the second Send goes through.
                var shown = Screen.Run("click Feedback", "click Send", "choose Recommend 9", "choose EaseOfUse 4", "type Comments Quick to print.", "click Send", "show");
                Assert.Contains("? Send is disabled", shown);
                Assert.Contains("label ThankYou", shown);
                // Single also shows that the form was sent exactly once.
                var sent = Tracker.Instance.PdsmqApi.Events.Single(e => e.Kind == "FormSubmitted" && e.Name == "customer_feedback");
                Assert.Equal("9", sent.Fields["rating_nps"]);
                Assert.Equal("4", sent.Fields["rating_ease_of_use"]);
                Assert.Equal("Quick to print.", sent.Fields["comments"]);

                // CustomerFeedbackComplete keeps the page in its sent state on a later visit, with
                // Send disabled.
                var again = Screen.Run("click Feedback", "show");
                Assert.Contains("label AlreadySent", again);
                Assert.Contains("button Send \"Send\" (disabled)", again);
            }
            finally
            {
                // Deleting CustomerFeedbackComplete lets other runs see the form as not yet sent.
                await AppDelegate.AppSettings.DeleteAppSetting(SettingsFile, "CustomerFeedbackComplete");
            }
        }
    }
}
