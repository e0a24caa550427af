// Stand-in for the printer protocol stack (IXVEVO.Jarvis.DeviceSvcs / Discovery): the printer documents alerts belong to.
namespace IXVEVO.Jarvis.DeviceSvcs.Ledm
{
    public class WellKnownResources
    {
        public static readonly WellKnownResources ProductStatusDyn = new WellKnownResources("ProductStatusDyn");

        private WellKnownResources(string resourceType)
        {
            ResourceType = resourceType;
        }

        public string ResourceType { get; }
    }
}
