/*
 * Fills a bound list with the fit-page choices "fit" then "crop", each paired with its text from
 * the resource instance. "fit" is also the FitPage value that PrintSettings.Reset gives by
 * default.
 */
using System.Collections.ObjectModel;
using HPResourceInstance.Abstractions;
using IXVEVO.ExtensionsVm.IppPrintVm.Abstractions;

namespace IXVEVO.ExtensionsVm.IppPrintVm
{
    /// <summary>
    /// How a picture fits the paper: shrunk to fit, or cropped to fill it.
    /// </summary>
    public class FitPageMapping
    {
        private readonly IResourceInstance _resourceInstance;

        public FitPageMapping(IResourceInstance resourceInstance)
        {
            _resourceInstance = resourceInstance;
        }

        public void CreateCollection(ObservableCollection<IIppFitPage> collection)
        {
            // Clearing the same collection instead of replacing it keeps any binding valid, and
            // calling it again gives no duplicates.
            collection.Clear();
            collection.Add(new IppFitPage { IppIdentifier = "fit", LocalizedName = _resourceInstance.GetString("IppFitPage_fit") });
            collection.Add(new IppFitPage { IppIdentifier = "crop", LocalizedName = _resourceInstance.GetString("IppFitPage_crop") });
        }
    }
}
