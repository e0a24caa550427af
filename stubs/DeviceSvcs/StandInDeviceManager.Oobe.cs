// Stand-in for the printer protocol stack (IXVEVO.Jarvis.DeviceSvcs / Discovery): the device manager's part in the printer
// setup over the stand-in printers.
using IXVEVO.ExtensionsVm.OobeSetup.Abstractions;

namespace IXVEVO.Jarvis.DeviceSvcs
{
    public partial class StandInDeviceManager
    {
        private StandInDeviceWatcher _deviceWatcher;
        private StandInCharacteristicsService _characteristicsService;

        public IDeviceWatcher DeviceWatcher => _deviceWatcher ?? (_deviceWatcher = new StandInDeviceWatcher(this));

        public ICharacteristicsService CharacteristicsService => _characteristicsService ?? (_characteristicsService = new StandInCharacteristicsService(this));
    }
}
