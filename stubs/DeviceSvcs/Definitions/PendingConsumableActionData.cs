// Stand-in for the printer protocol stack (IXVEVO.Jarvis.DeviceSvcs / Discovery): an action the printer waits for on a supply (none are modelled).
namespace IXVEVO.Jarvis.DeviceSvcs.Definitions
{
    public class PendingConsumableActionData
    {
    }
}
