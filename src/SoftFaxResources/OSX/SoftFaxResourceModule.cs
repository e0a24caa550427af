/*
 * Declares a resource module with the SoftFaxResources id, whose resources sit under a relative
 * localization path.
 */
using HPResourceInstance.Abstractions;

namespace SoftFaxResources.OSX
{
    public class SoftFaxResourceModule : ResourceModule
    {
        public SoftFaxResourceModule()
            : base(ResourceModuleId.SoftFaxResources)
        {
            RelativePath = ".Localization.Resources";
        }
    }
}
