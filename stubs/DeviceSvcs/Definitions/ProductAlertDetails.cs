// Stand-in for the printer protocol stack (IXVEVO.Jarvis.DeviceSvcs / Discovery): the details a printer gives with an alert.
using System.Collections.Generic;
using IXVEVO.Jarvis.DeviceSvcs.Ledm;

namespace IXVEVO.Jarvis.DeviceSvcs.Definitions
{
    public class ProductAlertDetails
    {
        public AlertDetailsConsumableTypeEnum AlertDetailsConsumableType { get; set; }

        public AlertDetailsDoorCoverLocationEnum AlertDetailsDoorCoverLocationType { get; set; }

        public AlertDetailsJamLocationEnum AlertDetailsJamLocationType { get; set; }

        public AlertDetailsInputBinEnum AlertDetailsInputBinType { get; set; }

        public AlertDetailsSubscriptionErrorEnum AlertDetailsSubscriptionError { get; set; }

        /// <summary>
        /// The colour of the supply the alert is about ("Black", "Cyan", ...); null for an alert about
        /// no supply.
        /// </summary>
        public string AlertDetailsMarkerColor { get; set; }

        /// <summary>
        /// The answers the printer takes; an acknowledgment sends the chosen one.
        /// </summary>
        public List<UserAction> AlertDetailUserActionType { get; set; }
    }
}
