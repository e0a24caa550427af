using System.Collections.Generic;
using IXVEVO.AppTracking.Abstractions;

namespace IXVEVO
{
    /// <summary>
    /// What Smart Tasks reports to the app's tracking.
    /// </summary>
    public static class SmartTasksEntryPoint
    {
        /// <summary>
        /// Reports the result of sending to a cloud destination, while tracking is on.
        /// </summary>
        public static void TrackCloudEvent(EventTracking trackingEvent, string destination, GenericTaskResult result)
        {
            TrackerSingleton.Instance?.PdsmqApi.ReportGeneratedAsync("cscr", "gotham", trackingEvent.ToString().ToLower(), "1.0",
                new Dictionary<string, string> { { "destination", destination }, { "result", result.ToString() } });
        }
    }
}
