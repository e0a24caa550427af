// Stand-in for the printer protocol stack (IXVEVO.Jarvis.DeviceSvcs / Discovery): the platform a printer is built on.
namespace IXVEVO.Jarvis.DeviceSvcs.Definitions
{
    public enum PlatformIdentifierEnum
    {
        Vpm
    }
}
