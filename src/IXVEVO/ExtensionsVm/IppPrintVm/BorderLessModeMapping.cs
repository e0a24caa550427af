/*
 * Fills a list of the two borderless choices, each pairing the IPP boolean with its localized
 * label.
 */
using System.Collections.ObjectModel;
using HPResourceInstance.Abstractions;
using IXVEVO.ExtensionsVm.IppPrintVm.Abstractions;

namespace IXVEVO.ExtensionsVm.IppPrintVm
{
    /// <summary>
    /// Printing with borders, or to the edges of the paper.
    /// </summary>
    public class BorderLessModeMapping
    {
        private readonly IResourceInstance _resourceInstance;

        public BorderLessModeMapping(IResourceInstance resourceInstance)
        {
            _resourceInstance = resourceInstance;
        }

        /// <summary>
        /// Clears first so that refilling the same collection does not double it; off (false)
        /// always comes before on (true).
        /// </summary>
        public void CreateCollection(ObservableCollection<IIppBorderLessMode> collection)
        {
            collection.Clear();
            collection.Add(new IppBorderLessMode { IppIdentifier = false, LocalizedName = _resourceInstance.GetString("IppBorderless_Off") });
            collection.Add(new IppBorderLessMode { IppIdentifier = true, LocalizedName = _resourceInstance.GetString("IppBorderless_On") });
        }
    }
}
