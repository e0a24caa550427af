// Stand-in for the vendor's crash-reporting cloud (IXVEVO.CrashTracker): the type MainClass names; the
// report itself is written by SmartCrashTracker.
namespace IXVEVO.CrashTracker
{
    public class EventHubDataService
    {
    }
}
