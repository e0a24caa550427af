// Stand-in for the printer protocol stack (IXVEVO.Jarvis.DeviceSvcs / Discovery): the device manager's part in a printer's
// online setup: its firmware and its claim in the user's cloud account.
using System;
using System.Threading.Tasks;
using IXVEVO.Jarvis.DeviceSvcs.HpConnected;

namespace IXVEVO.Jarvis.DeviceSvcs
{
    public partial interface IDeviceManager
    {
        /// <summary>
        /// The user's cloud account's printers.
        /// </summary>
        IConnectedService ConnectedService { get; }

        /// <summary>
        /// Installs the printer's newest firmware; FWUpdateInfo tells how it went.
        /// </summary>
        Task<bool> UpgradeFirmwareToLatest(DeviceDataContract device);

        /// <summary>
        /// Whether the printer is among the claimed printers ConnectedService last read; sets the
        /// device's IsClaimedPrinter and gives the cloud's printer.
        /// </summary>
        Task<bool> UpdateIsClaimedPrinter(DeviceDataContract device, Action<IConnectedRemotePrinter> setRemotePrinter);

        /// <summary>
        /// Fills what the device lacks from the cloud's printer.
        /// </summary>
        void UpdateDdcFromRemotePrinter(DeviceDataContract device, IConnectedRemotePrinter remotePrinter);
    }
}
