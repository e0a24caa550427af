// Stand-in for the printer protocol stack (IXVEVO.Jarvis.DeviceSvcs / Discovery): a printer feature switched on or off; the two spellings
// of each are one value.
namespace IXVEVO.Jarvis.DeviceSvcs.Definitions
{
    public enum EnableDisableEnum
    {
        Disabled,
        Enabled,
        Disable = Disabled,
        Enable = Enabled
    }
}
