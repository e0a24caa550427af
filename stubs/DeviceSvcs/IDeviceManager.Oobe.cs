// Stand-in for the printer protocol stack (IXVEVO.Jarvis.DeviceSvcs / Discovery): the device manager's part in the printer
// setup: the watcher of the printers and the models the program supports.
using IXVEVO.ExtensionsVm.OobeSetup.Abstractions;

namespace IXVEVO.Jarvis.DeviceSvcs
{
    public partial interface IDeviceManager
    {
        IDeviceWatcher DeviceWatcher { get; }

        ICharacteristicsService CharacteristicsService { get; }
    }
}
