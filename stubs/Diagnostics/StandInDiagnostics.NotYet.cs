// Stand-in for the macOS print system and the vendor's diagnostics service (IXVEVO.Diagnostics.Abstractions.IHPDiagnostics):
// the members nothing in the build calls yet (driver installs, the roam queue, the network category, ...).
// Each refuses with NotSupportedException; the issue that first calls one writes it in a file of its own
// and takes it out of here.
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
        Task<bool> IHPDiagnostics.Init(bool force) => throw NotYet();

        Task<IList<DiagnoseResponse>> IHPDiagnostics.RunJustInstalledTests(string printQueueName) => throw NotYet();

        Task<InstallPrinterResponse> IHPDiagnostics.InstallDriver(string ipAddress, string uuid, string launchFrom) => throw NotYet();

        Task<GetNwCategoryResponse> IHPDiagnostics.GetNetworkCategory() => throw NotYet();

        Task<SetNwCategoryResponse> IHPDiagnostics.SetNetworkCategory(WifiNetworkCategory catagory) => throw NotYet();

        Task<bool> IHPDiagnostics.IsRoamQueueInstalled() => throw NotYet();

        Task<bool> IHPDiagnostics.SetDefaultPrintQueue(string printQueueName) => throw NotYet();

        Task<bool> IHPDiagnostics.DeletePrintQueue(string printQueueName) => throw NotYet();

        Task<RegisterMonitorResponse> IHPDiagnostics.RegisterMonitorService() => throw NotYet();

        Task<UnregisterMonitorResponse> IHPDiagnostics.UnregisterMonitorService() => throw NotYet();

        Task<InstallPrinterResponse> IHPDiagnostics.InstallSmartDriver(bool installDirectly) => throw NotYet();

        Task<string> IHPDiagnostics.ExecuteQPBFunction(string functionName, string parameters) => throw NotYet();

        Task<bool> IHPDiagnostics.InstallRoamDriverAndMonitoringService(bool installDirectly, CancellationToken token) => throw NotYet();

        Task<bool> IHPDiagnostics.IsPsdrServiceRunning() => throw NotYet();

        Task<RoamSmartDriverPackageInfo> IHPDiagnostics.DownloadSmartDriverPackageInfo() => throw NotYet();

        Task<DownloadSmartDriverResponse> IHPDiagnostics.DownloadSmartDriver(bool checkRoamQueueExistsBeforeDownload) => throw NotYet();

        Task<InstallPrinterResponse> IHPDiagnostics.InstallSmartDriver(RoamSmartDriverPackageInfo driverPackageInfo) => throw NotYet();

        Task<InstallPrinterResponse> IHPDiagnostics.UpgradeSmartDriver() => throw NotYet();

        Task<bool> IHPDiagnostics.DeleteRoamQueue() => throw NotYet();

        Task<InstallPrinterResponse> IHPDiagnostics.InstallDownloadedSmartDriver() => throw NotYet();

        private static NotSupportedException NotYet([System.Runtime.CompilerServices.CallerMemberName] string member = "")
        {
            return new NotSupportedException("The diagnostics stand-in has no " + member + " yet.");
        }
    }
}
