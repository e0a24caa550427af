// Stand-in for the macOS print system and the vendor's diagnostics service (IXVEVO.Diagnostics.Abstractions.IHPDiagnostics):
// the members the program does not call (driver installs, the roam queue, the network category, ...).
// Each refuses with NotSupportedException.
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using IXVEVO.Diagnostics.Abstractions;
using IXVEVO.Jarvis.DeviceSvcs;

namespace IXVEVO.Diagnostics
{
    public partial class StandInDiagnostics
    {
        Task<bool> IHPDiagnostics.Init(bool force) => throw Unsupported();

        Task<IList<DiagnoseResponse>> IHPDiagnostics.RunJustInstalledTests(string printQueueName) => throw Unsupported();

        Task<InstallPrinterResponse> IHPDiagnostics.InstallDriver(string ipAddress, string uuid, string launchFrom) => throw Unsupported();

        Task<GetNwCategoryResponse> IHPDiagnostics.GetNetworkCategory() => throw Unsupported();

        Task<SetNwCategoryResponse> IHPDiagnostics.SetNetworkCategory(WifiNetworkCategory catagory) => throw Unsupported();

        Task<bool> IHPDiagnostics.IsRoamQueueInstalled() => throw Unsupported();

        Task<bool> IHPDiagnostics.SetDefaultPrintQueue(string printQueueName) => throw Unsupported();

        Task<bool> IHPDiagnostics.DeletePrintQueue(string printQueueName) => throw Unsupported();

        Task<RegisterMonitorResponse> IHPDiagnostics.RegisterMonitorService() => throw Unsupported();

        Task<UnregisterMonitorResponse> IHPDiagnostics.UnregisterMonitorService() => throw Unsupported();

        Task<InstallPrinterResponse> IHPDiagnostics.InstallSmartDriver(bool installDirectly) => throw Unsupported();

        Task<string> IHPDiagnostics.ExecuteQPBFunction(string functionName, string parameters) => throw Unsupported();

        Task<bool> IHPDiagnostics.InstallRoamDriverAndMonitoringService(bool installDirectly, CancellationToken token) => throw Unsupported();

        Task<bool> IHPDiagnostics.IsPsdrServiceRunning() => throw Unsupported();

        Task<RoamSmartDriverPackageInfo> IHPDiagnostics.DownloadSmartDriverPackageInfo() => throw Unsupported();

        Task<DownloadSmartDriverResponse> IHPDiagnostics.DownloadSmartDriver(bool checkRoamQueueExistsBeforeDownload) => throw Unsupported();

        Task<InstallPrinterResponse> IHPDiagnostics.InstallSmartDriver(RoamSmartDriverPackageInfo driverPackageInfo) => throw Unsupported();

        Task<InstallPrinterResponse> IHPDiagnostics.UpgradeSmartDriver() => throw Unsupported();

        Task<bool> IHPDiagnostics.DeleteRoamQueue() => throw Unsupported();

        Task<InstallPrinterResponse> IHPDiagnostics.InstallDownloadedSmartDriver() => throw Unsupported();

        private static NotSupportedException Unsupported([System.Runtime.CompilerServices.CallerMemberName] string member = "")
        {
            return new NotSupportedException("The diagnostics stand-in has no " + member + ".");
        }
    }
}
