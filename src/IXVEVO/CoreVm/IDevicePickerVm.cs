/*
 * Declares the device picker view model. It exposes observable lists of beaconing, discovered,
 * grouped and connected devices for binding. It holds flags for busy, manual-search, error,
 * progress and waiting display, plus a manual device. Async operations load, save, search for,
 * forget and remove devices.
 */
using IXVEVO.Jarvis.DeviceSvcs;
using IXVEVO.Jarvis.Discovery;
using IXVEVO.Jarvis.Http;
using IXVEVO.Jarvis.Logger;
using IXVEVO.Jarvis.Storage;
using System.Collections.ObjectModel;
using System.Threading.Tasks;

namespace IXVEVO.CoreVm
{
    public interface IDevicePickerVm
    {
        ObservableCollection<PickerDeviceVm> BeaconingDeviceVmList { get; }
        ObservableCollection<PickerDeviceVm> DeviceVmList { get; }
        ObservableCollection<PickerDeviceVm> GroupDevices { get; }
        ObservableCollection<PickerDeviceVm> ConnectedDevices { get; }
        bool IsBusy { get; set; }
        bool IsManualSearch { get; set; }
        PickerDeviceVm ManualDevice { get; set; }
        bool ShowError { get; set; }
        bool ShowSearchingProgress { get; set; }
        bool WaitingForData { get; set; }

        /// <summary>
        /// selectFirst defaults to false when the caller leaves it out.
        /// </summary>
        Task ForgetSelectedDeviceAsync(bool selectFirst = false);
        Task GetLastSelectedDeviceID(IAppStorage appStorage);
        void HandleAddPrinterClick();
        /// <summary>
        /// updateStatus defaults to false when the caller leaves it out.
        /// </summary>
        Task LoadAppDevicesAsync(bool updateStatus = false);
        /// <summary>
        /// Completes with a bool, unlike the other load operations.
        /// </summary>
        Task<bool> LoadBeaconingDevicesAsync();
        Task LoadDevicesAsync();
        void Refresh();
        Task RemoveFromRecents(PickerDeviceVm deviceVm);
        Task SaveDevicesAsync();
        /// <summary>
        /// One string carries either an IP address or a host name.
        /// </summary>
        Task SearchForPrinter(string ipOrHostname);
    }
}
