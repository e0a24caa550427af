/*
 * Returns download software information as a string, asynchronously.
 */
using System.Threading.Tasks;

namespace IXVEVO.ExtensionsVm.Abstractions
{
    public interface IGetFullFeatureSoftware
    {
        Task<string> GetDownloadSoftwareInfo();
    }
}
