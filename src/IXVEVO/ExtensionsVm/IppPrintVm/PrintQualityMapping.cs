/*
 * Rebuilds a bound list of print quality choices, each holding an enum value and the text the
 * resource instance gives for its key.
 */
using System.Collections.ObjectModel;
using HPResourceInstance.Abstractions;
using IXVEVO.ExtensionsVm.IppPrintVm.Abstractions;

namespace IXVEVO.ExtensionsVm.IppPrintVm
{
    /// <summary>
    /// The print qualities offered: draft, normal, best.
    /// </summary>
    public class PrintQualityMapping
    {
        private readonly IResourceInstance _resourceInstance;

        public PrintQualityMapping(IResourceInstance resourceInstance)
        {
            _resourceInstance = resourceInstance;
        }

        public void CreateCollection(ObservableCollection<IIppPrintQuality> collection)
        {
            // Clearing first keeps the caller's collection object, so a view bound to it sees the
            // refill and a second call does not append duplicates.
            collection.Clear();
            // Entries are added draft, normal, high, and that is the order they appear in any list
            // bound to this collection.
            collection.Add(new IppPrintQuality { PrintQualityEnum = PrintQualitySupported.Draft, LocalizedName = _resourceInstance.GetString("IppPrintQuality_Draft") });
            collection.Add(new IppPrintQuality { PrintQualityEnum = PrintQualitySupported.Normal, LocalizedName = _resourceInstance.GetString("IppPrintQuality_Normal") });
            collection.Add(new IppPrintQuality { PrintQualityEnum = PrintQualitySupported.High, LocalizedName = _resourceInstance.GetString("IppPrintQuality_High") });
        }
    }
}
