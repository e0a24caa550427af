// Stand-in for the vendor's portal web service (IXVEVO.Jarvis.SwaggerSvcs.Portal): the services a user is
// entitled to, as the portal's swagger client returns them.
namespace IXVEVO.Jarvis.SwaggerSvcs.Portal
{
    public class Services
    {
        public PlanInfo PlanInfo { get; set; }
    }
}
