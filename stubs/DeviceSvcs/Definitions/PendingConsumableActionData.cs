// Stand-in for the printer protocol stack (IXVEVO.Jarvis.DeviceSvcs / Discovery): an action the printer waits for on a supply, such as the acknowledgment of a low level.
namespace IXVEVO.Jarvis.DeviceSvcs.Definitions
{
    public class PendingConsumableActionData
    {
        public string AcknowledgementType { get; set; }

        public ConsumableLableCodesEnum SupplyColor { get; set; }

        public StatusType SupplyState { get; set; }

        /// <summary>
        /// The support message code of the supply's problem; 0 for none.
        /// </summary>
        public int SupportMsg { get; set; }

        public ConsumableStateActionEnum DefaultAction { get; set; }

        /// <summary>
        /// The action the user chose, sent with the acknowledgment.
        /// </summary>
        public ConsumableStateActionEnum SelectedAction { get; set; }
    }
}
