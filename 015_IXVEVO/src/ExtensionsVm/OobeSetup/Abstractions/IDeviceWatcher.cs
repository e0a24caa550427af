namespace IXVEVO.ExtensionsVm.OobeSetup.Abstractions
{
    /// <summary>
    /// Watches for the printer being set up to come and go (no members used yet).
    /// </summary>
    public interface IDeviceWatcher
    {
    }
}
