/*
 * Supplies one shared usage tracker, created on first use.
 */
using IXVEVO.UsageTracking.Abstractions;
namespace IXVEVO.UsageTracking
{
    public class UsageTracker : UsageTracker_Base, IUsageTracker
    {
        static IUsageTracker _instance;
        /// <summary>
        /// Hides the base class's Instance; later reads return the same object.
        /// </summary>
        public static new IUsageTracker Instance => _instance ?? (_instance = new UsageTracker());

    }
}
