using IXVEVO.ExtensionsVm.IppPrintVm.Abstractions;

namespace IXVEVO.ExtensionsVm.IppPrintVm
{
    /// <summary>
    /// The sides printed, by their IPP name.
    /// </summary>
    public class IppDuplexPrinting : IIppDuplexPrinting
    {
        public string IppIdentifier { get; set; }

        public string LocalizedName { get; set; }
    }
}
