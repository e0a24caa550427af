/*
 * A view model for the data transmission opt-in page. The constructor rejects a missing settings
 * object or settings file name, then builds its own ContentCommonHelper and points it at that
 * file. Reads and saves of the PII data transmission opt-in value are passed to that helper. When
 * either call returns false, the view model logs an error and still returns the result unchanged.
 */
namespace IXVEVO.ExtensionsVm.PrinterControlContentVm
{
    using IXVEVO.ExtensionViewModels.CommonUi;
    using IXVEVO.ExtensionsVm.PrinterControlContentVm.DataClasses;
    using IXVEVO.Jarvis.Logger;
    using IXVEVO.Jarvis.Storage;
    using System;
    using System.Threading.Tasks;

    public class DataTransmissionOptInPageViewModel : BindableBase
    {
        private readonly ContentCommonHelper _contentCommonHelper;
        private readonly ILogHelper _logHelper;

        /// <summary>
        /// The base call passes this page's id and PageId.None. logHelper is not checked, so every
        /// log call uses ?. and is skipped when it is null.
        /// </summary>
        public DataTransmissionOptInPageViewModel(IAppSettings appSettings, string versionString, string settingsFileName, ILogHelper logHelper):
            base(PageId.DataTransmissionOptIn, PageId.None)
        {
            if (appSettings == null)  { throw new ArgumentNullException("appSettings"); }
            // Both a null name and an empty name throw here, so the helper always gets a non-empty
            // file name.
            if (settingsFileName == null || settingsFileName.Length == 0) { throw new ArgumentNullException("SettingsFile"); }

            this._logHelper = logHelper;
            this._contentCommonHelper = new ContentCommonHelper(appSettings, versionString, logHelper);
            // The file name is set before either method below can run, so both the read and the
            // save use this file.
            this._contentCommonHelper.AppSettingsXml = settingsFileName;
        }

        /// <summary>
        /// async function called to get the PII Data Transmission opt-in setting value.
        /// </summary>
        public async Task<bool> IsPiiDataTransmissionOptedIn()
        {
            var result = await this._contentCommonHelper.IsPiiDataTransmissionOptedIn();

            // A false value is logged as a failed read, and the same false is still returned to
            // the caller.
            if (!result)
            {
                this._logHelper?.LogError("DataTransmissionOptInPageViewModel IsPiiDataTransmissionOptedIn - Failed to get opt-in value");
            }

            return result;
        }

        /// <summary>
        /// async function called to save the opt-in setting value to the opt-in setting file.
        /// </summary>
        public async Task<bool> SavePiiDataTransmissionOptinSetting(bool optInValue)
        {
            var result = await this._contentCommonHelper.SavePiiDataTransmissionOptinSetting(optInValue);

            // A false result from the save is logged, then returned as it is.
            if (!result)
            {
                this._logHelper?.LogError("DataTransmissionOptInPageViewModel SavePiiDataTransmissionOptinSetting - Failed to save opt-in value");
            }

            return result;
        }
    }
}
