// Stand-in for the printer protocol stack (IXVEVO.Jarvis.DeviceSvcs / Discovery): one supply (cartridge, tank, toner) as the printer reports it.
using System.Collections.Generic;

namespace IXVEVO.Jarvis.DeviceSvcs.Definitions
{
    public class SupplyData
    {
        public bool IsSubscription { get; set; }

        public bool IsTriColor { get; set; }

        public SupplyCodes SupplyCode { get; set; }

        /// <summary>
        /// Colour(s) in hex, comma separated when the supply holds several.
        /// </summary>
        public string SupplyColor { get; set; }

        public string SupplyName { get; set; }

        public string SupplyFamilyName { get; set; }

        public string SupplyId { get; set; }

        public string SupplyInstalled { get; set; }

        public string SupplyLabelCode { get; set; }

        /// <summary>
        /// Level in percent.
        /// </summary>
        public int SupplyLevel { get; set; }

        public string SupplySerialNumber { get; set; }

        public StatusType SupplyState { get; set; }

        public List<string> SupplySupportedList { get; set; }

        /// <summary>
        /// "ink", "inkTank", "toner", ...
        /// </summary>
        public string SupplyType { get; set; }

        public PendingConsumableActionData PendingActionData { get; set; }

        public RechargeStateData RechargeStateData { get; set; }
    }
}
