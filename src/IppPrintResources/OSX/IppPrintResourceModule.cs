/*
 * Defines a resource module built with the IppPrint id, setting its RelativePath to the
 * localization resources suffix.
 */
using HPResourceInstance.Abstractions;

namespace IppPrintResources.OSX
{
    public class IppPrintResourceModule : ResourceModule
    {
        public IppPrintResourceModule() : base(ResourceModuleId.IppPrint)
        {
            this.RelativePath = ".Localization.Resources";
        }
    }
}
