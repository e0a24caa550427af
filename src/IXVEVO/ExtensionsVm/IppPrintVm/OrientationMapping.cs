/*
 * Rebuilds a bound list of orientation choices, portrait then landscape, each holding the
 * orientation value and its text from the resource instance.
 */
using System.Collections.ObjectModel;
using HPResourceInstance.Abstractions;
using IXVEVO.ExtensionsVm.IppPrintVm.Abstractions;

namespace IXVEVO.ExtensionsVm.IppPrintVm
{
    /// <summary>
    /// The orientations offered.
    /// </summary>
    public class OrientationMapping
    {
        private readonly IResourceInstance _resourceInstance;

        public OrientationMapping(IResourceInstance resourceInstance)
        {
            _resourceInstance = resourceInstance;
        }

        public void CreateCollection(ObservableCollection<IIppOrientation> collection)
        {
            // The collection is cleared in place, not replaced, so bindings to it stay valid and a
            // repeated call never leaves duplicates.
            collection.Clear();
            collection.Add(new IppOrientation { IppIdentifier = OrientationSupported.Portrait, LocalizedName = _resourceInstance.GetString("IppOrientation_Portrait") });
            collection.Add(new IppOrientation { IppIdentifier = OrientationSupported.LandScape, LocalizedName = _resourceInstance.GetString("IppOrientation_LandScape") });
        }
    }
}
