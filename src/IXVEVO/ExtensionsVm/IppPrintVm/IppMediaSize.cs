using IXVEVO.ExtensionsVm.IppPrintVm.Abstractions;

namespace IXVEVO.ExtensionsVm.IppPrintVm
{
    /// <summary>
    /// A paper size: its IPP name, the name shown, its size in hundredths of a millimetre.
    /// </summary>
    public class IppMediaSize : IIppMediaSize
    {
        public string IppIdentifier { get; set; }

        public string LocalizedName { get; set; }

        public RectSizeF MediaSize { get; set; }
    }
}
