// Stand-in for the printer protocol stack (IXVEVO.Jarvis.DeviceSvcs / Discovery): one alert of the printer's alert table, with the answers the user may give it.
using System.Collections.Generic;
using IXVEVO.Jarvis.DeviceSvcs.CdmBaseTypes.CloudServices;

namespace IXVEVO.Jarvis.DeviceSvcs.Definitions
{
    public class ProductAlert
    {
        public ProductStatusAlertIDEnum ProductStatusAlertId { get; set; }

        /// <summary>
        /// The printer document the alert belongs to.
        /// </summary>
        public string ResourceType { get; set; }

        public List<AlertDetailTypeEnum> AlertDetailsTypesList { get; set; }

        public ProductAlertDetails ProductAlertDetails { get; set; }
    }
}
