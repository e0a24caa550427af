/*
 * Builds the sides choices from the three known IPP keywords, keeping those in the printer's list
 * and labelling each from resources.
 */
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Linq;
using HPResourceInstance.Abstractions;
using IXVEVO.ExtensionsVm.IppPrintVm.Abstractions;

namespace IXVEVO.ExtensionsVm.IppPrintVm
{
    /// <summary>
    /// The sides offered, by their IPP names: those the printer names, else all.
    /// </summary>
    public class DuplexPrintingMapping
    {
        private readonly IResourceInstance _resourceInstance;

        public DuplexPrintingMapping(IResourceInstance resourceInstance)
        {
            _resourceInstance = resourceInstance;
        }

        public void CreateCollection(ObservableCollection<IIppDuplexPrinting> collection, List<string> supported)
        {
            collection.Clear();
            // A null list keeps all three and an empty one none. Order always follows this array,
            // and names outside the three are ignored: supported two-sided-short-edge and
            // one-sided gives one-sided, then short edge.
            foreach (var sides in new[] { "one-sided", "two-sided-long-edge", "two-sided-short-edge" }.Where(id => supported == null || supported.Contains(id)))
            {
                collection.Add(new IppDuplexPrinting { IppIdentifier = sides, LocalizedName = _resourceInstance.GetString(sides == "one-sided" ? "DuplexOff" : sides == "two-sided-long-edge" ? "DuplexLongEdge" : "DuplexShortEdge") });
            }
        }
    }
}
