// Stand-in for the vendor's promotions service (virtual alerts): once set up for the user's region, it
// offers a promotion for each supply the selected printer reports below its best state.
using System;
using System.Linq;
using System.Threading.Tasks;
using IXVEVO.Jarvis.DeviceSvcs;
using IXVEVO.Jarvis.DeviceSvcs.Definitions;
using IXVEVO.Jarvis.SysUtils;

namespace IXVEVO.ExtensionsVm.VirtualAlerts
{
    public class StandInVirtualAlerts : IVirtualAlerts
    {
        private readonly IDeviceManager _deviceManager;
        private string _region;

        public StandInVirtualAlerts(IDeviceManager deviceManager)
        {
            if (deviceManager == null)
            {
                throw new ArgumentNullException(nameof(deviceManager));
            }
            _deviceManager = deviceManager;
        }

        public void InitializeVirtualAlertsViewModelVm(ISystemInfo systemInfo)
        {
            _region = systemInfo.GetCurrentRegion();
        }

        public Task<int> CheckForPromotions(MessageType msgType, ActionType actionType, bool sendLedmData)
        {
            var device = _deviceManager.SelectedItem;
            if (_region == null || device == null)
            {
                return Task.FromResult(0);
            }
            return Task.FromResult(device.Supplies.Count(s => s.SupplyState != StatusType.OK));
        }
    }
}
