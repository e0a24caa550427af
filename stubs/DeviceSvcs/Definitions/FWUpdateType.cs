// Stand-in for the printer protocol stack (IXVEVO.Jarvis.DeviceSvcs / Discovery): the kind of firmware update the printer offers.
namespace IXVEVO.Jarvis.DeviceSvcs.Definitions
{
    public enum FWUpdateType
    {
        NULL,
        Force
    }
}
