// Stand-in for the printer protocol stack (IXVEVO.Jarvis.DeviceSvcs / Discovery): what the user answers to a supply's pending action.
namespace IXVEVO.Jarvis.DeviceSvcs.Definitions
{
    public enum ConsumableStateActionEnum
    {
        Unknown,
        Acknowledge
    }
}
