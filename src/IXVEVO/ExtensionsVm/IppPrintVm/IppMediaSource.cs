using IXVEVO.ExtensionsVm.IppPrintVm.Abstractions;

namespace IXVEVO.ExtensionsVm.IppPrintVm
{
    /// <summary>
    /// A paper source, by its IPP name.
    /// </summary>
    public class IppMediaSource : IIppMediaSource
    {
        public string IppIdentifier { get; set; }

        public string LocalizedName { get; set; }
    }
}
