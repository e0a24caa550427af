using IXVEVO.CoreVm;

namespace HpConnected.Portable
{
    /// <summary>
    /// Opens the supply details of a printer, saying where the user came from.
    /// </summary>
    public class MnsDashboardExtensionArgs
    {
        public MnsDashboardExtensionArgs(MNSSource source, IDeviceVm deviceVm)
        {
            Source = source;
            DeviceVm = deviceVm;
        }

        public MNSSource Source { get; }

        public IDeviceVm DeviceVm { get; }
    }
}
