// Stand-in for the printer protocol stack (IXVEVO.Jarvis.DeviceSvcs / Discovery): the recharge state of a rechargeable toner supply.
namespace IXVEVO.Jarvis.DeviceSvcs.Definitions
{
    public class RechargeStateData
    {
        public int NumRechargesAllowed { get; set; }
    }
}
