/*
 * Runs the last setup page and sends the user on to printing or home. FirstTimeInit must run
 * first: it stores the navigation args and the shared setup helper, clears the first-print state
 * and copies the print commands from the args onto the helper, building default commands when the
 * args carry none. Initialize then sets up the title bar, moves the helper's shared CurrentState
 * forward and loads a first-print document and preview. The button handlers use those commands and
 * that state to navigate through the helper. GoHomeNeeded is raised by Initialize or by the
 * print-document path and is consumed once by OnLoadedHandler.
 */
using IXVEVO.ExtensionsVm.OobeSetup.Abstractions;
using IXVEVO.ExtensionViewModels.CommonUi;
using IXVEVO.Jarvis.DeviceSvcs;
using IXVEVO.Jarvis.Logger;
using IXVEVO.Jarvis.Storage;
using System;
using System.IO;
using System.Reflection;
using System.Threading.Tasks;
using HPResourceInstance.Abstractions;
using IXVEVO.ExtensionsVm.ExtensionBase;
using System.Collections.Generic;

namespace IXVEVO.ExtensionsVm.OobeSetup
{
    /// <summary>
    /// viewmodel for the final congrats page
    /// </summary>
    public class OobeCongratsViewModel : CancelPageViewModel
    {
        private readonly IDeviceManager _deviceManager;
        private IResourceInstance _resourceInstance;
        private IOobeSetupHelper _oobeSetupHelper;
        private readonly ILogHelper _logger;
        /// <summary>
        /// Args received in FirstTimeInit; they are passed again on every GoToPage and GoHome call
        /// from this page.
        /// </summary>
        private OobeExtCommandEventArgs _oobeArgs;
        private string _printerModelName;
        private IAppSettings _appSettings;
        /// <summary>
        /// Backing flag read by OnLoadedHandler, which navigates home once and then clears it.
        /// </summary>
        private bool _goHomeNeeded;
        private bool _showFirstPrintScreen;
        private bool _showFirstPrintCannedImage;
        private IHPFile _firstPrintDocument;
        private Stream _firstPrintCannedImage;
        private string _firstPrintPreviewImage;

        /// <summary>
        /// Each null dependency throws ArgumentNullException, checked in the order logger,
        /// deviceManager, appSettings. The setup helper is not available here; it comes later from
        /// FirstTimeInit.
        /// </summary>
        public OobeCongratsViewModel(IDeviceManager deviceManager, IAppSettings appSettings, ILogHelper logger) : base(PageId.OobeCongrats)
        {
            if (logger == null)
            {
                throw new ArgumentNullException(nameof(logger));
            }

            if (deviceManager == null)
            {
                throw new ArgumentNullException(nameof(deviceManager));
            }

            if( appSettings == null )
            {
                throw new ArgumentNullException(nameof(appSettings));
            }

            this._deviceManager = deviceManager;
            this._logger = logger;
            this._appSettings = appSettings;
           
        }

        // Allow user to start up the print experience from any destination.
        private void PrintHandler()
        {
            this._logger.LogEnter();

            // PrintCmd is the command FirstTimeInit found under key "PrintChoice", or the default
            // it built. When it is null, the code falls back to PrintChooseSource, the same page
            // that default command uses.
            IExtensionCommand cmd = this._oobeSetupHelper.PrintCmd;
            // CurrentState is set to Home before leaving, so if this page is shown again,
            // Initialize sees Home and raises GoHomeNeeded.
            this._oobeSetupHelper.CurrentState = OobeProgressStates.Home;
            PageId printChooseSourcePageType = PageId.None;
            if (cmd != null)
            {
                printChooseSourcePageType = cmd.CommandPageType;
            }
            else
            {
                printChooseSourcePageType = PageId.PrintChooseSource;
            }
            this._oobeSetupHelper.GoToPage(printChooseSourcePageType, this._oobeArgs);
            this._logger.LogExit();
        }

        private void PrintDocumentHandler()
        {
            this._logger.LogEnter();

            // The page comes from PrintPhotoDocCmd when one exists. Otherwise a remote printer
            // gets FilePickerIppPreview and any other device gets FilePicker, which mirrors the
            // defaults built in FirstTimeInit.
            IExtensionCommand printDocCmd = this._oobeSetupHelper.PrintPhotoDocCmd;
            this._oobeSetupHelper.CurrentState = OobeProgressStates.Home;
            PageId pageType = PageId.None;
            if (printDocCmd != null)
            {
                pageType = printDocCmd.CommandPageType;
            }
            else if(this._oobeSetupHelper.CurrentDevice?.IsRemotePrinter == true ) // Separate for PrinterType
            {
                pageType = PageId.FilePickerIppPreview;
            }
            else
                pageType = PageId.FilePicker;

            // PageId.None is only possible here when the command itself carries None as its page
            // type; in that case nothing navigates.
            if (pageType != PageId.None)
            {
                // FirstPrintDocument is whatever Initialize loaded and may be null if neither the
                // remote nor the bundled document was available.
                OobeExtCommandEventArgs oobeArg = this._oobeSetupHelper.GetFirstPrintArgs(FirstPrintDocument);
                // Raised before navigating, so the next OnLoadedHandler call on this page sends
                // the user home.
                this.GoHomeNeeded = true;
                this._oobeSetupHelper.GoToPage(pageType, oobeArg);
            }
                
            this._logger.LogExit();
        }

        #region Properties

        public string PrinterModelName
        {
            // Recomputed on every read, so a value given to the setter lasts only until the next
            // get. Precedence is CurrentDevice, then DiscoveredPrinterInfo, then
            // NetworkPrinterDisplayName. Within a device, an empty DisplayName falls back to
            // ModelName: DisplayName "" with ModelName "M" returns "M". Reading before
            // FirstTimeInit throws, because the helper is still null.
            get
            {
                // enhance logic to show the correct printer name 
                if (this._oobeSetupHelper.CurrentDevice != null)
                {
                    if (string.IsNullOrEmpty(this._oobeSetupHelper.CurrentDevice.DisplayName))
                        _printerModelName = this._oobeSetupHelper.CurrentDevice.ModelName;
                    else
                        _printerModelName = this._oobeSetupHelper.CurrentDevice.DisplayName;
                }
                else if (this._oobeSetupHelper.DiscoveredPrinterInfo != null)
                {
                    if (string.IsNullOrEmpty(this._oobeSetupHelper.DiscoveredPrinterInfo.DisplayName))
                        _printerModelName = this._oobeSetupHelper.DiscoveredPrinterInfo.ModelName;
                    else
                        _printerModelName = this._oobeSetupHelper.DiscoveredPrinterInfo.DisplayName;
                }
                else
                {
                    _printerModelName = this._oobeSetupHelper.NetworkPrinterDisplayName;
                }
                return _printerModelName;
            }
            set
            {
                SetProperty(ref this._printerModelName, value);
            }
        }

        public bool GoHomeNeeded
        {
            get => _goHomeNeeded;
            set => SetProperty(ref _goHomeNeeded, value);
        }

        /// <summary>
        /// Set from CanShowFirstPrintScreen in Initialize and again in GetFirstPrintDocument when
        /// no remote document was found.
        /// </summary>
        public bool ShowFirstPrintScreen
        {
            get => _showFirstPrintScreen;
            set => SetProperty(ref _showFirstPrintScreen, value);
        }

        /// <summary>
        /// Set to true only when the bundled PDF is used as the first-print document, and false
        /// when a remote preview image exists.
        /// </summary>
        public bool ShowFirstPrintCannedImage
        {
            get => _showFirstPrintCannedImage;
            set => SetProperty(ref _showFirstPrintCannedImage, value);
        }

        public IHPFile FirstPrintDocument
        {
            get => _firstPrintDocument;
            set => SetProperty(ref _firstPrintDocument, value);
        }

        /// <summary>
        /// Holds the embedded preview image loaded in Initialize; FirstTimeInit resets it to null.
        /// </summary>
        public Stream FirstPrintCannedImage
        {
            get => _firstPrintCannedImage;
            set => SetProperty(ref _firstPrintCannedImage, value);
        }

        public string FirstPrintPreviewImage
        {
            get => _firstPrintPreviewImage;
            set => SetProperty(ref _firstPrintPreviewImage, value);
        }

        #endregion Properties

        #region Public Methods

        /// <summary>
        /// Run the first time the view is navigated to.
        /// </summary>
        public void FirstTimeInit(OobeExtCommandEventArgs oobeArgs)
        {
            // The args are checked here, so every later use of oobeArgs in this method sees a
            // non-null value.
            if (oobeArgs == null)
            {
                throw new ArgumentNullException(nameof(oobeArgs));
            }           

            this._oobeArgs = oobeArgs;
            this._oobeSetupHelper = oobeArgs.OobeSetupHelper;
            if (this._oobeSetupHelper == null)
            {
                // The helper is the required source of all shared state; every handler on this
                // page dereferences it.
                throw new ArgumentNullException(nameof(_oobeSetupHelper));
            }

            ExtensionEventArgs = this._oobeArgs;

            //reset the first print canned image.
            this.FirstPrintCannedImage = null;
            // These four resets stop first-print state from an earlier visit showing before
            // Initialize reloads it.
            this.FirstPrintPreviewImage = string.Empty;
            this.ShowFirstPrintCannedImage = false;
            this.ShowFirstPrintScreen = false;

            this.HelperObject = this._oobeSetupHelper;
            this._oobeSetupHelper.CanCreateOwsSession = this._oobeArgs.CanCreateOwsSession;
            this._resourceInstance = ResourceModule.GetRegisteredInstance(HPResourceInstance.Abstractions.ResourceModuleId.OobeSetup);

            this._logger.LogInfo("OobeCongratsViewModel finding optional commands");
            if (oobeArgs != null)
            {
                List<IExtensionCommand> commands = oobeArgs.Commands;
                if (commands != null)
                {
                    // Commands are matched by exact KeyName. A later match overwrites an earlier
                    // one, and keys that are not found leave the helper's previous command,
                    // possibly null, in place.
                    foreach (var exCmd in commands)
                    {
                        if (exCmd?.KeyName == "PrintChoice")
                        {
                            this._oobeSetupHelper.PrintCmd = exCmd;
                        }
                        if (exCmd?.KeyName == "PrintPhotos4")
                        {
                            this._oobeSetupHelper.PrintPhotoDocCmd = exCmd;
                        }
                    }
                }
                else
                {
                    // we end up here when coming from one of the extended OOBE pages, but user chooses 'being printing'
                    // so we still need a PrintCommand available.
                    this._logger?.LogInfo("coming from UserOnb create dummy commands");

                    // The defaults use the same page types that PrintHandler and
                    // PrintDocumentHandler fall back to, so the print buttons still work without
                    // supplied commands.
                    this._oobeSetupHelper.PrintCmd = new GenericCommand("PrintChoice", new Dictionary<string, string>())
                    {
                        AnalyticsLabel = "/Print/PrintChoice",
                        CommandPageType = PageId.PrintChooseSource
                    };

                    if (this._oobeSetupHelper.CurrentDevice?.IsRemotePrinter == true) // Separate for PrinterType
                    {
                        this._oobeSetupHelper.PrintPhotoDocCmd = new GenericCommand("PrintDocumentIppPreview", new Dictionary<string, string>())
                        {
                            AnalyticsLabel = "/Print/PrintDocumentIppPreview",
                            CommandPageType = PageId.FilePickerIppPreview
                        };
                    }
                    else
                    {
                        this._oobeSetupHelper.PrintPhotoDocCmd = new GenericCommand("PrintDocument", new Dictionary<string, string>())
                        {
                            AnalyticsLabel = "/Print/PrintDocument",
                            CommandPageType = PageId.FilePicker
                        };
                    }
                }  
            }           
        }

        /// <summary>
        /// Click handler for the skip button.
        /// </summary>
        public void SkipButtonHandler()
        {
            // Goes straight home with the stored args and does not touch CurrentState or
            // GoHomeNeeded.
            this._oobeSetupHelper.GoHome(this._oobeArgs);
        }

        /// <summary>
        /// Initializes this view model based on it's current state.
        /// </summary>
        public async Task Initialize()
        {
            this._logger?.LogEnter("");
            // Nothing runs here when FirstTimeInit has not supplied a helper; the page keeps its
            // reset state.
            if (this._oobeSetupHelper != null)
            {
                this._oobeSetupHelper.ShellTitleBar.SetTitleBarElements(null, PageId.OobeInitialize, false, false, null, false, false, false, false);
                // Need to have an empty canvas
                this._oobeSetupHelper.ShellTitleBar.HideNavigation(true);
                this._oobeSetupHelper.ShellTitleBar.HideSwBackButton(true);

                this.ShowCancelConfirmation = false;

                // This value is fetched again in GetFirstPrintDocument when no remote document is
                // found.
                ShowFirstPrintScreen = await this._oobeSetupHelper.CanShowFirstPrintScreen();
                // CurrentState acts as a small cycle across visits. Any earlier state such as
                // ConnDet becomes Congrats. On a return visit Congrats becomes Home. A visit that
                // finds Home raises GoHomeNeeded, so OnLoadedHandler leaves at once.
                if (this._oobeSetupHelper.CurrentState == OobeProgressStates.Home)
                {
                    // user was canceling and then chose to finish setup on home page, reach OOBE congrats page via unsave/exit OOBE, show congrats page
                    GoHomeNeeded = true;
                }
                // Select 'Manage Devices' from FirstTime Internet connected
                //Going to home page is wrong when user is setting up OOBE from Manage Devices page
                else if (this._oobeSetupHelper.CurrentState == OobeProgressStates.Congrats)
                {
                    // user was all done with OOBE and chose 'return HOME' or doing something in another OOBE page and restarted at congrats page
                    this._oobeSetupHelper.CurrentState = OobeProgressStates.Home;
                }
                else
                {
                    this._oobeSetupHelper.CurrentState = OobeProgressStates.Congrats;
                }
                 
                var assembly = this.GetType().GetTypeInfo().Assembly;
                // GetManifestResourceStream returns null when no embedded resource has this exact
                // name, so the name must match the resource's namespace path.
                this.FirstPrintCannedImage = assembly.GetManifestResourceStream("IXVEVO.ExtensionsVm.OobeSetup.Assets.image_preview.png");
                // Loaded after the state change, so any navigation decision above does not wait on
                // file work.
                FirstPrintDocument = await GetFirstPrintDocument();
            }
            this._logger?.LogExit("");
        }

        private async Task<IHPFile> GetFirstPrintDocument()
        {
            this._logger?.LogEnter("");
            IHPFile firstPrintdocument = null;
            // The remote document is tried only while FirstPrintUrl is set. Each failure clears
            // the URL, so later calls go straight to the bundled fallback.
            if (!string.IsNullOrEmpty(this._oobeSetupHelper.FirstPrintUrl))
            {
                firstPrintdocument = await this._oobeSetupHelper.GetFirstPrintFile();
                if (firstPrintdocument != null)
                {
                    FirstPrintPreviewImage = await this._oobeSetupHelper.GetFirstPrintPreviewImagePath(firstPrintdocument);
                    // A remote document is kept only if it also has a preview image path.
                    // Otherwise it is discarded and the canned-image path below is tried.
                    if (!string.IsNullOrEmpty(FirstPrintPreviewImage))
                    {
                        ShowFirstPrintCannedImage = false;
                    }
                    else
                    {
                        this._logger?.LogError("FirstPrintPreviewImage is empty");
                        firstPrintdocument = null;
                        this._oobeSetupHelper.FirstPrintUrl = null;
                    }
                }
                else
                    this._oobeSetupHelper.FirstPrintUrl = null;
            }

            if (firstPrintdocument == null)
            {
                this._logger?.LogInfo("firstPrintdocument is null");
                // The bundled document is used only when the helper allows the first-print screen.
                ShowFirstPrintScreen = await this._oobeSetupHelper.CanShowFirstPrintScreen();
                if (ShowFirstPrintScreen)
                {
                    // try copying local file
                    try
                    {
                        // The bundled PDF is copied into local storage under a fixed name.
                        var hp_filename = this._oobeSetupHelper.HpFileSystem.GetLocalStorageFolderPath() + Path.DirectorySeparatorChar + "hp_smart.pdf";
                        // The copy happens once. Later calls reuse the existing file, and
                        // File.Create would truncate any file already at that path.
                        if (!File.Exists(hp_filename))
                        {
                            var assembly = this.GetType().GetTypeInfo().Assembly;
                            Stream data = assembly.GetManifestResourceStream("IXVEVO.ExtensionsVm.OobeSetup.Assets.hp_smart.pdf");
                            using (var ws = File.Create(hp_filename))
                            {
                                // Rewinding before CopyTo makes sure the whole resource is written
                                // from its start.
                                data?.Seek(0, SeekOrigin.Begin);
                                data?.CopyTo(ws);
                            }
                        }
                        if (File.Exists(hp_filename))
                        {
                            // test & validate, and if good ... use 
                            firstPrintdocument = await HPFile.FromPathAsync(hp_filename, this._logger);
                            ShowFirstPrintCannedImage = true;
                        }
                    }
                    catch (Exception ex)
                    {
                        this._logger?.LogException("Exception in GetFirstPrintDocument", ex);
                    }
                }
            }

            this._logger?.LogExit($"firstPrintdocument :{firstPrintdocument?.Path} ShowFirstPrintCannedImage:{this.ShowFirstPrintCannedImage}");

            return firstPrintdocument;
        }

        /// <summary>
        /// Do some work once the page is loaded based on msg states.
        /// </summary>
        public void OnLoadedHandler()
        {
            // Clearing the flag after GoHome makes the redirect happen once per request.
            if (GoHomeNeeded)
            {
                this._oobeSetupHelper.GoHome(this._oobeArgs);
                this.GoHomeNeeded = false;
            }
        }

        public async void CancelButtonHandler()
        {
            // The confirmation appears only after UpdateAssociatedStatus completes. Because the
            // method is async void, callers cannot await it or observe its exceptions.
            await UpdateAssociatedStatus();

            ShowCancelConfirmation = true;
        }

        public void NextButtonHandler()
        {
            this._logger.LogEnter();
            // When the helper's ExitOobeSetup is set, the Next button does nothing.
            if (!this._oobeSetupHelper.ExitOobeSetup)
            {
                this.PrintHandler();
            }
            this._logger.LogExit();
        }

        public void PrintButtonHandler()
        {
            this._logger.LogEnter();
            // Uses the same ExitOobeSetup guard as NextButtonHandler, but starts the document
            // print path instead.
            if (!this._oobeSetupHelper.ExitOobeSetup)
            {
                this.PrintDocumentHandler();
            }
            this._logger.LogExit();
        }

        #endregion Public Methods
    }
}
