/*
 * Checks that tracked events reach the tracker's PdsmqApi only while the user has opted in: opting
 * in makes TrackerSingleton.Instance the shared Tracker, and opting out sets it to null.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using IXVEVO.AppTracking;
using IXVEVO.AppTracking.Abstractions;
using Xunit;

namespace Gotham_Mac.Tests.ViewModels
{
    [Collection("Program")]
    public class TrackingTests
    {
        [Fact]
        public async Task EventsAreRecordedOnlyWhileOptedIn()
        {
            var tracker = Tracker.Instance;
            var api = tracker.PdsmqApi;

            await TrackerSingleton.SetUserOptInAsync(true);
            Assert.Same(tracker, TrackerSingleton.Instance);
            await TrackerSingleton.Instance.TrackDriverInstall("success", "12", new Dictionary<string, string> { { "model", "stand-in" } });
            var sent = api.Events.Last();
            Assert.Equal("driverinstall_summary", sent.Name);
            Assert.Equal("12", sent.Fields["duration"]);

            await TrackerSingleton.SetUserOptInAsync(false);
            Assert.Null(TrackerSingleton.Instance);
            var count = api.Events.Count;
            // The tracker captured before opt-out is called directly, since Instance is now null;
            // the unchanged event count shows the event was dropped.
            await tracker.TrackDriverInstall("success", "13", new Dictionary<string, string>());
            Assert.Equal(count, api.Events.Count);
        }
    }
}
