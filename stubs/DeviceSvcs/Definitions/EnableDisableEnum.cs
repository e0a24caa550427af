// Stand-in for the printer protocol stack (IXVEVO.Jarvis.DeviceSvcs / Discovery): a printer feature switched on or off.
namespace IXVEVO.Jarvis.DeviceSvcs.Definitions
{
    public enum EnableDisableEnum
    {
        Enable,
        Disable
    }
}
