// Stand-in for the vendor's portal web service (IXVEVO.Jarvis.SwaggerSvcs.Portal): the level of a user's plan.
namespace IXVEVO.Jarvis.SwaggerSvcs.Portal
{
    public enum Program_level
    {
        Free
    }
}
