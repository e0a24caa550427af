namespace IXVEVO.ExtensionsVm.OobeSetup.Abstractions
{
    /// <summary>
    /// Watches the printers while the setup runs: one coming, going or changing its connection is
    /// told through DeviceChanged.
    /// </summary>
    public interface IDeviceWatcher
    {
        event DeviceChangedHandler DeviceChanged;

        void Start();

        void Stop();
    }
}
