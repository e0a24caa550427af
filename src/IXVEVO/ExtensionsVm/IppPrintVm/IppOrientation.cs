using IXVEVO.ExtensionsVm.IppPrintVm.Abstractions;

namespace IXVEVO.ExtensionsVm.IppPrintVm
{
    /// <summary>
    /// An orientation of the page.
    /// </summary>
    public class IppOrientation : IIppOrientation
    {
        public OrientationSupported IppIdentifier { get; set; }

        public string LocalizedName { get; set; }
    }
}
