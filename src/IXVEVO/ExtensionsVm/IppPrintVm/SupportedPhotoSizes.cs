/*
 * Builds the list of photo sizes offered for IPP printing: each entry pairs an identifier with a
 * name from the resource instance and a width and height in thousandths of an inch.
 */
using System.Collections.ObjectModel;
using HPResourceInstance.Abstractions;
using IXVEVO.ExtensionsVm.IppPrintVm.Abstractions;

namespace IXVEVO.ExtensionsVm.IppPrintVm
{
    /// <summary>
    /// The sizes a photo prints at on the paper: the whole page, or a photo size (in thousandths
    /// of an inch).
    /// </summary>
    public class SupportedPhotoSizes
    {
        private readonly IResourceInstance _resourceInstance;

        public SupportedPhotoSizes(IResourceInstance resourceInstance)
        {
            _resourceInstance = resourceInstance;
        }

        public void CreateCollection(ObservableCollection<IIppPhotoSize> collection)
        {
            // Clearing first means a second call replaces the entries rather than adding them
            // again.
            collection.Clear();
            // Full page has a 0 x 0 size, not a fixed photo size.
            collection.Add(new IppPhotoSize { IppIdentifier = PrintServicePhotoSize.psFullPage, LocalizedName = _resourceInstance.GetString("PageSizeAll"), PhotoSize = new RectSizeF(0, 0) });
            // 4 x 6 inches gives 4000 x 6000 thousandths of an inch.
            collection.Add(new IppPhotoSize { IppIdentifier = PrintServicePhotoSize.ps4x6, LocalizedName = _resourceInstance.GetString("PageSize4by6"), PhotoSize = new RectSizeF(4000, 6000) });
            collection.Add(new IppPhotoSize { IppIdentifier = PrintServicePhotoSize.ps5x7, LocalizedName = _resourceInstance.GetString("PageSize5by7"), PhotoSize = new RectSizeF(5000, 7000) });
        }
    }
}
