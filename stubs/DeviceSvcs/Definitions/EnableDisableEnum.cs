// Stand-in for the printer protocol stack (IXVEVO.Jarvis.DeviceSvcs / Discovery): a setting a printer turns on or off.
namespace IXVEVO.Jarvis.DeviceSvcs.Definitions
{
    public enum EnableDisableEnum
    {
        Disabled,
        Enabled,
        Disable,
        Enable
    }
}
