/*
 * Defines a resource module with the PsDrSoftwareResource id, fixing its relative path at
 * construction.
 */
using HPResourceInstance.Abstractions;

namespace PsDrSoftwareResources.OSX
{
    public class PsDrSoftwareResourceModule : ResourceModule
    {      
        public PsDrSoftwareResourceModule() : base(ResourceModuleId.PsDrSoftwareResource)
        {
            // Assigned after the base constructor runs, so this value replaces any path the base
            // set.
            this.RelativePath = ".Localization.Resources";
        }
    }
}
