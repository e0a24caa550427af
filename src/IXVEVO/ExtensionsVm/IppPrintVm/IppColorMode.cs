using IXVEVO.ExtensionsVm.IppPrintVm.Abstractions;

namespace IXVEVO.ExtensionsVm.IppPrintVm
{
    /// <summary>
    /// A colour mode, by its IPP name.
    /// </summary>
    public class IppColorMode : IIppColorMode
    {
        public string IppIdentifier { get; set; }

        public string LocalizedName { get; set; }
    }
}
