// Stand-in for the vendor's portal web service (IXVEVO.Jarvis.SwaggerSvcs.Portal): the plan a user's entitlements come with.
namespace IXVEVO.Jarvis.SwaggerSvcs.Portal
{
    public class PlanInfo
    {
        public Program_level? ProgramLevel { get; set; }
    }
}
