using IXVEVO.ExtensionsVm.IppPrintVm.Abstractions;

namespace IXVEVO.ExtensionsVm.IppPrintVm
{
    /// <summary>
    /// A private pickup mode of the job.
    /// </summary>
    public class IppPrivatePickupMode : IIppPrivatePickupMode
    {
        public PrivatePickupMode IppIdentifier { get; set; }

        public string LocalizedName { get; set; }
    }
}
