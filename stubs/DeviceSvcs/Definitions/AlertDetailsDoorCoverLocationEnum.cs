// Stand-in for the printer protocol stack (IXVEVO.Jarvis.DeviceSvcs / Discovery): which door an alert is about (NonEditORDefault: none given).
namespace IXVEVO.Jarvis.DeviceSvcs.Definitions
{
    public enum AlertDetailsDoorCoverLocationEnum
    {
        NonEditORDefault,
        FrontDoor,
        RearOutputDoor,
        DuplexDoor
    }
}
