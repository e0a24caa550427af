// Stand-in for the printer protocol stack (IXVEVO.Jarvis.DeviceSvcs / Discovery): one alert of a printer's alert table, with the answers the user may give it.
using System.Collections.Generic;
using IXVEVO.Jarvis.DeviceSvcs.CdmBaseTypes.CloudServices;

namespace IXVEVO.Jarvis.DeviceSvcs.Definitions
{
    public class ProductAlert
    {
        public ProductStatusAlertIDEnum ProductStatusAlertId { get; set; }

        /// <summary>
        /// The alert's reference (its IORef) as text.
        /// </summary>
        public string StringId { get; set; }

        public AlertSeverity Severity { get; set; }

        /// <summary>
        /// A lower number comes first.
        /// </summary>
        public uint Priority { get; set; }

        /// <summary>
        /// The resource the alert is acknowledged through (WellKnownResources).
        /// </summary>
        public string ResourceType { get; set; }

        public List<AlertDetailTypeEnum> AlertDetailsTypesList { get; set; }

        public ProductAlertDetails ProductAlertDetails { get; set; }
    }
}
