// Stand-in for the printer protocol stack (IXVEVO.Jarvis.DeviceSvcs / Discovery): whether a printer makes
// several copies of a job.
namespace IXVEVO.Jarvis.DeviceSvcs
{
    public class CopiesCapability
    {
        public bool SupportsCopies { get; set; }
    }
}
