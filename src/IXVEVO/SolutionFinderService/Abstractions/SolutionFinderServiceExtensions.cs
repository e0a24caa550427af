using System.Collections.Generic;
using System.Threading.Tasks;

namespace IXVEVO.SolutionFinderService.Abstractions
{
    /// <summary>
    /// The searches of a solutions page: abbreviated keeps the found solutions (and the product
    /// page) only, fallback takes solutions in other languages too; none is launched.
    /// </summary>
    public static class SolutionFinderServiceExtensions
    {
        public static Task<List<ISfsSolution>> GetSolutions(this ISolutionFinderService service, IDeviceStatusInfo device, bool abbreviated, bool fallback)
        {
            return service.GetSolutions(device, abbreviated, !fallback, false);
        }

        public static Task<List<ISfsSolution>> GetSolutions(this ISolutionFinderService service, IDeviceStatusInfo device, SfsRequest request, bool abbreviated, bool fallback)
        {
            return service.GetSolutions(device, request, abbreviated, !fallback, false);
        }
    }
}
