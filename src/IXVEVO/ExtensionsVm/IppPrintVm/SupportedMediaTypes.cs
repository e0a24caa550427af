using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using HPResourceInstance.Abstractions;
using IXVEVO.ExtensionsVm.IppPrintVm.Abstractions;

namespace IXVEVO.ExtensionsVm.IppPrintVm
{
    /// <summary>
    /// The paper types the print page knows, by their IPP names.
    /// </summary>
    public class SupportedMediaTypes
    {
        public SupportedMediaTypes(IResourceInstance resourceInstance)
        {
            SupportedMediaTypesList = new[] { "stationery", "photographic-glossy", "photographic-matte" }
                .Select(id => (IIppMediaType)new IppMediaType { IppIdentifier = id, LocalizedName = resourceInstance.GetString("IppMediaType_" + id) })
                .ToList();
        }

        public List<IIppMediaType> SupportedMediaTypesList { get; }

        public List<string> ToStringList()
        {
            return SupportedMediaTypesList.Select(t => t.IppIdentifier).ToList();
        }

        /// <summary>
        /// Fills the collection with the known types the printer supports (all of them when it
        /// names none).
        /// </summary>
        public void CreateCollection(ObservableCollection<IIppMediaType> collection, List<string> supported)
        {
            collection.Clear();
            foreach (var type in SupportedMediaTypesList.Where(t => supported == null || supported.Contains(t.IppIdentifier)))
            {
                collection.Add(type);
            }
        }
    }
}
