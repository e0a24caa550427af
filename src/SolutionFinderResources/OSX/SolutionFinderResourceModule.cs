/*
 * Defines a resource module that passes its solution-finder id to the base constructor, then sets
 * a relative resource path.
 */
using HPResourceInstance.Abstractions;

namespace SolutionFinderResources.OSX
{
    public class SolutionFinderResourceModule : ResourceModule
    {
        public SolutionFinderResourceModule() : base(ResourceModuleId.SolutionFinder)
        {
            this.RelativePath = ".Localization.Resources";
        }
    }
}
