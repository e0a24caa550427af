// Stand-in for the printer protocol stack (IXVEVO.Jarvis.DeviceSvcs / Discovery): the operations the program asks a printer for.
using System;
using System.Threading.Tasks;
using IXVEVO.Jarvis.DeviceSvcs.Definitions;

namespace IXVEVO.Jarvis.DeviceSvcs
{
    public partial interface IDeviceOperationService
    {
        /// <summary>
        /// Gives the printer's identity and product configuration; false when it does not answer.
        /// </summary>
        Task<bool> GetProductInfo(DeviceDataContract device, Action<ProductInfoContainer> setProductInfo);

        /// <summary>
        /// As GetProductInfo, with the configuration stripped of what identifies the printer or its
        /// owner; false when the printer does not answer or cannot do it.
        /// </summary>
        Task<bool> GetProductInfoAnonymous(DeviceDataContract device, Action<ProductInfoContainer> setProductInfo);

        /// <summary>
        /// Gives the usage document, the total page count and the kind of printer.
        /// </summary>
        Task<bool> GetProductUsageDynAsText(DeviceDataContract device, Action<string> setUsageDyn, Action<string> setPageCount, Action<string> setDeviceType);

        /// <summary>
        /// The printer's event log as XML text, or null when it does not answer.
        /// </summary>
        Task<string> GetProductLogsDynAsText(DeviceDataContract device);

        /// <summary>
        /// The printer's supplies as XML text, or null when it does not answer.
        /// </summary>
        Task<string> GetConsumableConfigDynAsText(DeviceDataContract device);

        Task<bool> GetUsageDataCollectionSettings(DeviceDataContract device, Action<UsageDataCollectionSettingsContainer> setSettings);

        /// <summary>
        /// The usage data collection setting as XML text, or null when the printer does not answer.
        /// </summary>
        Task<string> GetUsageDataCollectionSettingsAsText(DeviceDataContract device);
    }
}
