// Stand-in for the printer protocol stack (IXVEVO.Jarvis.DeviceSvcs / Discovery): one status the printer reports with its alerts (no members used yet).
namespace IXVEVO.Jarvis.DeviceSvcs.CdmBaseTypes.CloudServices
{
    public class ProductStatus
    {
    }
}
