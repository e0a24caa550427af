/*
 * Fills a list of the two colour choices, each pairing the IPP keyword with its localized label,
 * on every call.
 */
using System.Collections.ObjectModel;
using HPResourceInstance.Abstractions;
using IXVEVO.ExtensionsVm.IppPrintVm.Abstractions;

namespace IXVEVO.ExtensionsVm.IppPrintVm
{
    /// <summary>
    /// The colour modes offered, by their IPP names.
    /// </summary>
    public class ColorModeMapping
    {
        private readonly IResourceInstance _resourceInstance;

        public ColorModeMapping(IResourceInstance resourceInstance)
        {
            _resourceInstance = resourceInstance;
        }

        /// <summary>
        /// Clears first so that a refill does not duplicate items; colour always comes before
        /// monochrome.
        /// </summary>
        public void CreateCollection(ObservableCollection<IIppColorMode> collection)
        {
            collection.Clear();
            collection.Add(new IppColorMode { IppIdentifier = "color", LocalizedName = _resourceInstance.GetString("ColorString") });
            collection.Add(new IppColorMode { IppIdentifier = "monochrome", LocalizedName = _resourceInstance.GetString("IppColorMode_monochrome") });
        }
    }
}
