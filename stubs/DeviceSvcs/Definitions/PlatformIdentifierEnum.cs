// Stand-in for the printer protocol stack (IXVEVO.Jarvis.DeviceSvcs / Discovery): the printer platforms the code tells apart.
namespace IXVEVO.Jarvis.DeviceSvcs.Definitions
{
    public enum PlatformIdentifierEnum
    {
        HP_PCL_WIFI,
        Vpm
    }
}
