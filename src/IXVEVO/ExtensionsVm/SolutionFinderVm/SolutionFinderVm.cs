using IXVEVO.CoreVm.Converters;
using IXVEVO.ExtensionsVm.PrinterControlContentVm;
using IXVEVO.ExtensionViewModels.CommonUi;
using HPResourceInstance.Abstractions;
using IXVEVO.Jarvis.DeviceSvcs;
using IXVEVO.Jarvis.DeviceSvcs.Definitions;
using IXVEVO.Jarvis.DevSettings;
using IXVEVO.Jarvis.Logger;
using IXVEVO.Jarvis.Storage;
using IXVEVO.SolutionFinderService.Abstractions;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using IXVEVO.AppTracking.Abstractions;

namespace IXVEVO.ExtensionsVm.SolutionFinderVm
{
    public class SolutionFinderVm : BindableBase
    {
        /// <summary>
        /// Resource Instance for assets in Extension
        /// </summary>
        private readonly IResourceInstance _resourceInstance;

        /// <summary>
        /// Instance for Solution Finder service
        /// </summary>
        private readonly ISolutionFinderService _solutionFinder;

        /// <summary>
        /// Extension Arguments
        /// </summary>
        private readonly SolutionFinderExtensionArgs _sfsExtArgs;

        /// <summary>
        /// String representation of the printer status
        /// </summary>
        private readonly string _statusString;

        /// <summary>
        /// Flag indicating if Opt-In is required
        /// </summary>
        private bool _optInRequired;

        /// <summary>
        /// Flag to indicate if Waiting for data is required
        /// </summary>
        private bool _waitingForData;

        /// <summary>
        /// Number of solutions found
        /// </summary>
        private string _solutionsCount;

        /// <summary>
        /// Message describing the solutions found
        /// </summary>
        private string _solutionsFoundMessage;

        /// <summary>
        /// Message displayed when no solutions are found
        /// </summary>
        private string _sorryMessage;

        /// <summary>
        /// Website displayed in modal when no solutions are found
        /// </summary>
        private string _supportWebsiteMessage;

        /// <summary>
        /// Title used when offline and printer title cannot be retrieved
        /// </summary>
        private readonly string _titleUnavailableString;

        /// <summary>
        /// Status Helper for getting the right string for printer status
        /// </summary>
        private readonly IStatusHelper _statusHelper;

        /// <summary>
        /// Title bar to handle page navigation
        /// </summary>
        private IShellTitleBar _shellTitleBar;

        /// <summary>
        /// Log file for logging informational messages and Exceptions
        /// </summary>
        private ILogHelper _logHelper;

        /// <summary>
        /// Sngleton object for reading/writing application settings
        /// </summary>
        private IAppSettings _appSettings;

        /// <summary>
        /// Device manager for getting selected device
        /// </summary>
        private IDeviceManager _devMgr;

        /// <summary>
        /// Gets the Cancel command
        /// </summary>
        public ICommand CancelCommand { get; private set; }
        /// <summary>
        /// Gets the opt-in command
        /// </summary>
        public ICommand OptInCommand { get; private set; }
        /// <summary>
        /// Gets the support command
        /// </summary>
        public ICommand SupportCommand { get; private set; }
        /// <summary>
        /// Gets the location of the browser webpage
        /// </summary>
        public string BrowserAsset { get; private set; }

        /// <summary>
        /// This is set after the first successful fetch so that going back and forth to the page
        /// does not request solutions again.
        /// </summary>
        public bool SolutionsRetrieved { get; set; }
        /// <summary>
        /// Gets or sets the WaitingForData
        /// </summary>
        public bool WaitingForData
        {
            get
            {
                return _waitingForData;
            }
            set
            {
                _waitingForData = value;
                OnPropertyChanged("WaitingForData");
            }
        }

        /// <summary>
        /// Gets or sets the Opt-In
        /// </summary>
        public bool OptInRequired
        {
            get
            {
                return _optInRequired;
            }
            set
            {
                _optInRequired = value;
                OnPropertyChanged("OptInRequired");
            }
        }
        /// <summary>
        /// Flag to indicate if there are solutions or not
        /// </summary>
        private bool _solutionsFound = true;
        
        public bool SolutionsFound
        {
            get
            {
                return _solutionsFound;
            }
            set
            {
                _solutionsFound = value;
                OnPropertyChanged("SolutionsFound");
            }
        }
        /// <summary>
        /// Gets or sets the number of solutions found
        /// </summary>
        public string SolutionsCount
        {
            get
            {
                return _solutionsCount;
            }
            set
            {
                _solutionsCount = value;
                OnPropertyChanged("SolutionsCount");
            }
        }

        /// <summary>
        /// Gets or sets the message describing the solutions found
        /// </summary>
        public string SolutionsFoundMessage
        {
            get
            {
                return _solutionsFoundMessage;
            }
            set
            {
                _solutionsFoundMessage = value;
                OnPropertyChanged("SolutionsFoundMessage");
            }
        }

        /// <summary>
        /// Gets or sets the message when no solutions are found
        /// </summary>
        public string SorryMessage
        {
            get
            {
                return _sorryMessage;
            }
            set
            {
                _sorryMessage = value;
                OnPropertyChanged("SorryMessage");
            }
        }

        /// <summary>
        /// Gets or sets the website included in the modal when no solutions are found
        /// </summary>
        public string SupportWebSite
        {
            get
            {
                return _supportWebsiteMessage;
            }
            set
            {
                _supportWebsiteMessage = value;
                OnPropertyChanged("SupportWebSite");
            }
        }



        private ObservableCollection<ISfsSolution> _solutions = new ObservableCollection<ISfsSolution>();

        /// <summary>
        /// Gets or sets the list of Solutions
        /// </summary>
        public ObservableCollection<ISfsSolution> Solutions
        {
            get
            {
                return _solutions;
            }
            set
            {
                _solutions = value;
                OnPropertyChanged("Solutions");
            }
        }
        /// <summary>
        /// This holds the solution with UriType "ProductPage"; it is taken out of Solutions and is
        /// what SupportCommand launches.
        /// </summary>
        public ISfsSolution ProductSupportSolution;

        /// <summary>
        /// Gets or sets the Device Info
        /// </summary>
        public IDeviceStatusInfo DeviceInfo { get; set; }

        /// <summary>
        /// Gets or sets the App Settings XML key
        /// </summary>
        public string AppSettingsXml { get; set; }

        /// <summary>
        /// Gets or sets the name of the Usage Data Opt-In setting
        /// </summary>
        public string UsageOptInSettingName { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="SolutionFinderVm"/> class
        /// </summary>
        public SolutionFinderVm()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SolutionFinderVm"/> class
        /// </summary>
        /// <param name="solutionFinder">Solution Finder Provider</param>
        /// <param name="printerStatus">String representation of the printer status</param>
        /// <param name="args">The Solution Finder launch arguments</param>
        public SolutionFinderVm(ISolutionFinderService solutionFinder, IDeviceStatus printerStatus, 
            SolutionFinderExtensionArgs args, IAppSettings appSettings, IShellTitleBar shellTitleBar, IDeviceManager devMgr)
        {
            // Only solutionFinder and args are checked for null; the other dependencies are used
            // without a check.
            if (solutionFinder == null)
            {
                throw new ArgumentNullException("solutionFinder");
            }

            if (args == null)
            {
                throw new ArgumentNullException("args");
            }

            _statusHelper = new StatusHelper();

            _resourceInstance = ResourceModule.GetRegisteredInstance(ResourceModuleId.SolutionFinder);

            _solutionFinder = solutionFinder;
            _sfsExtArgs = args;
            // The status text is worked out once here, and the sorry, found and title messages all
            // reuse it.
            _statusString = _statusHelper.GetString(printerStatus.SupportedCurrentStatus, printerStatus.IoRef, printerStatus.AlertDetails);
            _shellTitleBar = shellTitleBar;
            _devMgr = devMgr;
            _logHelper = devMgr?.Logger;

            _appSettings = appSettings;

            _titleUnavailableString = _resourceInstance.GetString("TitleUnavailableMessage");

            var strSorry = _resourceInstance.GetString("SorryMessage");
            // The sorry message and support website text are formatted once at construction and
            // are not updated if the status or model changes later.
            SorryMessage = string.Format(strSorry, _statusString);

            var strWebsite = _resourceInstance.GetString("SupportWebSite");
            // This needs devMgr and its SelectedItem to be non-null, even though the logger line
            // above allows a null devMgr.
            SupportWebSite = string.Format(strWebsite, _devMgr.SelectedItem.ModelName);

            CancelCommand = new BindableCommand(CancelCommandHandler);
            OptInCommand = new BindableCommand(OptInCommandHandler);
            SupportCommand = new BindableCommand(SupportCommandHandler);
        }

        /// <summary>
        /// Displays the Solution Finder Solutions
        /// </summary>
        /// <returns>Task awaiting the request to get Solutions</returns>
        public async Task DisplaySolutions(IDeviceStatusInfo devInfo)
        {
            // Solutions are only fetched when the stored usage-data setting equals
            // Boolean.TrueString ("True"); a missing setting or any other value sets OptInRequired
            // instead.
            var isOptInValid = await _appSettings.GetAppSetting(AppSettingsXml, "AppUsageDataOptin");
            if (isOptInValid != null && isOptInValid.SettingValue == Boolean.TrueString)
            {
                OptInRequired = false;

                // SolutionsRetrieved is never reset in this class, so once it is set, later calls
                // on the same instance skip the fetch and keep the earlier results.
                if (!SolutionsRetrieved)
                {
                    WaitingForData = true;
                    // wait for device status information to be populated
                    await GetDeviceStatusInfoAsync(devInfo);

                    var count = 0;

                    if (_sfsExtArgs.Type == SolutionFinderExtensionArgs.SolutionType.Status)
                    {
                        // get solutions based on status
                        count = await GetSolutionsForStatus(this.DeviceInfo);
                    }
                    else
                    {
                        count = await GetSolutionsForRequest(this.DeviceInfo, _sfsExtArgs.Request);
                    }

                    var tempSolutionsFoundMessage = string.Empty;

                    // SolutionsRetrieved is set only after a fetch completes; if
                    // GetSolutionsForStatus or GetSolutionsForRequest throws, it stays false and
                    // WaitingForData stays true.
                    SolutionsRetrieved = true;
                    WaitingForData = false;
                    SolutionsCount = count.ToString();
                    // The resource key is picked by count: 0 uses NoSolutionsFoundMessage, 1 uses
                    // SolutionFoundMessage, and anything larger uses SolutionsFoundMessage.
                    if (count == 0)
                    {
                        tempSolutionsFoundMessage = string.Format(_resourceInstance.GetString("NoSolutionsFoundMessage"), _statusString);
                    }
                    else if (count == 1)
                    {
                        tempSolutionsFoundMessage = string.Format(_resourceInstance.GetString("SolutionFoundMessage"), _statusString);
                    }
                    else
                    {
                        tempSolutionsFoundMessage = string.Format(_resourceInstance.GetString("SolutionsFoundMessage"), _statusString);
                    }
                    // Count in display message
                    SolutionsFoundMessage = count.ToString() + " " + tempSolutionsFoundMessage;
                    // SolutionsFound starts out true, so the no-solutions view stays hidden until
                    // a fetch has finished with a count of zero.
                    SolutionsFound = count > 0;

                    // track the screen that solutions were displayed for
                    TrackerSingleton.Instance?.PdsmqApi.ScreenDisplayedAsync(TrackerSingleton.Instance.AppFlow, null, "SolutionFinderSolutionsPage", DeviceInfo.Status.ToString());
                }
            }
            else
            {
                OptInRequired = true;
            }
        }

        /// <summary>
        /// Gets the list of Solutions for the current device and status
        /// Caches the solutions so that we don't keep requesting solutions when the user navigates
        /// back and forth to the Solution Finder
        /// </summary>
        /// <param name="device">Information for the device</param>
        /// <returns>Task waiting for completion</returns>
        private async Task<int> GetSolutionsForStatus(IDeviceStatusInfo device)
        {
            List<ISfsSolution> cachedSolutions = null;

            // The cache is static, so it is shared by every instance for the rest of the process;
            // entries are keyed first by model name, then by status within a list of single-entry
            // dictionaries.
            if (device.ModelName != null && CachedSolutions.ContainsKey(device.ModelName))
            {
                // Only the first dictionary that holds this status is used; because a list is
                // added only on a cache miss, each status appears at most once per model.
                var modelSolutions = CachedSolutions[device.ModelName].FirstOrDefault(d => d.ContainsKey(device.Status));
                if (modelSolutions != null)
                {
                    modelSolutions.TryGetValue(device.Status, out cachedSolutions);
                }
            }
            else if (device.ModelName != null)
            {
                // A model seen for the first time gets an empty status list here, so the Add below
                // can index the model key without checking for it.
                CachedSolutions[device.ModelName] = new List<Dictionary<StatusType, List<ISfsSolution>>>();
            }

            if (cachedSolutions == null)
            {
                cachedSolutions = await _solutionFinder.GetSolutions(device, abbreviated: true, fallback: true);
                foreach (var sln in cachedSolutions)
                {
                    // Blank titles are replaced before the list is cached, so later cache hits
                    // reuse the filled-in title and do not format it again.
                    if (sln.Title.Equals(String.Empty))
                    {
                        sln.Title = String.Format(_titleUnavailableString, _statusString);
                    }
                }

                var solutionsForStatus = new Dictionary<StatusType, List<ISfsSolution>>();
                solutionsForStatus[device.Status] = cachedSolutions;

                if (device.ModelName != null)
                {
                    CachedSolutions[device.ModelName].Add(solutionsForStatus);
                }
            }

            // Any solution whose UriType is "ProductPage" is pulled out of the displayed list and
            // kept for the support button, so the count shown never includes it.
            var solWithType = cachedSolutions.Where(sln => sln.UriType.Equals("ProductPage"));
            ProductSupportSolution = solWithType.FirstOrDefault();

            if (ProductSupportSolution != null)
            {
                // The product page entry is removed from a copy so the list stored in the cache
                // keeps it; a later cache hit can then find it again and set
                // ProductSupportSolution.
                cachedSolutions = new List<ISfsSolution>(cachedSolutions);
                cachedSolutions.Remove(ProductSupportSolution);
            }
            Solutions = new ObservableCollection<ISfsSolution>(cachedSolutions);

            return Solutions.Count;
        }
        /// <summary>
        /// Gets the list of Solutions for the current device and status
        /// Caches the solutions so that we don't keep requesting solutions when the user navigates
        /// back and forth to the Solution Finder
        /// </summary>
        /// <param name="device">Information for the device</param>
        /// <param name="request">Request information</param>
        /// <returns>Task waiting for completion</returns>
        private async Task<int> GetSolutionsForRequest(IDeviceStatusInfo device, SfsRequest request)
        {
            var solutionList = await _solutionFinder.GetSolutions(device, request, abbreviated: true, fallback: true);

            if (solutionList != null)
            {
                var solWithType = solutionList.Where(sln => sln.UriType.Equals("ProductPage"));
                ProductSupportSolution = solWithType.FirstOrDefault();

                if (ProductSupportSolution != null)
                {
                    solutionList = new List<ISfsSolution>(solutionList);
                    solutionList.Remove(ProductSupportSolution);
                }

                foreach (var sln in solutionList)
                {
                    if (sln.Title.Equals(String.Empty))
                    {
                        // Blank titles are filled using the request object here, while the status
                        // path uses _statusString.
                        sln.Title = String.Format(_titleUnavailableString, request);
                    }
                }
            }
            // A null result from the service becomes an empty collection, so the count is 0 and
            // the no-solutions message is shown.
            Solutions = new ObservableCollection<ISfsSolution>(solutionList ?? new List<ISfsSolution>());

            return Solutions.Count;
        }

        /// <summary>
        /// Handles the cancel command
        /// </summary>
        private void CancelCommandHandler()
        {
            _shellTitleBar?.GoBack();
        }

        private void OptInCommandHandler()
        {
            var extensionContentArgs = new PrinterControlContentArgs(
                null,
                ContentType.OptinSettings,
                UserType.Unknown);

            _shellTitleBar?.NavigateTo(PageId.Agreements, extensionContentArgs);
        }

        private void SupportCommandHandler()
        {
            // When a product page solution was found it is launched directly; otherwise the page
            // given by the launch arguments' SupportCommand is opened.
            if (ProductSupportSolution != null)
            {
                _solutionFinder.LaunchSolution(ProductSupportSolution);
            }
            else
            {
                var supportCommand = _sfsExtArgs.SupportCommand;
                _shellTitleBar?.NavigateTo(supportCommand.CommandPageType, null);
            }
        }

        /// <summary>
        /// Stores the device status information and requests the product information
        /// when details of the device are missing
        /// </summary>
        /// <returns></returns>
        private async Task GetDeviceStatusInfoAsync(IDeviceStatusInfo devInfo)
        {
            var device = _devMgr.SelectedItem;

            // this DeviceStatusInfo has all the Model, serialNumber etc
            this.DeviceInfo = devInfo;

            // Product info is requested only when one of these five fields is null or empty; when
            // all are present, nothing further is done.
            if (String.IsNullOrEmpty(this.DeviceInfo.ProductNumber) ||
                String.IsNullOrEmpty(this.DeviceInfo.ModelName) ||
                String.IsNullOrEmpty(this.DeviceInfo.FirmwareVersion) ||
                String.IsNullOrEmpty(this.DeviceInfo.SerialNumber) ||
                String.IsNullOrEmpty(this.DeviceInfo.ServiceId))
            {
                try
                {
                    var setPassword = true;
                    var modelName = string.Empty;

                    var retVal = await _devMgr.DeviceOperationService.GetProductInfo(device,
                        new Action<ProductInfoContainer>(value =>
                        {
                            setPassword = (value.IsPasswordSet == PasswordStatusEnum.Set);
                            modelName = value.ModelName;
                        }));

                    // The model name is copied onto both the selected device and DeviceInfo only
                    // when the device had none and the callback supplied one.
                    if (String.IsNullOrEmpty(device.ModelName) && modelName != String.Empty)
                    {
                        device.ModelName = modelName;
                        DeviceInfo.ModelName = modelName;
                    }

                    // A false result is logged and does not stop the flow; the fetch then goes
                    // ahead with whatever DeviceInfo already holds.
                    if (!retVal)
                    {
                        _logHelper.LogError("Failed to perform GetProductInfo operation");
                    }
                }
                catch (Exception ex)
                {
                    _logHelper.LogException(ex.Message, ex);
                }
            }
        }
        #region CACHE SYSTEM

        /// <summary>
        /// Static dictionary to hold cached solutions for the application session
        /// </summary>
        static readonly Dictionary<string, List<Dictionary<StatusType, List<ISfsSolution>>>> CachedSolutions = new Dictionary<string, List<Dictionary<StatusType, List<ISfsSolution>>>>();

        #endregion //CACHE SYSTEM
    }
}
