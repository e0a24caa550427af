/*
 * Defines a resource module tied to ResourceModuleId.SmartTasksAC, whose constructor sets
 * RelativePath to ".Localization.Resources".
 */
using IXVEVO.SmartAppVm;
using HPResourceInstance.Abstractions;

namespace SmartTasksACResources.OSX
{
    public class SmartTasksACResourceModule : ResourceModule
    {
        public SmartTasksACResourceModule() : base(ResourceModuleId.SmartTasksAC)
        {
            RelativePath = ".Localization.Resources";
        }
    }
}
