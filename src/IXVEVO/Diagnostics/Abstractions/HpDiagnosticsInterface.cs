/*
 * Declares the contract for printer diagnostics and driver work. It covers initializing, running
 * diagnostic tests against a print queue, and installing, downloading and upgrading drivers. It
 * also covers managing print queues and a monitor service, and reading or setting Wi-Fi passphrase
 * and network category. Almost every operation is async and returns a response object or a bool,
 * and PsdrDriverInstalled reports a DriverInstallResult to subscribers.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace IXVEVO.Diagnostics.Abstractions
{
    public enum DNWDevicePOSState
    {
        Initialized,
        Reset,
        Restarting,
        Recovering,
        Preparation,
        PreparationAndNotPaused,
        Ready,
        Busy,
        Error,
        NoPaper,
        OKWait
    }

    public interface IHPDiagnostics
    {
        /// <summary>
        /// force defaults to false, so a plain Init() call passes false.
        /// </summary>
        Task<bool> Init(bool force=false);           

        bool GetSmartDriverInstallFlag();

        void SetSmartDriverInstallFlag(bool bSet = false);

        bool CanRunDiagnostics();

        /// <summary>
        /// Progress is a callback taking an int; this signature does not fix the range of values it
        /// receives.
        /// </summary>
        Task<IList<DiagnoseResponse>> RunAllTests(string printQueueName, Action<int> Progress);

        Task<IList<DiagnoseResponse>> RunJustInstalledTests(string printQueueName);

        /// <summary>
        /// launchFrom defaults to an empty string when omitted.
        /// </summary>
        Task<InstallPrinterResponse> InstallDriver(string ipAddress, string uuid, string launchFrom="");

        Task<InstallPrinterResponse> AutoInstallDriver(Jarvis.DeviceSvcs.DeviceDataContract currentDevice, string launchFrom = "");

        Task<Jarvis.DeviceSvcs.DeviceDataContract> CheckIfDeviceIsAssociated(Jarvis.DeviceSvcs.DeviceDataContract currentDevice);

        bool IsPsdrInstalling { get; set; }

        Task<WifiPassphraseResponse> GetWirelessPassPhrase();

        Task<GetNwCategoryResponse> GetNetworkCategory();

        Task<SetNwCategoryResponse> SetNetworkCategory(WifiNetworkCategory catagory);

        event EventHandler<DriverInstallResult> PsdrDriverInstalled;

        Task<bool> IsRoamQueueInstalled();

        Task<bool> SetDefaultPrintQueue(String printQueueName);

        Task<bool> DeletePrintQueue(String printQueueName);

        Task<RegisterMonitorResponse> RegisterMonitorService();

        Task<UnregisterMonitorResponse> UnregisterMonitorService();

        Task<InstallPrinterResponse> InstallSmartDriver(bool installDirectly);
 
        Task<String> ExecuteQPBFunction(string functionName, string parameters);

        /// <summary>
        /// This is the only method here that takes a CancellationToken.
        /// </summary>
        Task<bool> InstallRoamDriverAndMonitoringService(bool installDirectly, System.Threading.CancellationToken token);

        Task<bool> IsPsdrServiceRunning();

        Task<RoamSmartDriverPackageInfo> DownloadSmartDriverPackageInfo();

        /// <summary>
        /// checkRoamQueueExistsBeforeDownload defaults to true.
        /// </summary>
        Task<DownloadSmartDriverResponse> DownloadSmartDriver(bool checkRoamQueueExistsBeforeDownload=true);

        /// <summary>
        /// Unlike the overload above, this one has only optional parameters, so a call to
        /// InstallSmartDriver() with no arguments binds here.
        /// </summary>
        Task<InstallPrinterResponse> InstallSmartDriver(RoamSmartDriverPackageInfo driverPackageInfo=null);

        Task<InstallPrinterResponse> UpgradeSmartDriver();

        Task<bool> DeleteRoamQueue();

        Task<InstallPrinterResponse> InstallDownloadedSmartDriver();
    }
}
