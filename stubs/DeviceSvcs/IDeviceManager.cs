// Stand-in for the printer protocol stack (IXVEVO.Jarvis.DeviceSvcs / Discovery): the entry to the printers: the user's list, the selected one, discovery and operations.
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using IXVEVO.Jarvis.DeviceSvcs.HpConnected;
using IXVEVO.Jarvis.Discovery;
using IXVEVO.Jarvis.Logger;

namespace IXVEVO.Jarvis.DeviceSvcs
{
    public interface IDeviceManager
    {
        ILogHelper Logger { get; }

        /// <summary>
        /// The printer the program works with, or null.
        /// </summary>
        DeviceDataContract SelectedItem { get; set; }

        /// <summary>
        /// The user's printers.
        /// </summary>
        ObservableCollection<DeviceDataContract> AppUserDevices { get; }

        IDeviceDiscoveryService DeviceDiscoveryService { get; }

        IDeviceOperationService DeviceOperationService { get; }

        /// <summary>
        /// Reads the user's printers and the selected one from storage. The list is read once
        /// unless forceReload; with updateStatus each printer's online state and status are
        /// read again.
        /// </summary>
        Task LoadApplicationDevicesAsync(bool updateStatus = false, bool forceReload = false);

        /// <summary>
        /// Writes the user's printers and the selected one to storage.
        /// </summary>
        Task SaveApplicationDevicesAsync();

        /// <summary>
        /// Fills the device with the characteristics of its model (series, product number,
        /// capabilities), and with getCompleteCharacteristics also its status and supplies.
        /// False when neither the device nor the model is known.
        /// </summary>
        Task<bool> GetProductCharacteristics(DeviceDataContract device, string modelName, bool regenerateSNMPAgent = false, bool getCompleteCharacteristics = false, bool skipXmlCapabilities = false);

        /// <summary>
        /// The vendor's cloud service for the printers claimed in the user's account.
        /// </summary>
        IConnectedService ConnectedService { get; }

        /// <summary>
        /// Sets the device's IsClaimedPrinter from the claimed printers last fetched from the cloud;
        /// connectedPrinter gets the claimed printer when it is one.
        /// </summary>
        Task<bool> UpdateIsClaimedPrinter(DeviceDataContract device, Action<IConnectedRemotePrinter> connectedPrinter);

        /// <summary>
        /// Completes the device from the cloud's record of it.
        /// </summary>
        void UpdateDdcFromRemotePrinter(DeviceDataContract device, IConnectedRemotePrinter remotePrinter);
    }
}
