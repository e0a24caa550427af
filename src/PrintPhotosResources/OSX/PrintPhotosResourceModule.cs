using HPResourceInstance.Abstractions;

namespace PrintPhotosResources.OSX
{
    /// <summary>
    /// Print photos resource module.
    /// </summary>
    public class PrintPhotosResourceModule : ResourceModule
    {
        /// <summary>
        /// Initializes a new instance of the <see
        /// cref="PrintPhotosResources.OSX.PrintPhotosResourceModule"/> class.
        /// </summary>
        public PrintPhotosResourceModule () : base (ResourceModuleId.PRINT_PHOTOS)
        {
            // Assigned after the base constructor has run, so this relative path replaces any
            // value the base class set for this module.
            RelativePath = ".Localization.Resources";
        }
    }
}
