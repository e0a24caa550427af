// Stand-in for the printer protocol stack (IXVEVO.Jarvis.DeviceSvcs / Discovery): the device manager's part in printing to a
// remote printer.
using System;
using System.Threading.Tasks;
using IXVEVO.Jarvis.DeviceSvcs.HpConnected;

namespace IXVEVO.Jarvis.DeviceSvcs
{
    public partial interface IDeviceManager
    {
        /// <summary>
        /// Gives the device's printer as the signed-in user's cloud account holds it; false when it holds none.
        /// </summary>
        Task<bool> UpdateIsRemotePrinter(DeviceDataContract device, Action<IConnectedRemotePrinter> setRemotePrinter);
    }
}
