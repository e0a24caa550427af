// Stand-in for the printer protocol stack (IXVEVO.Jarvis.DeviceSvcs / Discovery): the stand-in printers' cloud claims, as the signed-in user's account holds them.
using System;
using System.Threading.Tasks;
using IXVEVO.Jarvis.Auth;
using IXVEVO.Jarvis.DeviceSvcs.HpConnected;

namespace IXVEVO.Jarvis.DeviceSvcs
{
    public partial class StandInDeviceManager
    {
        public IConnectedService ConnectedService { get; private set; }

        public Task<bool> UpdateIsClaimedPrinter(DeviceDataContract device, Action<IConnectedRemotePrinter> setClaimedPrinter)
        {
            var claimed = ((StandInConnectedService)ConnectedService).ClaimedPrinter(FindPrinter(device), LogonServiceActive.Instance);
            device.IsClaimedPrinter = claimed != null;
            if (claimed != null)
            {
                setClaimedPrinter?.Invoke(claimed);
            }
            return Task.FromResult(claimed != null);
        }
    }
}
