// Stand-in for the vendor's promotions service (virtual alerts): once set up for the user's region, it
// offers a promotion for each supply the selected printer reports below its best state; a promotion
// stays counted once a check has counted it, so New counts only those not counted before.
using System;
using System.Collections.Generic;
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
        private readonly HashSet<string> _counted = new HashSet<string>();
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

        public Task<int> CheckForPromotions(MessageType msgType, ActionType actionType)
        {
            var device = _deviceManager.SelectedItem;
            if (_region == null || device == null)
            {
                return Task.FromResult(0);
            }
            var promotions = device.Supplies
                .Where(s => s.SupplyState != StatusType.OK)
                .Select(s => $"{_region}/{device.SerialNumber}/{s.SupplyLabelCode}/{s.SupplyState}")
                .ToList();
            var count = msgType == MessageType.New ? promotions.Count(p => !_counted.Contains(p)) : promotions.Count;
            _counted.UnionWith(promotions);
            return Task.FromResult(count);
        }
    }
}
