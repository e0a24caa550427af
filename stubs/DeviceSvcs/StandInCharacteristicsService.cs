// Stand-in for the printer protocol stack (IXVEVO.Jarvis.DeviceSvcs / Discovery): the supported models are those of the
// stand-in printers (Printers.json), by model or series name.
using System;
using System.Linq;
using System.Threading.Tasks;

namespace IXVEVO.Jarvis.DeviceSvcs
{
    public class StandInCharacteristicsService : ICharacteristicsService
    {
        private readonly StandInDeviceManager _deviceManager;

        public StandInCharacteristicsService(StandInDeviceManager deviceManager)
        {
            _deviceManager = deviceManager ?? throw new ArgumentNullException(nameof(deviceManager));
        }

        public Task<bool> IsModelSupported(string modelName)
        {
            return Task.FromResult(!string.IsNullOrEmpty(modelName) && _deviceManager.Printers.Any(p =>
                string.Equals(p.ModelName, modelName, StringComparison.OrdinalIgnoreCase) || string.Equals(p.ModelSeriesName, modelName, StringComparison.OrdinalIgnoreCase)));
        }
    }
}
