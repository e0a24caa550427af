// Stand-in for the printer protocol stack (IXVEVO.Jarvis.DeviceSvcs / Discovery): what the printer is used for, as its usage data collection setting records it.
namespace IXVEVO.Jarvis.DeviceSvcs.Definitions
{
    public enum DevicePurposeEnum
    {
        Undefined,
        Business,
        HomeBusiness,
        HomePersonal,
        HomeTelecommuter,
        HomeWorkUse
    }
}
