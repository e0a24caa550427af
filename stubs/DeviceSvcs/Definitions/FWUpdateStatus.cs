// Stand-in for the printer protocol stack (IXVEVO.Jarvis.DeviceSvcs / Discovery): where the printer's firmware update stands.
namespace IXVEVO.Jarvis.DeviceSvcs.Definitions
{
    public enum FWUpdateStatus
    {
        none,
        Idle,
        Disabled,
        Available,
        notAccepted
    }
}
