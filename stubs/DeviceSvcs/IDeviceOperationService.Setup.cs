// Stand-in for the printer protocol stack (IXVEVO.Jarvis.DeviceSvcs / Discovery): the operations of a printer's online setup.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using IXVEVO.Jarvis.DeviceSvcs.CdmBaseTypes.CloudServices;
using IXVEVO.Jarvis.DeviceSvcs.Definitions;

namespace IXVEVO.Jarvis.DeviceSvcs
{
    public partial interface IDeviceOperationService
    {
        /// <summary>
        /// The printer's own setup status (stage, locale, whether the online setup is done) as
        /// XML text, or null when it does not answer.
        /// </summary>
        Task<string> GetOobeStatusAsText(DeviceDataContract device);

        /// <summary>
        /// The printer's status and alerts as XML text, or null when it does not answer.
        /// </summary>
        Task<string> GetProductStatusDynAsText(DeviceDataContract device);

        Task<bool> GetLedmStatusAndAlerts(DeviceDataContract device, Action<List<ProductStatus>> setStatus, Action<ProductAlertTable> setAlertTable);

        Task<bool> SetFWUpdateAutoCheckAndAutoUpdate(DeviceDataContract device, EnableDisableEnum autoCheck, EnableDisableEnum autoUpdate);

        /// <summary>
        /// Where the firmware update stands, its kind and, when asked, the printer's firmware
        /// document as XML text.
        /// </summary>
        Task<bool> GetFirmwareUpdateStatus(DeviceDataContract device, Action<FWUpdateStatus> setStatus, Action<FWUpdateType> setType, Action<string> setFirmwareInfo = null);

        /// <summary>
        /// Has the printer look for newer firmware: the status becomes Available or Idle.
        /// </summary>
        Task<bool> InitiateCheckFWUpdateAvailibility(DeviceDataContract device);

        /// <summary>
        /// Sets the firmware update back to the state from which a check can start (Disabled).
        /// </summary>
        Task<bool> InitiateResetFWUpdateState(DeviceDataContract device);

        Task<bool> SetConsumerSubscriptionDeclaration(DeviceDataContract device, InstantInkOfferStatusEnum offerStatus);

        Task<bool> SetUsageDataCollectionSettings(DeviceDataContract device, UsageDataCollectionSettingsContainer settings);

        /// <summary>
        /// Has the printer register with the web services; GetEprintSettings then tells how that
        /// went.
        /// </summary>
        Task<bool> InitiateEPrintRegistrationState(DeviceDataContract device);

        Task<bool> GetEprintSettings(DeviceDataContract device, Action<EprintSettingsContainer> setSettings);

        /// <summary>
        /// The printer's claim postcard, with which the signed-in user's account claims it.
        /// </summary>
        Task<bool> GetClaimPostcard(DeviceDataContract device, Action<string> setPostcard);

        Task<bool> SetSetupOobeStage(DeviceDataContract device, OobeNameEnum stage);

        /// <summary>
        /// The countries and languages the printer can be set to.
        /// </summary>
        Task<bool> GetSupportedLocales(DeviceDataContract device, Action<List<string>> setCountries, Action<List<string>> setLanguages);

        /// <summary>
        /// False when the printer is off or does not support the country.
        /// </summary>
        Task<bool> SetCountryAndRegionName(DeviceDataContract device, string country);

        /// <summary>
        /// False when the printer is off or does not support the language.
        /// </summary>
        Task<bool> SetDeviceLanguage(DeviceDataContract device, string language);

        Task<bool> SetCalibrationState(DeviceDataContract device, PenCalibrationState state);

        Task<bool> SetOwsOobeCompleted(DeviceDataContract device, bool completed);

        void EnableAuthenticationHandling(DeviceDataContract device, bool enable);

        /// <summary>
        /// Whether the printer offers the CDM service T.
        /// </summary>
        Task<bool> IsCdmServiceSupported<T>(DeviceDataContract device);
    }
}
