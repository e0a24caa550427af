// Stand-in for the printer protocol stack (IXVEVO.Jarvis.DeviceSvcs / Discovery): the printer's resources an alert is acknowledged through.
namespace IXVEVO.Jarvis.DeviceSvcs.Ledm
{
    public static class WellKnownResources
    {
        /// <summary>
        /// The supplies: a supply alert is acknowledged with the supply's pending action.
        /// </summary>
        public static class ConsumableConfigDyn
        {
            public const string ResourceType = "ConsumableConfigDyn";
        }

        /// <summary>
        /// The printer's status: a status alert is acknowledged with the user's answer.
        /// </summary>
        public static class ProductStatusDyn
        {
            public const string ResourceType = "ProductStatusDyn";
        }
    }
}
