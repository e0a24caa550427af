// Stand-in for the printer protocol stack (IXVEVO.Jarvis.DeviceSvcs / Discovery): one status a printer reports.
namespace IXVEVO.Jarvis.DeviceSvcs.Definitions
{
    public class ProductStatus
    {
        public StatusType StatusCategory { get; set; }
    }
}
