/*
 * Defines a resource module for ScanCapture whose relative resource path is set to
 * ".Localization.Resources".
 */
using HPResourceInstance.Abstractions;

namespace ScanCaptureResources
{
    public class ScanCaptureResourceModule : ResourceModule
    {
        public ScanCaptureResourceModule()
            : base(ResourceModuleId.ScanCapture)
        {
            this.RelativePath = ".Localization.Resources";
        }
    }
}
