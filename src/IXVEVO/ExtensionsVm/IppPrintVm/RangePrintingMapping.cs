/*
 * Rebuilds a bound list of page-range choices, "all", "current" and "range", pairing each
 * identifier string with its text from the resource instance.
 */
using System.Collections.ObjectModel;
using HPResourceInstance.Abstractions;
using IXVEVO.ExtensionsVm.IppPrintVm.Abstractions;

namespace IXVEVO.ExtensionsVm.IppPrintVm
{
    /// <summary>
    /// Which pages print: all, the one shown, or a range the user types.
    /// </summary>
    public class RangePrintingMapping
    {
        private readonly IResourceInstance _resourceInstance;

        public RangePrintingMapping(IResourceInstance resourceInstance)
        {
            _resourceInstance = resourceInstance;
        }

        public void CreateCollection(ObservableCollection<IIppRangePrinting> collection)
        {
            // The "all" identifier is the value PrintSettings.Reset gives RangePrinting by
            // default. Clearing first stops repeated calls from adding duplicates.
            collection.Clear();
            collection.Add(new IppRangePrinting { IppIdentifier = "all", LocalizedName = _resourceInstance.GetString("IppRange_all") });
            collection.Add(new IppRangePrinting { IppIdentifier = "current", LocalizedName = _resourceInstance.GetString("IppRange_current") });
            collection.Add(new IppRangePrinting { IppIdentifier = "range", LocalizedName = _resourceInstance.GetString("IppRange_range") });
        }
    }
}
