using IXVEVO.ExtensionsVm.IppPrintVm.Abstractions;

namespace IXVEVO.ExtensionsVm.IppPrintVm
{
    /// <summary>
    /// Which pages print: "all", "current" or "range".
    /// </summary>
    public class IppRangePrinting : IIppRangePrinting
    {
        public string IppIdentifier { get; set; }

        public string LocalizedName { get; set; }
    }
}
