/*
 * Defines device status icons and a composite status view-model contract. The contract pairs a
 * printer status and IoRef with alert details, association, supply type, driver-install and
 * progress-ring flags, all settable.
 */
using IXVEVO.Jarvis.DeviceSvcs;
using IXVEVO.Jarvis.DeviceSvcs.Definitions;

namespace IXVEVO.CoreVm
{
    /// <summary>
    /// The Cloud members repeat the first five states, each five positions higher: Ready is 0 and
    /// CloudReady is 5, CatridgeMissing is 4 and CloudCatridgeMissing is 9.
    /// </summary>
    public enum DeviceStatusIconEnum
    {
        Ready,
        Warning,
        Error,
        NotReady,
        CatridgeMissing,
        CloudReady,
        CloudWarning,
        CloudError,
        CloudNotReady,
        CloudCatridgeMissing
    };

    public interface ICompositeStatusVm
    {
        StatusType PrinterStatus { get; set; }
        string IoRef { get; set; }
        ProductAlertDetails AlertDetails { get; set; }
        bool IsAssociated { get; set; }
        string SupplyType { get; set; }
        bool IsUpdOrEprintDriverInstalled { get; set; }
        bool ShowProgressRing { get; set; }
        string ToString();
    }
}
