/*
 * Fetches support and software download URLs as strings, and launches a URI asynchronously.
 */
using System.Threading.Tasks;

namespace IXVEVO.ExtensionsVm.Abstractions
{
    public interface ISupportViewModel
    {
        Task<string> GetSupportUrl();
        Task<string> GetSoftwareDownloadUrl();
        Task LaunchUri();
    }
}
