/*
 * Holds one process-wide IUsageTracker, which is null until Register sets or replaces it, and a
 * ShouldCollectUsageData flag that starts as true. Neither value is guarded by a lock.
 */
using IXVEVO.AppTracking.Abstractions;

namespace IXVEVO.UsageTracking.Abstractions
{
    public class UsageTrackerSingleton
    {
        private static bool _shouldCollectUsageData = true;

        public static bool ShouldCollectUsageData
        {
            get { return _shouldCollectUsageData; }
            set { _shouldCollectUsageData = value; }
        }

        private static IUsageTracker _instance = null;
        public static IUsageTracker Instance
        {
            get => _instance;
        }

        public static void Register(IUsageTracker iUsageTracker)
        {
            _instance = iUsageTracker;
        }
    }
}
