// Stand-in for the printer protocol stack (IXVEVO.Jarvis.DeviceSvcs / Discovery): the printer's cloud services registration resource (no members used).
namespace IXVEVO.Jarvis.DeviceSvcs.CdmBaseTypes.CloudServices
{
    public class CloudServices
    {
    }
}
