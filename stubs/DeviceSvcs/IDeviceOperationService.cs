// Stand-in for the printer protocol stack (IXVEVO.Jarvis.DeviceSvcs / Discovery): the operations the program asks a printer for.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Xml.Linq;
using IXVEVO.Jarvis.DeviceSvcs.Definitions;
using IXVEVO.Jarvis.DeviceSvcs.Services;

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

        /// <summary>
        /// The pages the printer prints by itself; null when it does not answer.
        /// </summary>
        Task<List<InternalPrintPageType>> GetInternalPrintCapabilities(DeviceDataContract device);

        /// <summary>
        /// Starts printing the page and gives its job; false when the printer does not answer or
        /// cannot print it.
        /// </summary>
        Task<bool> InitiateInternalPrintJob(DeviceDataContract device, InternalPrintPageType pageType, Action<string> setJobUri);

        /// <summary>
        /// Whether no job of the category is running; false when the printer does not answer.
        /// </summary>
        Task<bool> AreAllJobsInJobCategoryIdle(DeviceDataContract device, FWJobCategory category, Action<bool> setIsIdle);

        /// <summary>
        /// The job's state, with the alignment session it belongs to.
        /// </summary>
        Task<FWJobState> GetJobState(DeviceDataContract device, string jobUri, Action<string> setSessionUri);

        Task<bool> CancelPrintJob(DeviceDataContract device, string jobUri);

        Task<PenAlignmentMode> GetPenAlignmentMode(DeviceDataContract device);

        Task<PenCalibrationState> GetCalibrationState(DeviceDataContract device);

        /// <summary>
        /// Moves the print-head alignment to the state, in the session given or a new one; gives the
        /// job that prints its page, or null when the printer cannot.
        /// </summary>
        Task<string> SetCalibrationState(DeviceDataContract device, PenCalibrationState state, string sessionUri);

        /// <summary>
        /// The rows of the manual alignment page the session printed; false when there is none.
        /// </summary>
        Task<bool> GetManualSupportedPatterns(DeviceDataContract device, string sessionUri, Action<List<RowPatterns>> setPatterns);

        /// <summary>
        /// Aligns the print heads by the pattern picked in each row and ends the session.
        /// </summary>
        Task<bool> SetManualSelectedPatterns(DeviceDataContract device, string sessionUri, List<RowPatterns> patterns);

        /// <summary>
        /// Answers the pending action of the supply of the action's colour; false when the printer
        /// does not answer or waits for no such action.
        /// </summary>
        Task<bool> SendConsumableConfigDynAck(DeviceDataContract device, PendingConsumableActionData actionData);

        /// <summary>
        /// Answers a status alert with the user's action, the first of the alert's user actions;
        /// false when the printer does not answer or has no such alert.
        /// </summary>
        Task<bool> SendAlertActionAcknowledgment(DeviceDataContract device, ProductAlert alert);

        /// <summary>
        /// Reads a ProductStatusDyn document into the statuses and the alert table it holds.
        /// </summary>
        Task<bool> ConvertLEDMProductStatusDyn(DeviceDataContract device, XDocument productStatusDyn, Action<List<ProductStatus>> setProductStatus, Action<ProductAlertTable> setAlertTable);
    }
}
