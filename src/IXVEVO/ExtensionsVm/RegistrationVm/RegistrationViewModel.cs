/*
 * Builds the address that a product registration page opens for the selected device.
 * GetRegistrationUri reads a PII opt-in setting through GetPiiDataTransmissionOptinSetting, which
 * looks it up in AppSettingsXml under PiiOptInSettingName, so both properties must be set before
 * the call. Without opt-in, a selected device or any identifying field, it returns the plain
 * registration address. Otherwise it may first fetch missing product info, then appends model,
 * product name and serial parameters built by FormatUriParameter and AppendUriParameter.
 * WaitingForData is set while this runs so a bound view can show progress.
 */
using System;
using System.Threading.Tasks;
using IXVEVO.ExtensionViewModels.CommonUi;
using IXVEVO.Jarvis.DeviceSvcs;
using IXVEVO.Jarvis.DeviceSvcs.Definitions;
using IXVEVO.Jarvis.Logger;
using IXVEVO.Jarvis.SysUtils;
using IXVEVO.Jarvis.Storage;
using Newtonsoft.Json;
using IXVEVO.Jarvis.Http;
namespace IXVEVO.ExtensionsVm.RegistrationVm
{
    public class RegistrationViewModel : BindableBase
    {
        private readonly IDeviceManager _deviceManager;
        private readonly IAppSettings _appSettings;
        /// <summary>
        /// Backs WaitingForData; it is true while GetRegistrationUri is building the address.
        /// </summary>
        private bool _waitingForData;
        private const string REGISTRATION_URI_NO_DEVICE = "http://register.vendor.example";
        /// <summary>
        /// Parameter templates are appended to this base in a fixed order: model ID, then product
        /// name, then serial. Each {0} receives the escaped device value.
        /// </summary>
        private const string REGISTRATION_URI_BASE = "https://register.vendor.example/servlet/WebReg.servlets.ProdReg1Servlet?application=9650";
        private const string REGISTRATION_URI_MODEL_ID = "&modelID={0}";
        private const string REGISTRATION_URI_PRODUCT_NAME = "&PRODUCT_NAME={0}";
        private const string REGISTRATION_URI_SERIAL_ID = "&PROD_SERIAL_ID={0}";

        public ILogHelper Logger { get; set; }

        public DeviceDataContract CurrentDevice { get; set; }

        public bool WaitingForData
        {
            get { return _waitingForData; }
            set { SetProperty(ref _waitingForData, value); }
        }

        public string AppSettingsXml { get; set; }

        public string PiiOptInSettingName { get; set; }

        /// <summary>
        /// The device manager and settings are checked for null, but the logger is stored unchecked
        /// and later called directly, so it has to be non-null.
        /// </summary>
        public RegistrationViewModel(IDeviceManager deviceManager, IAppSettings appSettings, ILogHelper logger)
            : base(PageId.RegistrationProgress, PageId.PrinterInfoMaster)
        {
            if (deviceManager == null)
            {
                throw new ArgumentNullException("deviceManager");
            }
            if (appSettings == null)
            {
                throw new ArgumentNullException("appSettings");
            }

            _deviceManager = deviceManager;
            _appSettings = appSettings;
            Logger = logger;
        }

        public async Task<string> GetRegistrationUri()
        {
            Logger.LogEnter("Enter RegistrationInfoViewModel:GetRegistrationUri()");

            WaitingForData = true;
            // Captures the selected device once; the rest of the method reads this reference,
            // while GetProductInfo below is given SelectedItem again.
            CurrentDevice = _deviceManager.SelectedItem;

            string registrationUriString = REGISTRATION_URI_NO_DEVICE;

            Setting piiOptinSetting = await GetPiiDataTransmissionOptinSetting();
            // The setting value is compared as a string with bool.TrueString ("True"), ordinal and
            // case-sensitive, so "true" or a missing setting leaves the no-device address.
            if (piiOptinSetting != null &&
                piiOptinSetting.SettingValue == bool.TrueString &&
                CurrentDevice != null)
            {
                if (string.IsNullOrEmpty(CurrentDevice.ProductNumber))
                {
                    // The ProductNumber can't be null or empty, so attempt a GetProductInfo
                    try
                    {
                        // Asks the device for its product info. The callback ignores the values it
                        // receives, a false result is only logged, and any exception is logged and
                        // swallowed, so the method always continues with whatever fields the
                        // device now has.
                        bool success = await _deviceManager.DeviceOperationService.GetProductInfo(
                            _deviceManager.SelectedItem, 
                            (value) =>
                            {
                                
                            });
                        
                        if (!success)
                        {
                            Logger.LogError("Failed to perform GetProductInfo operation");
                        }
                    }
                    catch (Exception ex)
                    {
                        Logger.LogException(ex.Message, ex);
                    }
                }

                // ProductNumber is read again here, so it counts only if it is now set on
                // CurrentDevice. If all three fields are empty, the no-device address is returned
                // even with opt-in.
                if (!string.IsNullOrEmpty(CurrentDevice.ProductNumber) ||
                    !string.IsNullOrEmpty(CurrentDevice.ModelName) ||
                    !string.IsNullOrEmpty(CurrentDevice.SerialNumber))
                {
                    // Example: ProductNumber "X1", ModelName "M2" and an empty serial give the
                    // base address followed by "&modelID=X1&PRODUCT_NAME=M2".
                    registrationUriString = REGISTRATION_URI_BASE;
                    
                    // The URI should be created if any of these parameters are available...
                    if (!string.IsNullOrEmpty(CurrentDevice.ProductNumber))
                    {
                        // A Device's ProductNumber contains the modelId parameter value.
                        string urlParameter = FormatUriParameter(REGISTRATION_URI_MODEL_ID, CurrentDevice.ProductNumber);
                        registrationUriString = AppendUriParameter(registrationUriString, urlParameter);
                    }
                    if (!string.IsNullOrEmpty(CurrentDevice.ModelName))
                    {
                        string urlParameter = FormatUriParameter(REGISTRATION_URI_PRODUCT_NAME, CurrentDevice.ModelName);
                        registrationUriString = AppendUriParameter(registrationUriString, urlParameter);
                    }
                    if (!string.IsNullOrEmpty(CurrentDevice.SerialNumber))
                    {
                        string urlParameter = FormatUriParameter(REGISTRATION_URI_SERIAL_ID, CurrentDevice.SerialNumber);
                        registrationUriString = AppendUriParameter(registrationUriString, urlParameter);
                    }
                }
            }

            WaitingForData = false;

            Logger.LogExit("Exit RegistrationInfoViewModel:GetRegistrationUri(): RegistrationUriString = " + registrationUriString);

            return registrationUriString;
        }

        public async Task<Setting> GetPiiDataTransmissionOptinSetting()
        {
            return await _appSettings.GetAppSetting(AppSettingsXml, PiiOptInSettingName);
        }

        /// <summary>
        /// Returns an empty string both for an empty value and when the template fails to format;
        /// AppendUriParameter then treats either case as nothing to add. The value is escaped with
        /// Uri.EscapeUriString before it is inserted.
        /// </summary>
        private string FormatUriParameter(string format, string parameterValue)
        {
            string uriFormatted = "";
            if (!string.IsNullOrEmpty(parameterValue))
            {
                try
                {
                    uriFormatted = String.Format(format, Uri.EscapeUriString(parameterValue));
                }
                catch (FormatException)
                {
                    Logger.LogError("RegistrationInfoViewModel:FormatUriParameter(): Error formatting Registration URI " + format + " parameter");
                }
            }

            return uriFormatted;
        }

        /// <summary>
        /// Joins the strings with no separator handling; each template already starts with '&amp;',
        /// which follows the query string the base address already has.
        /// </summary>
        private string AppendUriParameter(string uri, string parameter)
        {
            string uriAppended = uri;
            if (!string.IsNullOrEmpty(parameter))
            {
                uriAppended = uri + parameter;
            }

            return uriAppended;
        }
    }
}
