// Stand-in for the printer protocol stack (IXVEVO.Jarvis.DeviceSvcs / Discovery): whether a printer can take part in the ink subscription (NO: not known to).
namespace IXVEVO.Jarvis.DeviceSvcs.Definitions
{
    public enum InstantInkCapability
    {
        NO,
        CONFIGURE,
        MAYBE
    }
}
