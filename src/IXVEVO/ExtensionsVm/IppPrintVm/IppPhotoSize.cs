using IXVEVO.ExtensionsVm.IppPrintVm.Abstractions;

namespace IXVEVO.ExtensionsVm.IppPrintVm
{
    /// <summary>
    /// A photo size on the paper, its size in thousandths of an inch.
    /// </summary>
    public class IppPhotoSize : IIppPhotoSize
    {
        public PrintServicePhotoSize IppIdentifier { get; set; }

        public string LocalizedName { get; set; }

        public RectSizeF PhotoSize { get; set; }
    }
}
