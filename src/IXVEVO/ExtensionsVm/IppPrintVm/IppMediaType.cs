using IXVEVO.ExtensionsVm.IppPrintVm.Abstractions;

namespace IXVEVO.ExtensionsVm.IppPrintVm
{
    /// <summary>
    /// A paper type, by its IPP name.
    /// </summary>
    public class IppMediaType : IIppMediaType
    {
        public string IppIdentifier { get; set; }

        public string LocalizedName { get; set; }
    }
}
