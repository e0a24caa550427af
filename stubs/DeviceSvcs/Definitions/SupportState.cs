// Stand-in for the printer protocol stack (IXVEVO.Jarvis.DeviceSvcs / Discovery): whether a printer supports a protocol or feature (No: not known to).
namespace IXVEVO.Jarvis.DeviceSvcs.Definitions
{
    public enum SupportState
    {
        No,
        supported,
        Good
    }
}
