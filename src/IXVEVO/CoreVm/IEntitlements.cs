/*
 * Fetches a user's entitlement Services, optionally through an explicit IHttpProvider; userId
 * defaults to null in both overloads.
 */
using System.Threading.Tasks;
using IXVEVO.Jarvis.Http;
using IXVEVO.Jarvis.SwaggerSvcs.Portal;

namespace IXVEVO.CoreVm
{
    public interface IEntitlements
    {
        Task<Services> GetEntitlements(IHttpProvider http, string userId = null);
        Task<Services> GetEntitlements(string userId = null);
        MosaicSwaggerClient SwaggerClient { get; }
        IHttpProvider HttpProvider { get; set; }
    }
}
