using IXVEVO.ExtensionsVm.IppPrintVm.Abstractions;

namespace IXVEVO.ExtensionsVm.IppPrintVm
{
    /// <summary>
    /// How the picture fits the paper: "fit" or "crop".
    /// </summary>
    public class IppFitPage : IIppFitPage
    {
        public string IppIdentifier { get; set; }

        public string LocalizedName { get; set; }
    }
}
