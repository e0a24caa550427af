/*
 * Contract for the smart task helper: three service clients, each with its own timeout, plus
 * reading repository capabilities and service features, storing what a URI gives as a file in a
 * folder and returning a Uri, and setting printer features.
 */
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using IXVEVO.Jarvis.Auth;
using IXVEVO.Jarvis.DeviceSvcs;
using IXVEVO.Jarvis.Storage;
using IXVEVO.Jarvis.SwaggerSvcs;
using IXVEVO.SmartTasks;
using IXVEVO.MosaicService;
using System;

namespace IXVEVO.ExtensionsVm.SmartTasks.Utils
{
    public interface ISmartTaskHelper
    {
        TimeSpan SessionServiceTimeout { get; set; }
        TimeSpan TenzingServiceTimeout { get; set; }
        TimeSpan VaultServiceTimeout { get; set; }
        VaultSwaggerClient VaultSwaggerClient { get; set; }
        TenzingSwaggerClient TenzingSwaggerClient { get; set; }
        SessionsSwaggerClient SessionSwaggerClient { get; set; }

        /// <summary>
        /// It returns no value, so the capabilities can reach the caller only through the
        /// collection passed in.
        /// </summary>
        Task GetTenzingCapabilitiesFromDiscoveryService(
            ILogonService logonService,
            ObservableCollection<SupportedRepositoryCapability> tenzingCapabilities);

        Task<ObservableCollection<ServiceFeature>> GetServiceFeaturesFromMosaicService();

        Task<System.Uri> GetSaveByteArray(System.Uri uri, IHPFolder imagesFolder, string fileName);

        Task SetPrinterFeaturesFromMosaicService(DeviceDataContract currentDevice);
    }
}
