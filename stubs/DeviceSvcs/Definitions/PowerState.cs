// Stand-in for the printer protocol stack (IXVEVO.Jarvis.DeviceSvcs / Discovery): whether a printer's radio is on.
namespace IXVEVO.Jarvis.DeviceSvcs.Definitions
{
    public enum PowerState
    {
        Unknown,
        On
    }
}
