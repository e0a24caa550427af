using IXVEVO.ExtensionsVm.IppPrintVm.Abstractions;

namespace IXVEVO.ExtensionsVm.IppPrintVm
{
    /// <summary>
    /// Printing to the edges of the paper, or not.
    /// </summary>
    public class IppBorderLessMode : IIppBorderLessMode
    {
        public bool IppIdentifier { get; set; }

        public string LocalizedName { get; set; }
    }
}
