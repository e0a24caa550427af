/*
 * Backs the customer feedback screen: it holds the user's NPS and ease-of-use answers, the
 * character-count text, the dialog flags and a set of environment details, and sends the answers
 * as a form submission through TrackerSingleton. After construction, SetAdditionalParameters
 * supplies the ContentCommonHelper that IsFeedbackAlreadyComplete reads and
 * SaveFeedbackCompleteSetting writes; without it, both only log. GetPrinterInformation fills the
 * printer, OS, language, country, version and connection fields that ConstructEmailBody joins into
 * an email text, so it needs to run first. SendFeedback checks connectivity, submits, records
 * completion and then sets ShowThankYou on success or ShowInternetError when offline.
 */
using IXVEVO.Jarvis.DeviceSvcs;
using IXVEVO.Jarvis.SysUtils;
using HPResourceInstance.Abstractions;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using IXVEVO.Jarvis.Logger;
using IXVEVO.AppTracking.Abstractions;
using IXVEVO.ExtensionsVm.PrinterControlContentVm.DataClasses;
using IXVEVO.Jarvis.Discovery;
using IXVEVO.ExtensionViewModels.CommonUi;

namespace IXVEVO.ExtensionsVm.CustomerFeedback
{
    public class CustomerFeedbackViewModel : BindableBase
    {
        IResourceInstance _resourceInstance;
        IDeviceManager _deviceManager;
        IConnectionHelper _connectionHelper;
        ILogHelper _logger;
        string _characterCount;
        string _characterCountString;
        string _formattedCount;
        string _easeOfUsePlaceholder;
        string _easeOfUseValue;
        ContentCommonHelper _commonHelper;
        /// <summary>
        /// A value of -1 means no NPS score has been chosen; the constructor sets it, and
        /// SendFeedback reports it as "unknown".
        /// </summary>
        int _npsValue;
        bool _npsSelected;
        bool _easeOfUseSelected;
        bool _showEmailDialog;
        bool _isFeedbackComplete;
        bool _showThankYou;
        bool _showInternetError;
        bool _forumLinkVisible;
        string _printerName;
        string _operatingSystem;
        string _language;
        string _country;
        string _appVersion;
        string _connectionType;
       /// <summary>
       /// Upper bound for the optional comment and the starting value of CharacterCount;
       /// EnableSendFeedback compares CharacterCount with its text form "400".
       /// </summary>
       const int MAX_CHARACTER_LIMIT = 400;

        readonly IHPSystemUtilities _hpSystemUtilities;


        /// <summary>
        /// Resource instance for printer information
        /// </summary>
        static IResourceInstance _printerInfoResourceInstance;

        /// <summary>
        /// Kept as text, so comparisons against the limit are string comparisons; within this class
        /// only the constructor's backing-field assignment sets it.
        /// </summary>
        public string CharacterCount
        {
            get { return _characterCount; }
            set
            {
                _characterCount = value;
                OnPropertyChanged("CharacterCount");
            }
        }

        public string CharacterCountString
        {
            get { return _characterCountString; }
            set
            {
                _characterCountString = value;
                OnPropertyChanged("CharacterCountString");
            }
        }

        /// <summary>
        /// Built once in the constructor from the localized pattern and CharacterCount; later
        /// changes to CharacterCount do not rebuild it in this class.
        /// </summary>
        public string FormattedCount
        {
            get { return _formattedCount; }
            set
            {
                _formattedCount = value;
                OnPropertyChanged("FormattedCount");
            }
        }

        public bool ShowEmailDialog
        {
            get { return _showEmailDialog; }
            set
            {
                _showEmailDialog = value;
                OnPropertyChanged("ShowEmailDialog");
            }
        }

        public bool ShowInternetError
        {
            get { return _showInternetError; }
            set
            {
                _showInternetError = value;
                OnPropertyChanged("ShowInternetError");
            }
        }

        public bool ShowThankYou
        {
            get { return _showThankYou; }
            set
            {
                _showThankYou = value;
                OnPropertyChanged("ShowThankYou");
            }
        }

        public bool IsFeedbackComplete
        {
            get { return _isFeedbackComplete; }
            set
            {
                _isFeedbackComplete = value;
                OnPropertyChanged("IsFeedbackComplete");
            }
        }

        public bool EaseOfUseSelected
        {
            get { return _easeOfUseSelected; }
            set
            {
                _easeOfUseSelected = value;
                OnPropertyChanged("EaseOfUseSelected");
            }
        }

        public bool NPSSelected
        {
            get { return _npsSelected; }
            set
            {
                _npsSelected = value;
                OnPropertyChanged("NPSSelected");
            }
        }

        /// <summary>
        /// With feedback already complete, any CharacterCount text other than "400" enables sending
        /// (e.g. "395" gives true); with "400", or when not complete, both the NPS and ease-of-use
        /// selections are required.
        /// </summary>
        public bool EnableSendFeedback
        {
            get
            {
                if (_isFeedbackComplete)
                {
                    if (CharacterCount != MAX_CHARACTER_LIMIT.ToString())
                    {
                        return true;
                    }
                }

                return _easeOfUseSelected && _npsSelected;
            }
        }

        public string EaseOfUseValue
        {
            get { return _easeOfUseValue; }
            set
            {
                _easeOfUseValue = value;
                OnPropertyChanged("EaseOfUseValue");
            }
        }

        public int NPSValue
        {
            get { return _npsValue; }
            set
            {
                _npsValue = value;
                OnPropertyChanged("NPSValue");
            }
        }

        public string PrinterName
        {
            get { return _printerName; }
            set { SetProperty(ref _printerName, value); }
        }

        public string OperatingSystem
        {
            get { return _operatingSystem; }
            set
            {
                _operatingSystem = value;
                OnPropertyChanged("OperatingSystem");
            }
        }

        public string Language
        {
            get { return _language; }
            set
            {
                _language = value;
                OnPropertyChanged("Language");
            }
        }

        public string Country
        {
            get { return _country; }
            set
            {
                _country = value;
                OnPropertyChanged("Country");
            }
        }

        public string AppVersion
        {
            get { return _appVersion; }
            set
            {
                _appVersion = value;
                OnPropertyChanged("AppVersion");
            }
        }

        public string ConnectionType
        {
            get { return _connectionType; }
            set
            {
                _connectionType = value;
                OnPropertyChanged("ConnectionType");
            }
        }

        public int MaxCharacterCount
        {
            get { return MAX_CHARACTER_LIMIT; }
        }

        public string EaseOfUsePlaceholder
        {
            get { return _easeOfUsePlaceholder; }
            set
            {
                _easeOfUsePlaceholder = value;
            }
        }

        private readonly ISystemInfo _systemInfo;

        public bool ForumLinkVisible
        {
            get { return _forumLinkVisible; }
            set {
                _forumLinkVisible = value;
            }
        }

        /// <summary>
        /// Validates the three required services, loads both resource instances, and sets the
        /// initial state mostly through backing fields, so FormattedCount is the only property that
        /// raises a change notification during construction.
        /// </summary>
        public CustomerFeedbackViewModel(IDeviceManager deviceManager, IConnectionHelper connectionHelper,ISystemInfo systemInfo,IHPSystemUtilities hpSystemUtilities = null)
            : base(PageId.CustomerFeedback, PageId.None)
        {
            if (deviceManager != null)
            {

                _deviceManager = deviceManager;
                // The logger comes from the device manager and may be null, which is why every log
                // call below is guarded.
                _logger = _deviceManager.Logger;
            }
            else
            {
                // The device manager is checked first; the connection helper and system info
                // checks run only after it has passed.
                throw new ArgumentNullException("deviceManager");
            }

            if (connectionHelper == null)
            {
                throw new ArgumentNullException("connectionHelper");
            }

            if (systemInfo == null)
            {
                throw new ArgumentNullException("systemInfo");
            }

            // When omitted, _hpSystemUtilities stays null and GetPrinterInformation sets
            // AppVersion to null instead of failing.
            if (hpSystemUtilities != null)
                _hpSystemUtilities = hpSystemUtilities;

            _resourceInstance = ResourceModule.GetRegisteredInstance(ResourceModuleId.CustomerFeedback);
            _printerInfoResourceInstance = ResourceModule.GetRegisteredInstance(ResourceModuleId.PrinterInformation);

            _connectionHelper = connectionHelper;

            if (_logger != null)
            {
                _logger.LogEnter("");
            }

            _showEmailDialog = false;
            _showInternetError = false;
            _showThankYou = false;

            _easeOfUseSelected = false;
            _npsSelected = false;

            _easeOfUsePlaceholder = _resourceInstance.GetString("EaseOfUsePlaceholder");
            _characterCountString = _resourceInstance.GetString("OptionalFeedbackCharacterLimit/Text");
            _characterCount = MaxCharacterCount.ToString();
            // string.Format inserts "400" as argument 0 of the localized character-limit pattern.
            FormattedCount = string.Format(_characterCountString, _characterCount);
            // These defaults are what SendFeedback reports when the user picks nothing: the
            // ease-of-use text "unknown" is sent as is, and -1 becomes "unknown".
            _easeOfUseValue = "unknown";
            _npsValue = -1;

            _systemInfo = systemInfo;

            // This is an exact, case-sensitive match: "en" shows the forum link, while "en-US" or
            // "fr" hide it.
            if (_systemInfo.GetCurrentLanguage() == "en")
            {
                _forumLinkVisible = true;
            }
            else
            {
                _forumLinkVisible = false;
            }

            if (_logger != null)
            {
                _logger.LogExit("");
            }
        }

        /// <summary>
        /// Fills the environment properties in order, and each assignment notifies the UI. Any
        /// exception is logged and swallowed, so fields set before it keep their new values and
        /// later ones stay unchanged; for example, a failing GetOsVersion leaves Language and
        /// Country as they were.
        /// </summary>
        public async Task GetPrinterInformation()
        {
            try
            {
                // With no selected device, both printer fields show the "NA" resource string.
                if (_deviceManager?.SelectedItem == null)
                {
                    PrinterName = _resourceInstance.GetString("NA");
                    ConnectionType = _resourceInstance.GetString("NA");
                }
                else
                {
                    PrinterName = _deviceManager?.SelectedItem?.DisplayName;
                    // The label is resolved through GetString against the printer-information
                    // resources and chosen by IsNetworkConnected.
                    ConnectionType = GetString(_deviceManager.SelectedItem.IsNetworkConnected
                        ? "PrinterInfo_Network"
                        : "PrinterInfo_USB");
                }
                // With the null-conditional chain, missing utilities or system info yield null
                // rather than an exception.
                AppVersion = _hpSystemUtilities?.SystemInfo?.GetAppVersion(true);
                OperatingSystem = await _systemInfo.GetOsVersion();
                Language = _systemInfo.GetCurrentLanguage();
                Country = _systemInfo.GetCurrentRegion();
            }
            catch (Exception e)
            {
                _logger?.LogError("CustomerFeedbackViewModel: Error in GetPrinterInformation: " + e, false);
            }              

        }

        /// <summary>
        /// Joins a label and value for each of the six environment fields, each followed by %0D%0A
        /// (percent-encoded CR LF), then three section prompts separated by double breaks. It reads
        /// the current property values, so a field that is still null (for example, before
        /// GetPrinterInformation runs) adds empty text after its label.
        /// </summary>
        public string ConstructEmailBody()
        {
            var emailBody = _resourceInstance.GetString("Printer/Text") + " " + PrinterName + "%0D%0A" + 
                            _resourceInstance.GetString("OperatingSystem/Text") + " " + OperatingSystem + "%0D%0A" + 
                            _resourceInstance.GetString("Language/Text") + " " + Language + "%0D%0A" + 
                            _resourceInstance.GetString("Country/Text") + " " + Country + "%0D%0A" +
                            _resourceInstance.GetString("AppVersion/Text") + " " + AppVersion + "%0D%0A" +
                            _resourceInstance.GetString("ConnectionType/Text") + " " + ConnectionType + "%0D%0A%0D%0A" +
                            _resourceInstance.GetString("EmailBody_Comments") + "%0D%0A%0D%0A" +
                            _resourceInstance.GetString("EmailBody_Errors") + "%0D%0A%0D%0A" +
                            _resourceInstance.GetString("EmailBody_Steps");

            return emailBody;
        }

        /// <summary>
        /// gets the string for the requested string ID
        /// </summary>
        /// <param name="id">string ID</param>
        /// <returns></returns>
        public string GetString(string id)
        {
            // Falls back to the id itself when the static instance is null or returns null; for
            // example, GetString("PrinterInfo_USB") then yields "PrinterInfo_USB".
            return _printerInfoResourceInstance?.GetString(id) ?? id;
        }

        /// <summary>
        /// A null argument is ignored, so any helper set earlier is kept; the two
        /// feedback-completion methods depend on this call having been made.
        /// </summary>
        public void SetAdditionalParameters(ContentCommonHelper commonHelper)
        {
            if (commonHelper != null)
            {
                _commonHelper = commonHelper;
            }
        }

        /// <summary>
        /// Reads the user's responses from the Customer Feedback Screen and submits their response via
        /// the PDSMQ API Call
        /// </summary>
        /// <param name="comments">user comments to send feedback to devs</param>
        public async void SendFeedback(string comments)
        {
            // Sends only when the internet check passes. The form values are built from the
            // current selections, and the thank-you flag is raised only if submission completes
            // without an exception.
            if (_logger != null)
            {
                _logger.LogEnter("");
            }

            // When offline, the error flag is shown and the method returns before building or
            // sending anything, leaving ShowThankYou unchanged.
            if (!_connectionHelper.IsInternetAvailable(""))
            {
                ShowInternetError = true;

                if (_logger != null)
                {
                    _logger.LogInfo(LogLevel.Info,
                        "CustomerFeedbackViewModel: No internet connection detected", false);
                }

                if (_logger != null)
                {
                    _logger.LogExit("");
                }
                return;
            }

            Dictionary<string, string> customerFeedbackInfo = new Dictionary<string, string>();
            // The NPS score is sent as text (7 becomes "7"), and -1 becomes "unknown"; an empty or
            // null ease-of-use value also becomes "unknown".
            customerFeedbackInfo["rating_nps"] = NPSValue != -1 ? NPSValue.ToString() : "unknown";
            customerFeedbackInfo["rating_ease_of_use"] = !string.IsNullOrEmpty(EaseOfUseValue)
                ? EaseOfUseValue
                : "unknown";
            // Empty or null comments are stored as a null value under the "comments" key rather
            // than being left out.
            customerFeedbackInfo["comments"] = !string.IsNullOrEmpty(comments) ? comments : null;

            try
            {
                // When no tracker instance exists, opt-in is switched on just for this submission,
                // and the finally block calls SetUserOptInAsync(false, false) even if
                // FormSubmittedAsync throws.
                if (TrackerSingleton.Instance == null)
                {
                    await TrackerSingleton.SetUserOptInAsync(true, true);

                    try
                    {
                        await TrackerSingleton.Instance.PdsmqApi.FormSubmittedAsync("cscr",
                            "gotham",
                            "customer_feedback", "1.0", customerFeedbackInfo, null, null);
                    }
                    finally
                    {
                        await TrackerSingleton.SetUserOptInAsync(false, false);
                    }
                }
                else
                {
                    await TrackerSingleton.Instance.PdsmqApi.FormSubmittedAsync("cscr",
                        "gotham",
                        "customer_feedback", "1.0", customerFeedbackInfo, null, null);
                }
                SaveFeedbackCompleteSetting();

                if (_logger != null)
                {
                    _logger.LogInfo(LogLevel.Info,
                        "CustomerFeedbackViewModel: Report has been generated and sent", false);
                }

                // This is reached only when submission did not throw; on failure, the catch logs
                // the message and no thank-you is shown.
                ShowThankYou = true;

                if (_logger != null)
                {
                    _logger.LogInfo(LogLevel.Info,
                        "CustomerFeedbackViewModel: Feedback sent", false);
                }
            }
            catch (Exception ex)
            {
                if (_logger != null)
                {
                    _logger.LogError("CustomerFeedbackViewModel: Error sending feedback: " + ex.Message,
                        false);
                }
            }

            if (_logger != null)
            {
                _logger.LogExit("");
            }
        }

        /// <summary>
        /// Loads the stored completion flag into IsFeedbackComplete, which EnableSendFeedback
        /// reads; without a helper, the property keeps its current value.
        /// </summary>
        public async Task<bool> IsFeedbackAlreadyComplete()
        {
            if (_logger != null)
            {
                _logger.LogEnter("");
            }

            if (_commonHelper != null)
            {
                IsFeedbackComplete = await _commonHelper.GetFeedbackQuestionsComplete();
            }

            if (_logger != null)
            {
                _logger.LogExit("");
            }

            return false;
        }

        /// <summary>
        /// Persists feedback completion through the helper and is called by SendFeedback after a
        /// successful submission; without a helper, nothing is stored.
        /// </summary>
        public async Task<bool> SaveFeedbackCompleteSetting()
        {
            if (_logger != null)
            {
                _logger.LogEnter("");
            }

            if (_commonHelper != null)
            {
                await _commonHelper.SetFeedbackQuestionsComplete();
            }

            if (_logger != null)
            {
                _logger.LogExit("");
            }

            return false;
        }
    }
}
