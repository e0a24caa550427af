// Stand-in for the printer protocol stack (IXVEVO.Jarvis.DeviceSvcs / Discovery): an alert a stand-in printer raises.
using IXVEVO.Jarvis.DeviceSvcs.Definitions;

namespace IXVEVO.Jarvis.DeviceSvcs.StandIn
{
    public class StandInAlert
    {
        public StatusType Status { get; set; }

        public ProductStatusAlertIDEnum AlertId { get; set; }

        public string IoRef { get; set; }

        /// <summary>
        /// An error stops printing; any other alert is a warning.
        /// </summary>
        public bool IsError { get; set; }

        public ProductAlertDetails Details { get; set; }
    }
}
