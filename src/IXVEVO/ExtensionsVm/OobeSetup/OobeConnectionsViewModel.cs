/*
 * Runs the page of a printer setup flow that moves a printer onto the user's network and shows
 * progress as four on-screen steps. Initialize loads the step images and calls StartSetupProcess.
 * That method is a loop over ConnectionPageStates that calls ConnectToPrinter,
 * GetNetworkProfilesFromPrinter, SetActiveProfileInPrinter or the BLE configuration call,
 * GetIpAddressFromPrinter and DisconnectFromPrinter, and it routes each failure to an error state.
 * Before each state's work, UpdateUI redraws the step indicators through UpdateStep1 to
 * UpdateStep4. When the loop ends, it either navigates onward or raises error flags, and the
 * public handlers react to the user's choice from those error views. FirstTimeInit must run before
 * Initialize, because the other members read the helper and the resource instance it stores.
 */
using IXVEVO.CoreVm;
using IXVEVO.ExtensionsVm.OobeSetup.Abstractions;
using IXVEVO.ExtensionViewModels.CommonUi;
using IXVEVO.Jarvis.Discovery;
using IXVEVO.Jarvis.DeviceSvcs;
using IXVEVO.Jarvis.DeviceSvcs.Definitions;
using IXVEVO.Jarvis.DevSettings;
using IXVEVO.Jarvis.Logger;
using IXVEVO.Jarvis.Storage;
using IXVEVO.Jarvis.SysUtils;
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using IXVEVO.Jarvis.Auth;
using IXVEVO.Jarvis.Http;
using IXVEVO.Jarvis.Definitions;
using Newtonsoft.Json;
using HPResourceInstance.Abstractions;
using IXVEVO.Jarvis.Discovery.Ble;
using IXVEVO.AppTracking.Abstractions;
using IXVEVO.OwsCommunication;

namespace IXVEVO.ExtensionsVm.OobeSetup
{
    /// <summary>
    /// Exposes bindable properties for the view. The loop, the step drawers and the handlers share
    /// CurrentProgressState, _prevState, _exitFlow, _failedCount and the error flags, so changing
    /// when one of them is written changes what the others see.
    /// </summary>
    public class OobeConnectionsViewModel : CancelPageViewModel
    {
        /// <summary>
        /// Fixed address used for the printer while the PC is joined to the printer's own network.
        /// CreateDevice caches the record it builds for this address, ConnectToPrinter checks
        /// reachability against that record, and TryAgainHandler probes the address to tell whether
        /// the PC is still on that network.
        /// </summary>
        private const string AwcIpAddress = "192.168.223.1";

        /// <summary>
        /// Source of the BLE discovery provider and of DeviceOperationService, which carries out
        /// every printer-side operation this page starts, including BLE and secure configuration,
        /// network lists, profiles and IP requests.
        /// </summary>
        readonly IDeviceManager _deviceManager;

        /// <summary>
        /// Looked up in FirstTimeInit; every step text in UpdateStep1 to UpdateStep4 is read from
        /// it by resource key, so drawing a step before FirstTimeInit has run would dereference
        /// null.
        /// </summary>
        private IResourceInstance _resourceInstance;
        /// <summary>
        /// Shared flow state taken from the page arguments. It holds the connection type,
        /// PrinterInfo, CurrentDevice, the user's SSID and key, and the CurrentState progress value
        /// that other pages of the flow read after navigation.
        /// </summary>
        private IOobeSetupHelper _oobeSetupHelper;
        private readonly ILogHelper _logger;
        /// <summary>
        /// Read for IsAwcByBleOnlyMode, which decides whether BLE failures retry BLE or fall back
        /// to joining the printer's network.
        /// </summary>
        private readonly IDeveloperSettings _devSettings;

        /// <summary>
        /// Arguments this page was opened with. They are passed to every GoToPage and GoHome call
        /// so the next page receives the same helper.
        /// </summary>
        private OobeExtCommandEventArgs _oobeArgs;

        /// <summary>
        /// Drawing mode for the UpdateStepN methods. Only UpdateStep4 has a case for Done; the
        /// other three draw just their common base layout for it.
        /// </summary>
        enum StepState
        {
            Progress,
            Fail,
            Done
        }

        /// <summary>
        /// The model name and SSID fields are overwritten from the helper on every read of their
        /// properties, so a value set through a setter lasts only until the next get.
        /// </summary>
        private string _printerModelName;
        private string _clientNetworkSsid;
        /// <summary>
        /// Printer type flags set in Initialize for a USB-connected device. They choose between the
        /// ethernet suggestion and the generic error, and they pick the target page in
        /// ContinueAfterFailingHandler and TryEthernetHandler.
        /// </summary>
        private bool _isE2Eprinter;
        private bool _isFlexPrinterWithOffer;

        /// <summary>
        /// The state whose work the loop most recently finished. Most cases write it before
        /// choosing the next state. Disconnecting, ErrorDisconnecting, UpdateStep4,
        /// Update4prevStates and TryAgainHandler read it to learn how the run got where it is.
        /// </summary>
        private OobeSetupHelper.ConnectionPageStates _prevState;

        /// <summary>
        /// Text1String to Text4String are the headline texts of the four steps. The UpdateStepN
        /// methods fill them from resource keys, and StartSetupProcess blanks them at the start of
        /// each run.
        /// </summary>
        private string _text1String;
        public string Text1String
        {
            get
            {
                return _text1String;
            }
            set
            {
                SetProperty(ref _text1String, value);
            }
        }

        private string _text2String;
        public string Text2String
        {
            get
            {
                return _text2String;
            }
            set
            {
                SetProperty(ref _text2String, value);
            }
        }

        private string _text3String;
        public string Text3String
        {
            get
            {
                return _text3String;
            }
            set
            {
                SetProperty(ref _text3String, value);
            }
        }

        private string _text4String;
        public string Text4String
        {
            get
            {
                return _text4String;
            }
            set
            {
                SetProperty(ref _text4String, value);
            }
        }

        /// <summary>
        /// TextDesc1String to TextDesc4String are the sub-lines under a step. They appear only
        /// while the matching TextDescNVisibility is true, which the drawers switch on for the step
        /// that currently shows a spinner.
        /// </summary>
        private string _textDesc1String;
        public string TextDesc1String
        {
            get
            {
                return _textDesc1String;
            }
            set
            {
                SetProperty(ref _textDesc1String, value);
            }
        }

        private string _textDesc2String;
        public string TextDesc2String
        {
            get
            {
                return _textDesc2String;
            }
            set
            {
                SetProperty(ref _textDesc2String, value);
            }
        }
        private string _textDesc3String;
        public string TextDesc3String
        {
            get
            {
                return _textDesc3String;
            }
            set
            {
                SetProperty(ref _textDesc3String, value);
            }
        }

        private string _textDesc4String;
        public string TextDesc4String
        {
            get
            {
                return _textDesc4String;
            }
            set
            {
                SetProperty(ref _textDesc4String, value);
            }
        }

        /// <summary>
        /// Dot and spinner flags pair up per step. A step in progress hides its dot and shows its
        /// spinner; done, pending or failed steps show the dot with the image chosen in the
        /// matching DotNSourceStream.
        /// </summary>
        private bool _dot1Visibility;
        public bool Dot1Visibility
        {
            get
            {
                return _dot1Visibility;
            }
            set
            {
                SetProperty(ref _dot1Visibility, value);
            }
        }

        private bool _dot2Visibility;
        public bool Dot2Visibility
        {
            get
            {
                return _dot2Visibility;
            }
            set
            {
                SetProperty(ref _dot2Visibility, value);
            }
        }

        private bool _dot3Visibility;
        public bool Dot3Visibility
        {
            get
            {
                return _dot3Visibility;
            }
            set
            {
                SetProperty(ref _dot3Visibility, value);
            }
        }

        private bool _dot4Visibility;
        public bool Dot4Visibility
        {
            get
            {
                return _dot4Visibility;
            }
            set
            {
                SetProperty(ref _dot4Visibility, value);
            }
        }

        private bool _spinner1Visibility;
        public bool Spinner1Visibility
        {
            get
            {
                return _spinner1Visibility;
            }
            set
            {
                SetProperty(ref _spinner1Visibility, value);
            }
        }

        private bool _spinner2Visibility;
        public bool Spinner2Visibility
        {
            get
            {
                return _spinner2Visibility;
            }
            set
            {
                SetProperty(ref _spinner2Visibility, value);
            }
        }

        private bool _spinner3Visibility;
        public bool Spinner3Visibility
        {
            get
            {
                return _spinner3Visibility;
            }
            set
            {
                SetProperty(ref _spinner3Visibility, value);
            }
        }

        private bool _spinner4Visibility;
        public bool Spinner4Visibility
        {
            get
            {
                return _spinner4Visibility;
            }
            set
            {
                SetProperty(ref _spinner4Visibility, value);
            }
        }
        
        /// <summary>
        /// Image stream for each step's dot. It is always one of the three streams loaded in
        /// Initialize, so several dots can point at the same Stream object at once.
        /// </summary>
        private Stream _dot1SourceStream;
        public Stream Dot1SourceStream
        {
            get
            {
                return _dot1SourceStream;
            }
            set
            {
                SetProperty(ref _dot1SourceStream, value);
            }
        }

        private Stream _dot2SourceStream;
        public Stream Dot2SourceStream
        {
            get
            {
                return _dot2SourceStream;
            }
            set
            {
                SetProperty(ref _dot2SourceStream, value);
            }
        }
        private Stream _dot3SourceStream;
        public Stream Dot3SourceStream
        {
            get
            {
                return _dot3SourceStream;
            }
            set
            {
                SetProperty(ref _dot3SourceStream, value);
            }
        }
        private Stream _dot4SourceStream;
        public Stream Dot4SourceStream
        {
            get
            {
                return _dot4SourceStream;
            }
            set
            {
                SetProperty(ref _dot4SourceStream, value);
            }
        }

        /// <summary>
        /// Colour strings for the three rectangles. The step drawers set them to either
        /// _greyColorString or _greenColorString.
        /// </summary>
        private string _rect1Fill;
        public string Rect1Fill
        {
            get
            {
                return _rect1Fill;
            }
            set
            {
                SetProperty(ref _rect1Fill, value);
            }
        }

        private string _rect2Fill;
        public string Rect2Fill
        {
            get
            {
                return _rect2Fill;
            }
            set
            {
                SetProperty(ref _rect2Fill, value);
            }
        }

        private string _rect3Fill;
        public string Rect3Fill
        {
            get
            {
                return _rect3Fill;
            }
            set
            {
                SetProperty(ref _rect3Fill, value);
            }
        }

        /// <summary>
        /// Image streams loaded once per Initialize call and reused for every redraw. They stay
        /// null when Initialize returns early because setup is exiting.
        /// </summary>
        private Stream _greyDotBitmapImageStream;
        private Stream _greenCheckBitmapImageStream;
        private Stream _greyErrorBitmapImageStream;
        private bool _textDesc1Visibility;
        public bool TextDesc1Visibility
        {
            get
            {
                return _textDesc1Visibility;
            }
            set
            {
                SetProperty(ref _textDesc1Visibility, value);
            }
        }
        private bool _textDesc2Visibility;
        public bool TextDesc2Visibility
        {
            get
            {
                return _textDesc2Visibility;
            }
            set
            {
                SetProperty(ref _textDesc2Visibility, value);
            }
        }
        private bool _textDesc3Visibility;
        public bool TextDesc3Visibility
        {
            get
            {
                return _textDesc3Visibility;
            }
            set
            {
                SetProperty(ref _textDesc3Visibility, value);
            }
        }
        private bool _textDesc4Visibility;
        public bool TextDesc4Visibility
        {
            get
            {
                return _textDesc4Visibility;
            }
            set
            {
                SetProperty(ref _textDesc4Visibility, value);
            }
        }

        /// <summary>
        /// Assigned in Initialize and only ever copied into the RectNFill properties.
        /// </summary>
        String _greyColorString;
        String _greenColorString;
        /// <summary>
        /// Cached record for AwcIpAddress built by CreateDevice. Once set, later
        /// CreateDevice(AwcIpAddress) calls return this same object, and GetIpAddressFromPrinter
        /// checks whether it exists to decide how to replace CurrentDevice.
        /// </summary>
        SmartAppDeviceDataContract _fixedIpDevice;

        private bool _displayError;
        public bool DisplayError
        {
            get
            {
                return _displayError;
            }
            set
            {
                // Turning the flag on counts a failure in _failedCount. Once the count is above 1,
                // the request shows DisplaySecondError instead and this flag stays false. Example
                // from a count of 0: the first turn-on shows this error with count 1, a later
                // turn-on after it was cleared shows it again with count 2, and the next one shows
                // the second error. Setting false, or true while already true, just stores the
                // value.
                if (value && value != _displayError)
                {
                    // could already be true
                    if (_failedCount > 1)
                    {
                        DisplaySecondError = true;
                    }
                    else
                    {
                        _failedCount++;
                        _displayError = value;
                    }
                }
                else
                {
                    _displayError = value;
                }

                // Both notifications are raised on every set, even when nothing changed, because
                // NoError is computed from this flag and has no backing field.
                OnPropertyChanged();
                OnPropertyChanged(nameof(NoError));
            }
        }

        private string _textHeaderString;
        public string TextHeaderString
        {
            get
            {
                return _textHeaderString;
            }
            set
            {
                SetProperty(ref _textHeaderString, value);
            }
        }

        /// <summary>
        /// Overlay asking the user to rejoin their own network. It is not part of NoError, and
        /// ReconnectDoneHandler hides it and shows it again if the check still fails.
        /// </summary>
        private bool _displayReconnectErrorOverlay;

        /// <summary>
        /// Failure counter shared by the DisplayError and ShowTryEthernetError setters and by
        /// TryAgainHandler. resetCount is the only member here that sets it back to zero.
        /// </summary>
        private int _failedCount;

        private bool _displaySecondError;

        private bool _displayConnectError;

        private bool _showTryEthernetError;
        public bool DisplayReconnectErrorOverlay
        {
            get
            {
                return _displayReconnectErrorOverlay;
            }
            set
            {
                SetProperty(ref _displayReconnectErrorOverlay, value);
            }
        }

        public bool ShowTryEthernetError
        {
            get
            {
                return _showTryEthernetError;
            }
            set
            {
                // Uses the same _failedCount as DisplayError but with a lower threshold. With a
                // count of zero, turning it on shows it and sets the count to 1. Any later turn-on
                // while the count is above zero shows ShowCheckUpdateError instead, and this flag
                // stays false.
                if (value && value != _showTryEthernetError)
                {
                    // could already be true
                    if (_failedCount > 0)
                    {
                        ShowCheckUpdateError = true;
                    }
                    else
                    {
                        _failedCount = 1;
                        _showTryEthernetError = value;
                    }
                }
                else
                {
                    _showTryEthernetError = value;
                }
                OnPropertyChanged();
                OnPropertyChanged(nameof(NoError));
            }
        }

        public bool DisplaySecondError
        {
            get
            {
                return _displaySecondError;
            }
            set
            {
                // DisplaySecondError, ShowCheckUpdateError and DisplayConnectError store through
                // SetProperty and then always notify NoError, so the view's no-error state follows
                // every change.
                SetProperty(ref _displaySecondError, value);
                OnPropertyChanged(nameof(NoError));
            }
        }
        private bool _showCheckUpdateError;
        public bool ShowCheckUpdateError
        {
            get
            {
                return _showCheckUpdateError;
            }
            set
            {
                SetProperty(ref _showCheckUpdateError, value);
                OnPropertyChanged(nameof(NoError));
            }
        }
        public bool DisplayConnectError
        {
            get
            {
                return _displayConnectError;
            }
            set
            {
                SetProperty(ref _displayConnectError, value);
                OnPropertyChanged(nameof(NoError));
            }
        }

        public bool NoError
        {
            get
            {
                // True only when all five error flags are false. DisplayReconnectErrorOverlay is
                // not included, so the overlay can show while NoError stays true.
                return (!_displayError && !_displaySecondError && !_displayConnectError && !_showTryEthernetError && !_showCheckUpdateError);
            }
        }
        /// <summary>
        /// Counts TryAgainHandler calls. On a successful reconnection it separates the first retry,
        /// which reruns setup, from later ones. Only the E2E path in that handler sets it back to
        /// zero.
        /// </summary>
        private int _tryAgainCount;

        public string PrinterModelName
        {
            get
            {
                // Each read prefers the model name of CurrentDevice and falls back to
                // NetworkPrinterDisplayName when no device is set. Whatever the setter stored is
                // replaced.
                if (_oobeSetupHelper.CurrentDevice != null) 
                {
                    //give preference to soldier device instead of what's shown by default on buttopn
                    //in soldier summary(which needs a product info from previous step, and is not 
                    //yet populated).
                    _printerModelName = _oobeSetupHelper.CurrentDevice.ModelName;
                }
                else
                {
                    //set as default from main connection page
                    _printerModelName = _oobeSetupHelper.NetworkPrinterDisplayName;
                }
                return _printerModelName;
            }
            set
            {
                SetProperty(ref _printerModelName, value);
            }
        }

        public string ClientNetworkSsid
        {
            get
            {
                // Copies the helper's ConnectedSsid on every read, so the value follows
                // GetConnectedSsidAgain. That includes the empty value the SSID holds while that
                // method waits for the adapter.
                return _clientNetworkSsid = _oobeSetupHelper.ConnectedSsid;
            }
            set
            {
                SetProperty(ref _clientNetworkSsid, value);
            }
        }

        public bool IsE2EPrinter
        {
            get
            {
                return _isE2Eprinter;
            }
            set
            {
                SetProperty(ref _isE2Eprinter, value);
            }
        }

        public bool IsFlexPrinterWithOffer
        {
            get
            {
                return _isFlexPrinterWithOffer;
            }
            set
            {
                SetProperty(ref _isFlexPrinterWithOffer, value);
            }
        }

        /// <summary>
        /// Session identifier passed to RunBleWiFiConfig and RunSecureAwcConfig. It is replaced
        /// after every result other than BadCredentials or Cancelled, so a retry after wrong
        /// credentials or a cancel reuses the same session.
        /// </summary>
        Guid _pbSessionGuid;

        /// <summary>
        /// Set when a cancel or a BLE result ends the attempt. It suppresses the error views when
        /// Disconnecting finishes, and it sends StartSetupProcess and ReconnectDoneHandler to the
        /// home page instead.
        /// </summary>
        bool _exitFlow;

        public OobeConnectionsViewModel(IDeviceManager deviceManager, IAppSettings appSettings, IDeveloperSettings devSettings, ILogHelper logger)
            : base(PageId.OobeConnections)
        {
            // Every argument is checked for null before any field is set. appSettings is only
            // checked here, and each instance starts with its own session identifier.
            if (logger == null) throw new ArgumentNullException("logger");
            if (devSettings == null) throw new ArgumentNullException("devSettings");
            if (deviceManager == null) throw new ArgumentNullException("deviceManager");
            if (appSettings == null) throw new ArgumentNullException("appSettings");

            _deviceManager = deviceManager;
            _logger = logger;
            _devSettings = devSettings;
            _pbSessionGuid = Guid.NewGuid();
        }

        private bool _showPopupUI;


        public bool ShowPopupUI
        {
            get { return _showPopupUI; }
            set { SetProperty(ref _showPopupUI, value); }
        }
        public void resetCount()
        {
            // Clears the shared failure counter, so the next DisplayError or ShowTryEthernetError
            // turn-on is handled as a first failure.
            if (_failedCount > 0)
            {
                _failedCount = 0;
            }
        }

        /// <summary>
        /// The state the StartSetupProcess loop is running. Initialize sets it to Start, the loop
        /// stops at End, and TryAgainHandler rewrites it before rerunning. UpdateUI and UpdateStep2
        /// read it to choose what to draw.
        /// </summary>
        public OobeSetupHelper.ConnectionPageStates CurrentProgressState
        {
            get;
            set;
        }

        public void FirstTimeInit(OobeExtCommandEventArgs oobeArgs)
        {
            // Must be called before Initialize. It stores the arguments and helper, exposes them
            // through the base class's ExtensionEventArgs and HelperObject, and looks up the
            // resource instance used by every step drawer. It throws when either the arguments or
            // their helper is null.
            if (oobeArgs == null) 
                throw new ArgumentNullException(nameof(oobeArgs));

            _oobeArgs = oobeArgs;
            _oobeSetupHelper = oobeArgs.OobeSetupHelper;
            if(_oobeSetupHelper == null)
                throw new ArgumentNullException(nameof(_oobeSetupHelper));

            ExtensionEventArgs = _oobeArgs;
            HelperObject = _oobeSetupHelper;

            // initialize resource strings
            _resourceInstance = HPResourceInstance.Abstractions.ResourceModule.GetRegisteredInstance(HPResourceInstance.Abstractions.ResourceModuleId.OobeSetup);
        }

        /// <summary>
        /// Declared async void so it can be attached as the title bar's cancel action at the end of
        /// StartSetupProcess. The confirmation appears only after UpdateAssociatedStatus has
        /// completed.
        /// </summary>
        public async void CancelButtonHandler()
        {
            await UpdateAssociatedStatus();
            ShowCancelConfirmation = true;
        }

        #region Core Setup Process

        /// <summary>
        /// Called upon entering Connection screen of OOBE flow
        /// </summary>
        /// <returns></returns>
        public async Task Initialize()
        {
            // The progress state and title bar are set before the exit check, so even an exiting
            // setup records AwcConn and hides navigation.
            _oobeSetupHelper.CurrentState = OobeProgressStates.AwcConn;
            _oobeSetupHelper.ShellTitleBar.SetTitleBarElements(null, PageId.OobeInitialize, false);
            _oobeSetupHelper.ShellTitleBar.HideNavigation();
            _oobeSetupHelper.ShellTitleBar.HideSwBackButton();


            if (_oobeSetupHelper.ExitOobeSetup) 
                return;

            // Images come from resources embedded in this view model's own assembly.
            // GetManifestResourceStream returns null for a name it cannot find, and that null
            // would then be bound to the dots.
            Assembly assembly = this.GetType().GetTypeInfo().Assembly;


            _greyDotBitmapImageStream = assembly.GetManifestResourceStream("IXVEVO.ExtensionsVm.OobeSetup.Assets.grey_dot.png");
            _greenCheckBitmapImageStream = assembly.GetManifestResourceStream("IXVEVO.ExtensionsVm.OobeSetup.Assets.green_check.png");
            _greyErrorBitmapImageStream  = assembly.GetManifestResourceStream("IXVEVO.ExtensionsVm.OobeSetup.Assets.grey_error.png");

            _greyColorString = "#bcbcbc";         
            _greenColorString = "#3fae2a";   
            Rect1Fill = _greyColorString;             
            Rect2Fill = _greyColorString;             
            Rect3Fill = _greyColorString;             
            // Each Initialize call restarts the state machine from Start. TryAgainHandler and
            // ReconnectDoneHandler call StartSetupProcess directly and keep whatever state is
            // current.
            CurrentProgressState = OobeSetupHelper.ConnectionPageStates.Start;

            // determine printer type for E2E/trump flow
            if((_oobeSetupHelper.CurrentDevice != null) && _oobeSetupHelper.CurrentDevice.IsUsbConnected)
            {
                // The printer type is decided only for a USB-connected current device. Such a
                // device that is neither E2E nor Flex with offer 1 leaves both flags as they were.
                // The fields are written directly, so no change notification is raised.
                if(_oobeSetupHelper.PrinterBizModel == BizModelEnum.E2E)
                {
                    _isE2Eprinter = true;
                    _isFlexPrinterWithOffer = false;
                }
                else if((_oobeSetupHelper.PrinterBizModel == BizModelEnum.Flex) && (_oobeSetupHelper.PrinterBizModelOffer == 1))
                {
                    _isE2Eprinter = false;
                    _isFlexPrinterWithOffer = true;
                }
            }
            else
            {
                _isE2Eprinter = false;
                _isFlexPrinterWithOffer = false;
            }

            // Awaited, so Initialize completes only after the whole connection loop, including the
            // final tracking wait.
            await this.StartSetupProcess();

        }

        /// <summary>
        /// Runs the connection state machine until CurrentProgressState is End. Each iteration
        /// redraws the steps, does one operation, records the finished state in _prevState and
        /// picks the next state. The Wi-Fi success path is Start, ConnectingToPrinter,
        /// GettingWifiNetworks, SettingActiveProfile, ObtainingIpAddress, Disconnecting, End.
        /// Temporary USB skips ConnectingToPrinter, and BLE replaces the printer-network steps with
        /// SettingBleWifiConfig. Failures go to an Error state that either ends the run or passes
        /// through Disconnecting to restore the user's network.
        /// </summary>
        private async Task StartSetupProcess()
        {
            bool succeeded = false;
            ShowCancelConfirmation = false;

            // Error flags are cleared first, so the check after the loop reacts only to this run.
            // Setting them to false never changes _failedCount.
            DisplayConnectError = false;
            DisplayError = false;
            DisplaySecondError = false;
            DisplayReconnectErrorOverlay = false;
            ShowCheckUpdateError = false;
            ShowTryEthernetError = false;
            _exitFlow = false;
            // Blanking TextDesc3String matters because UpdateStep3 picks its subheader by whether
            // that string is already filled. Each run therefore starts with the first IP
            // subheader.
            Text1String = String.Empty;
            TextDesc1String = String.Empty;
            TextDesc1Visibility = false;

            Text2String = String.Empty;
            TextDesc2String = String.Empty;
            TextDesc2Visibility = false;

            Text3String = String.Empty;
            TextDesc3String = String.Empty;
            TextDesc3Visibility = false;

            Text4String = String.Empty;
            TextDesc4String = String.Empty;
            TextDesc4Visibility = false;

            // The BLE provider is null when the device manager, its discovery service or the BLE
            // provider is missing, and every later use is null-conditional. It is shut down
            // whenever the run goes the printer's Wi-Fi way.
            IDiscoveryProvider discoveryProvider = _deviceManager?.DeviceDiscoveryService?.GetRegisteredProvider(DeviceProviderId.BluetoothLe);
            IBleProvider bleProvider = discoveryProvider as IBleProvider;

            // Carries the last operation's WifiConfigResult across iterations, so the Error states
            // and Disconnecting can branch on why the previous step failed. GettingWifiNetworks
            // returns a bool and leaves this value unchanged.
            WifiConfigResult connectResult = default(WifiConfigResult);

            while (CurrentProgressState != OobeSetupHelper.ConnectionPageStates.End)
            {
                _logger?.LogInfo(LogLevel.Spam, string.Format("StartSetupProcess CurrentProgressState:{0} PrevState:{1} OobeState:{2}", CurrentProgressState, _prevState, _oobeSetupHelper.CurrentState));
                //reset it so it's once per loop iteration
                succeeded = false;

                switch (CurrentProgressState)
                {
                    case OobeSetupHelper.ConnectionPageStates.Start:
                        await UpdateUI();
                        _prevState = CurrentProgressState;
                        // Temporary USB talks to the printer over the cable, so joining the
                        // printer's network is skipped. A known Bluetooth device id selects BLE
                        // configuration; otherwise BLE is shut down and the PC joins the printer's
                        // network.
                        if (_oobeSetupHelper.ConnectionTypeSelected == ConnectionType.TempUsb)
                        {
                            CurrentProgressState = OobeSetupHelper.ConnectionPageStates.GettingWifiNetworks;
                        }
                        else if(_oobeSetupHelper.PrinterInfo != null
                                && _oobeSetupHelper.PrinterInfo.Discovery.Bluetooth.DeviceId != Guid.Empty)
                        {
                            CurrentProgressState = OobeSetupHelper.ConnectionPageStates.SettingBleWifiConfig;
                        }
                        else
                        {
                            bleProvider?.Shutdown();
                            CurrentProgressState = OobeSetupHelper.ConnectionPageStates.ConnectingToPrinter;
                        }
                        break;

                    case OobeSetupHelper.ConnectionPageStates.ConnectingToPrinter:
                        await UpdateUI();
                        // When the user has opted in to tracking, the tracker queue is flushed
                        // with an argument of 3000, paused and marked with IsTempPauseSet before
                        // the PC switches networks. The end of StartSetupProcess undoes the pause.
                        if (TrackerSingleton.Instance != null && TrackerSingleton.GetUserOptIn())
                        {
                            await TrackerSingleton.Instance.PdsmqApi.FlushAsync(3000);
                            await TrackerSingleton.Instance.PdsmqApi.PauseAsync();
                            TrackerSingleton.Instance.IsTempPauseSet = true;
                            _logger?.LogInfo(LogLevel.Spam, "Pepto Temp Paused");
                        }
                        connectResult = await ConnectToPrinter();
                        succeeded = (connectResult == WifiConfigResult.Success);
                        _prevState = CurrentProgressState;
                        // Only Success moves on. BadCredentials and every other result go to
                        // ErrorConnectingToPrinter, which tells them apart.
                        CurrentProgressState = (succeeded ? OobeSetupHelper.ConnectionPageStates.GettingWifiNetworks : OobeSetupHelper.ConnectionPageStates.ErrorConnectingToPrinter);
                        break;

                    case OobeSetupHelper.ConnectionPageStates.GettingWifiNetworks:
                        await UpdateUI();
                        succeeded = await GetNetworkProfilesFromPrinter();
                        _prevState = CurrentProgressState;
                        CurrentProgressState = (succeeded ? OobeSetupHelper.ConnectionPageStates.SettingActiveProfile : OobeSetupHelper.ConnectionPageStates.ErrorGettingWifiNetworks);
                        break;

                    case OobeSetupHelper.ConnectionPageStates.SettingActiveProfile:
                        await UpdateUI();
                        connectResult = await SetActiveProfileInPrinter();
                        succeeded = (connectResult == WifiConfigResult.Success);
                        _prevState = CurrentProgressState;
                        CurrentProgressState = (succeeded ? OobeSetupHelper.ConnectionPageStates.ObtainingIpAddress : OobeSetupHelper.ConnectionPageStates.ErrorSettingActiveProfile);
                        break;
                    case OobeSetupHelper.ConnectionPageStates.SettingBleWifiConfig:
                        await UpdateUI();
                        // CurrentState switches to AwcConnBle so other pages see a BLE attempt.
                        // The empty callback discards progress reports.
                        _oobeSetupHelper.CurrentState = OobeProgressStates.AwcConnBle;
                        try
                        {
                            connectResult = await _deviceManager.DeviceOperationService.RunBleWiFiConfig(_oobeSetupHelper.PrinterInfo, _oobeSetupHelper.ConnectedWifiNetworkInfo, _oobeSetupHelper.ConnectedWifiNetworkSecurityKey, _pbSessionGuid,
                                (m, state) =>
                                {
                                });
                            // Except after wrong credentials or a cancel, the session identifier
                            // is renewed and the BLE-discovered printer becomes CurrentDevice.
                            if (connectResult != WifiConfigResult.BadCredentials && connectResult != WifiConfigResult.Cancelled)
                            {
                                _pbSessionGuid = Guid.NewGuid();
                                _oobeSetupHelper.CurrentDevice = _oobeSetupHelper.PrinterInfo;    // use results from BLE
                            }
                        }
                        catch (OperationCanceledException)
                        {
                            connectResult = WifiConfigResult.Cancelled;
                        }
                        catch (Exception)
                        {
                            // Any exception other than a cancel clears the Bluetooth id and
                            // CurrentDevice. The next Start, Disconnecting and
                            // GetIpAddressFromPrinter then treat the printer as not reached over
                            // BLE.
                            connectResult = WifiConfigResult.Error;
                            _oobeSetupHelper.PrinterInfo.Discovery.Bluetooth.DeviceId = Guid.Empty;
                            _oobeSetupHelper.CurrentDevice = null;
                        }
                        // Success also requires CurrentDevice, which the block above sets only for
                        // results other than BadCredentials and Cancelled.
                        succeeded = (connectResult == WifiConfigResult.Success && _oobeSetupHelper.CurrentDevice != null);
                        _prevState = CurrentProgressState;
                        CurrentProgressState = (succeeded ? OobeSetupHelper.ConnectionPageStates.ObtainingIpAddress : OobeSetupHelper.ConnectionPageStates.ErrorSettingBleWifiConfig);
                        //do not display ble fail as it would look like a shop floor issue.
                        break;
                    case OobeSetupHelper.ConnectionPageStates.ObtainingIpAddress:
                        await UpdateUI();
                        // For a BLE run, GetIpAddressFromPrinter returns Success at once without
                        // asking the printer again.
                        connectResult = await GetIpAddressFromPrinter();
                        succeeded = (connectResult == WifiConfigResult.Success);
                        _prevState = CurrentProgressState;
                        CurrentProgressState = (succeeded ? OobeSetupHelper.ConnectionPageStates.Disconnecting : OobeSetupHelper.ConnectionPageStates.ErrorObtainingIpAddress);
                        break;

                    case OobeSetupHelper.ConnectionPageStates.Disconnecting:
                        await UpdateUI();
                        // The disconnect is skipped for temporary USB, for a run with a Bluetooth
                        // id, and for an out-of-band-security result after the id was cleared.
                        // Every other run asks the adapter to leave the printer's network, and its
                        // result decides success.
                        if (_oobeSetupHelper.ConnectionTypeSelected == ConnectionType.TempUsb 
                            || _oobeSetupHelper.PrinterInfo.Discovery.Bluetooth.DeviceId != Guid.Empty)
                        {
                            succeeded = true;
                        }
                        else if (_oobeSetupHelper.PrinterInfo.Discovery.Bluetooth.DeviceId == Guid.Empty 
                            && connectResult == WifiConfigResult.OutOfBandSecurity)
                        {//security fail after switch to ble
                            succeeded = true;
                        }
                        else
                        {
                            connectResult = await DisconnectFromPrinter();
                            succeeded = (connectResult == WifiConfigResult.Success);
                        }
                        
                        if (succeeded == false)
                        {
                            CurrentProgressState = OobeSetupHelper.ConnectionPageStates.ErrorDisconnecting;
                        }
                        else if(_prevState >= OobeSetupHelper.ConnectionPageStates.ErrorConnectingToPrinter)
                        {
                            if ((_prevState == OobeSetupHelper.ConnectionPageStates.ErrorGettingWifiNetworks) || (_prevState == OobeSetupHelper.ConnectionPageStates.ErrorSettingActiveProfile)
                                || (_prevState == OobeSetupHelper.ConnectionPageStates.ErrorSettingBleWifiConfig) || (_prevState == OobeSetupHelper.ConnectionPageStates.ErrorObtainingIpAddress))
                            {
                                CurrentProgressState = OobeSetupHelper.ConnectionPageStates.End;

                                // After an error, step four is drawn as done and the error view is
                                // chosen by printer type. E2E printers get the ethernet suggestion
                                // and others the generic error, both subject to the _failedCount
                                // rules in their setters. Nothing is shown when _exitFlow was set
                                // by a cancel or a BLE result.
                                UpdateStep4(StepState.Done);

                                //display error if not due to security or back button exit
                                if (!_exitFlow)
                                {
                                    if (IsE2EPrinter)
                                    {
                                        ShowTryEthernetError = true;
                                    }
                                    else
                                    {
                                        DisplayError = true;
                                    }
                                }
                            }
                        }
                        else
                        {
                            // Full success marks the flow complete and navigates on the UI thread.
                            // A temporary USB run becomes a Wi-Fi run, keeping UsbToWifi if
                            // already chosen, and opens the unplug-cable page. Any other run
                            // records BeaconingAwc and opens the connected page.
                            CurrentProgressState = OobeSetupHelper.ConnectionPageStates.End;
                            _oobeSetupHelper.CurrentState = OobeProgressStates.AwcCmplt;

                            await AsyncUiContext.Default.ExecuteOnUiThread(() =>
                            {
                                // go back to wifi choose connection
                                if (_oobeSetupHelper.ConnectionTypeSelected == ConnectionType.TempUsb)
                                {
                                    if(_oobeSetupHelper.PrinterConnection != PrinterConnectionType.UsbToWifi)
                                    {
                                        _oobeSetupHelper.PrinterConnection = PrinterConnectionType.UsbSetupOfWireless;
                                    }
                                    _oobeSetupHelper.ConnectionTypeSelected = ConnectionType.Wifi;
                                    _oobeSetupHelper.GoToPage(PageId.OobeUnplugUsbCable, _oobeArgs);
                                }
                                else
                                {
                                    _oobeSetupHelper.PrinterConnection = PrinterConnectionType.BeaconingAwc;
                                    _oobeSetupHelper.GoToPage(PageId.OobePrinterConnected, _oobeArgs);
                                }
                            });
                        }
                        break;

                    case OobeSetupHelper.ConnectionPageStates.ErrorConnectingToPrinter:
                        await UpdateUI();

                        // Wrong credentials return the user to the network page to enter the key
                        // again. Any other failure ends the run with the connect error and no
                        // disconnect. _prevState is still ConnectingToPrinter here, so
                        // Update4prevStates keeps the error dots drawn by UpdateStep1.
                        if (connectResult == WifiConfigResult.BadCredentials)
                        {
                            _oobeSetupHelper.CurrentState = OobeProgressStates.AwcFailWrongCred;
                            CurrentProgressState = OobeSetupHelper.ConnectionPageStates.End;

                            //switch to WiFi only page
                            await AsyncUiContext.Default.ExecuteOnUiThread(() =>
                            {
                                _oobeSetupHelper.GoToPage(PageId.OobePrinterNetwork, _oobeArgs);

                            });
                        }
                        else
                        {
                            _oobeSetupHelper.CurrentState = OobeProgressStates.AwcFail;
                            CurrentProgressState = OobeSetupHelper.ConnectionPageStates.End;
                            UpdateStep4(StepState.Done);

                            DisplayConnectError = true;
                            await Task.Delay(5);
                        }
                        break;

                    case OobeSetupHelper.ConnectionPageStates.ErrorSettingBleWifiConfig:
                        await UpdateUI();
                        // Cancelled, and results for which ShouldAttemptAwc is false, set
                        // _exitFlow and pass through Disconnecting. Because the Bluetooth id is
                        // still set, Disconnecting skips the disconnect, and the run ends with no
                        // error view and goes home.
                        if (connectResult == WifiConfigResult.BadCredentials)
                        {
                            _oobeSetupHelper.CurrentState = OobeProgressStates.AwcFailWrongCred;
                            CurrentProgressState = OobeSetupHelper.ConnectionPageStates.End;
                            //return where the singleSsid requires a security key
                            await AsyncUiContext.Default.ExecuteOnUiThread(() =>
                            {
                                _oobeSetupHelper.GoToPage(PageId.OobePrinterNetwork, _oobeArgs);

                            });
                        }
                        else if (connectResult == WifiConfigResult.Cancelled)
                        {
                            _exitFlow = true;
                            _oobeSetupHelper.CurrentState = OobeProgressStates.SecBleCancel;
                            _prevState = CurrentProgressState;
                            CurrentProgressState = OobeSetupHelper.ConnectionPageStates.Disconnecting;
                        }
                        else if (!ShouldAttemptAwc(connectResult))
                        {
                            //just exit the flow. does not return a error page.
                            _exitFlow = true;
                            _oobeSetupHelper.CurrentState = OobeProgressStates.SecBleCancel;
                            _prevState = CurrentProgressState;
                            CurrentProgressState = OobeSetupHelper.ConnectionPageStates.Disconnecting;
                        }
                        else if (_devSettings.IsAwcByBleOnlyMode)
                        {
                            // In BLE-only mode the loop restarts at Start, which retries BLE while
                            // the Bluetooth id is set; if the exception path cleared the id, Start
                            // takes the printer-network path instead.
                            CurrentProgressState = OobeSetupHelper.ConnectionPageStates.Start;
                        }
                        else
                        {
                            //if it does not do AWC again in BLE, at least allow AP AWC.
                            bleProvider?.Shutdown();
                            // Clearing the id here is what makes the Start case choose
                            // ConnectingToPrinter on the next iteration.
                            _oobeSetupHelper.PrinterInfo.Discovery.Bluetooth.DeviceId = Guid.Empty;
                            _oobeSetupHelper.CurrentState = OobeProgressStates.AwcConn; 
                            CurrentProgressState = OobeSetupHelper.ConnectionPageStates.Start;
                        }
                        break;

                    case OobeSetupHelper.ConnectionPageStates.ErrorGettingWifiNetworks:
                        await UpdateUI();

                        // A network-list failure always records AwcFail and unwinds through
                        // Disconnecting, which restores the network and then shows the error.
                        _oobeSetupHelper.CurrentState = OobeProgressStates.AwcFail;
                        _prevState = CurrentProgressState;
                        CurrentProgressState = OobeSetupHelper.ConnectionPageStates.Disconnecting;

                        break;

                    case OobeSetupHelper.ConnectionPageStates.ErrorSettingActiveProfile:
                        await UpdateUI();

                        // Handled like the BLE error for wrong credentials and cancel, but records
                        // SecAwcCancel. Every other result unwinds through Disconnecting as
                        // AwcFail.
                        if (connectResult == WifiConfigResult.BadCredentials)
                        {
                            _oobeSetupHelper.CurrentState = OobeProgressStates.AwcFailWrongCred;
                            CurrentProgressState = OobeSetupHelper.ConnectionPageStates.End;

                            //return where the singleSsid requires a passowrd
                            await AsyncUiContext.Default.ExecuteOnUiThread(() =>
                            {
                                _oobeSetupHelper.GoToPage(PageId.OobePrinterNetwork, _oobeArgs);

                            });
                        }
                        else if (connectResult == WifiConfigResult.Cancelled)
                        {
                            _exitFlow = true;
                            _oobeSetupHelper.CurrentState = OobeProgressStates.SecAwcCancel;
                            _prevState = CurrentProgressState;
                            CurrentProgressState = OobeSetupHelper.ConnectionPageStates.Disconnecting;
                        }

                        else
                        {
                            _oobeSetupHelper.CurrentState = OobeProgressStates.AwcFail;
                            _prevState = CurrentProgressState;
                            CurrentProgressState = OobeSetupHelper.ConnectionPageStates.Disconnecting;
                        }
                        
                        break;

                    case OobeSetupHelper.ConnectionPageStates.ErrorObtainingIpAddress:
                        await UpdateUI();

                        //handle set back network error similar to ErrorSettingActiveProfile 
                        if (connectResult == WifiConfigResult.BadCredentials)
                        {
                            _oobeSetupHelper.CurrentState = OobeProgressStates.AwcFailWrongCred;
                            CurrentProgressState = OobeSetupHelper.ConnectionPageStates.End;

                            //return where the singleSsid requires a passowrd
                            await AsyncUiContext.Default.ExecuteOnUiThread(() =>
                            {
                                _oobeSetupHelper.GoToPage(PageId.OobePrinterNetwork, _oobeArgs);

                            });
                        }
                        else
                        {
                            // _prevState is written before the out-of-band check, so Disconnecting
                            // and TryAgainHandler see ErrorObtainingIpAddress even when BLE-only
                            // mode sends the loop back to ObtainingIpAddress, which then records
                            // its own state.
                            _prevState = CurrentProgressState;
                            CurrentProgressState = OobeSetupHelper.ConnectionPageStates.Disconnecting;

                            //security = out of band security
                            if (connectResult == WifiConfigResult.OutOfBandSecurity)
                            {
                                // Out-of-band security records BleFail. BLE-only mode retries the
                                // IP step. Otherwise BLE is shut down and the id cleared, so
                                // Disconnecting skips the disconnect because of this result and
                                // then shows the error.
                                _oobeSetupHelper.CurrentState = OobeProgressStates.BleFail;
                                if (_devSettings.IsAwcByBleOnlyMode)
                                {
                                    CurrentProgressState = OobeSetupHelper.ConnectionPageStates.ObtainingIpAddress;
                                }
                                else
                                {
                                    //if it does not do AWC again in BLE, at least allow AP AWC.
                                    bleProvider?.Shutdown();
                                    _oobeSetupHelper.PrinterInfo.Discovery.Bluetooth.DeviceId = Guid.Empty;
                                }
                            }
                            else
                            {
                                _oobeSetupHelper.CurrentState = OobeProgressStates.AwcFail;
                            }
                        }
                        break;

                    case OobeSetupHelper.ConnectionPageStates.ErrorDisconnecting:
                        await UpdateUI();

                        //if a disconnection fails but the network is fully set up then contine on with flow and leave network as is
                        if(_prevState >= OobeSetupHelper.ConnectionPageStates.ErrorConnectingToPrinter)
                        {
                            _oobeSetupHelper.CurrentState = OobeProgressStates.AwcFail;
                            UpdateStep4(StepState.Fail);

                            DisplayConnectError = true;
                        }
                        else
                        {
                            _oobeSetupHelper.CurrentState = OobeProgressStates.AwcCmplt;
                            DisplayReconnectErrorOverlay = true;
                        }

                        CurrentProgressState = OobeSetupHelper.ConnectionPageStates.End;

                        break;
                }
            }

            // NOTE: don't need to set anything here if we navigated to successful setup page, handled above

            if (DisplayError || DisplayConnectError || DisplaySecondError || ShowTryEthernetError || ShowCheckUpdateError) // show error pages
            {
                // When an error view is up, PrinterConnection moves to its error variant. USB
                // wireless setup and plain USB become UsbSetupOfWirelessError, UsbToWifi becomes
                // UsbToWifiError, other USB values are kept, and every non-USB run becomes
                // BeaconingAwcError. The title bar then gets a cancel button wired to
                // CancelButtonHandler.
                _logger?.LogInfo(LogLevel.Spam, string.Format("Displaying Error ConnectionTypeSelected is {0} and PrinterConnection is {1}", _oobeSetupHelper.ConnectionTypeSelected, _oobeSetupHelper.PrinterConnection));

                if(_oobeSetupHelper.ConnectionTypeSelected == ConnectionType.TempUsb)
                {
                    if ((_oobeSetupHelper.PrinterConnection == PrinterConnectionType.UsbSetupOfWireless) || (_oobeSetupHelper.PrinterConnection == PrinterConnectionType.Usb))
                    {
                        _oobeSetupHelper.PrinterConnection = PrinterConnectionType.UsbSetupOfWirelessError;
                    }
                    else if (_oobeSetupHelper.PrinterConnection == PrinterConnectionType.UsbToWifi)
                    {
                        _oobeSetupHelper.PrinterConnection = PrinterConnectionType.UsbToWifiError;
                    }
                }
                else
                {
                    _oobeSetupHelper.PrinterConnection = PrinterConnectionType.BeaconingAwcError;
                }

                _oobeSetupHelper.ShellTitleBar.SetTitleBarElements(null, PageId.OobeInitialize, false, false, null, false, true, false, false);
                _oobeSetupHelper.ShellTitleBar.SetCancelEventhandlerAction(CancelButtonHandler);

            }
            else if (_exitFlow)
            {
                // Reached only with no error view up. After a success or a wrong-credentials
                // navigation, _exitFlow is false and nothing more happens here.
                _oobeSetupHelper.GoHome(_oobeArgs);
            }

            // The tracking pause from ConnectingToPrinter is undone after a fixed ten-second
            // Task.Delay by opting the user back in and clearing the flag. Callers awaiting this
            // method resume only after that wait.
            if (TrackerSingleton.Instance?.IsTempPauseSet == true)
            {
                await Task.Delay(10000);
                TrackerSingleton.Instance?.PdsmqApi.SetUserOptInAsync(true);
                TrackerSingleton.Instance.IsTempPauseSet = false;
                _logger?.LogInfo(LogLevel.Spam, "Temp opting back in");
            }
        }

        private bool ShouldAttemptAwc(WifiConfigResult result)
        {
            // Returns false for the three results after which StartSetupProcess ends the BLE
            // attempt without trying the printer's network. Cancelled is handled earlier in that
            // case, so only BusyState and BleQualityBad reach this test there.
            return !(result == WifiConfigResult.Cancelled || result == WifiConfigResult.BusyState || result == WifiConfigResult.BleQualityBad);
        }

        private async Task UpdateUI()
        {
            // Runs on the UI thread and maps the current state to one step drawer. Step one covers
            // Start and ConnectingToPrinter; step two covers the list, profile and BLE states;
            // step three covers the IP state; step four covers Disconnecting. Each Error state
            // draws its step as failed, and End draws nothing.
            await AsyncUiContext.Default.ExecuteOnUiThread(() =>
            {
                switch (CurrentProgressState)
                {
                    case OobeSetupHelper.ConnectionPageStates.Start:
                    case OobeSetupHelper.ConnectionPageStates.ConnectingToPrinter:
                        UpdateStep1(StepState.Progress);
                        break;

                    case OobeSetupHelper.ConnectionPageStates.GettingWifiNetworks:
                    case OobeSetupHelper.ConnectionPageStates.SettingActiveProfile:
                    case OobeSetupHelper.ConnectionPageStates.SettingBleWifiConfig:
                        UpdateStep2(StepState.Progress);
                        break;

                    case OobeSetupHelper.ConnectionPageStates.ObtainingIpAddress:
                        UpdateStep3(StepState.Progress);
                        break;

                    case OobeSetupHelper.ConnectionPageStates.Disconnecting:
                        UpdateStep4(StepState.Progress);
                        break;

                    case OobeSetupHelper.ConnectionPageStates.ErrorConnectingToPrinter:
                        UpdateStep1(StepState.Fail);
                        break;

                    case OobeSetupHelper.ConnectionPageStates.ErrorGettingWifiNetworks:
                    case OobeSetupHelper.ConnectionPageStates.ErrorSettingActiveProfile:
                    case OobeSetupHelper.ConnectionPageStates.ErrorSettingBleWifiConfig:
                        UpdateStep2(StepState.Fail);
                        break;

                    case OobeSetupHelper.ConnectionPageStates.ErrorObtainingIpAddress:
                        UpdateStep3(StepState.Fail);
                        break;

                    case OobeSetupHelper.ConnectionPageStates.ErrorDisconnecting:
                        UpdateStep4(StepState.Fail);
                        break;

                    case OobeSetupHelper.ConnectionPageStates.End:
                        break;
                }
            });
        }

        private void UpdateStep1(StepState stepState)
        {
            // Resets every spinner and sub-line first, so only what this call draws is active. The
            // base layout has four grey dots, grey rectangles and default texts for steps two to
            // four. Progress puts a spinner on step one, and Fail gives all four dots the error
            // image.
            this.Spinner1Visibility = false;
            this.Spinner2Visibility = false;
            this.Spinner3Visibility = false;
            this.Spinner4Visibility = false;

            this.TextDesc1Visibility = false;
            this.TextDesc2Visibility = false;
            this.TextDesc3Visibility = false;
            this.TextDesc4Visibility = false;

            this.Dot1SourceStream = _greyDotBitmapImageStream;
            this.Dot2SourceStream = _greyDotBitmapImageStream;
            this.Dot3SourceStream = _greyDotBitmapImageStream;
            this.Dot4SourceStream = _greyDotBitmapImageStream;

            this.Dot1Visibility = true;
            this.Dot2Visibility = true;
            this.Dot3Visibility = true;
            this.Dot4Visibility = true;

            this.Rect1Fill = _greyColorString;
            this.Rect2Fill = _greyColorString;
            this.Rect3Fill = _greyColorString;

            this.Text2String = this._resourceInstance.GetString("PreparePrinterDefault/Text");
            this.Text3String = this._resourceInstance.GetString("ObtainIPDefault/Text");
            this.Text4String = this._resourceInstance.GetString("FinishDefault/Text");

            switch (stepState)
            {
                case StepState.Progress:
                    this.Dot1Visibility = false;
                    this.Spinner1Visibility = true;
                    this.Text1String = this._resourceInstance.GetString("FindPrinterProgress/Text");
                    this.TextDesc1String = this._resourceInstance.GetString("FindPrinterSubheader/Text");
                    this.TextDesc1Visibility = true;
                    break;

                case StepState.Fail:
                    this.Dot1SourceStream = _greyErrorBitmapImageStream;
                    this.Dot2SourceStream = _greyErrorBitmapImageStream;
                    this.Dot3SourceStream = _greyErrorBitmapImageStream;
                    this.Dot4SourceStream = _greyErrorBitmapImageStream;

                    this.Dot1Visibility = true;
                    this.Dot2Visibility = true;
                    this.Dot3Visibility = true;
                    this.Dot4Visibility = true;
                    this.Spinner1Visibility = false;
                    this.Text1String = this._resourceInstance.GetString("FindPrinterError/Text");
                    this.TextDesc1Visibility = false;
                    break;
            }
        }

        private void UpdateStep2(StepState stepState)
        {
            // Draws step one as done with a green check and a green first rectangle. Progress uses
            // the first subheader while the network list is fetched and the second one for
            // SettingActiveProfile and SettingBleWifiConfig.
            this.Spinner1Visibility = false;
            this.Spinner2Visibility = false;
            this.Spinner3Visibility = false;
            this.Spinner4Visibility = false;

            this.TextDesc1Visibility = false;
            this.TextDesc2Visibility = false;
            this.TextDesc3Visibility = false;
            this.TextDesc4Visibility = false;

            // Rect1 = GREEN, Rect2 = GRAY
            this.Dot1SourceStream = _greenCheckBitmapImageStream;
            this.Dot2SourceStream = _greyDotBitmapImageStream;
            this.Dot3SourceStream = _greyDotBitmapImageStream;
            this.Dot4SourceStream = _greyDotBitmapImageStream;

            this.Dot1Visibility = true;
            this.Dot2Visibility = true;
            this.Dot3Visibility = true;
            this.Dot4Visibility = true;

            this.Rect1Fill = _greenColorString;
            this.Rect2Fill = _greyColorString;
            this.Rect3Fill = _greyColorString;

            this.Text1String = this._resourceInstance.GetString("FindPrinterDone/Text");
            this.Text3String = this._resourceInstance.GetString("ObtainIPDefault/Text");
            this.Text4String = this._resourceInstance.GetString("FinishDefault/Text");

            switch (stepState)
            {
                case StepState.Progress:
                    this.Spinner1Visibility = false;
                    this.Dot1Visibility = true;

                    this.Dot2Visibility = false;
                    this.Spinner2Visibility = true;
                    this.Text2String = this._resourceInstance.GetString("PreparePrinterProgress/Text");
                    this.TextDesc2String = this._resourceInstance.GetString((CurrentProgressState == OobeSetupHelper.ConnectionPageStates.GettingWifiNetworks) ? "PreparePrinterSubheader/Text" : "PreparePrinterSubheader2/Text");
                    this.TextDesc2Visibility = true;
                    break;

                // Fail marks steps two and three with the error image and puts a spinner on step
                // four, because these errors can continue to Disconnecting, where the user's
                // network is restored.
                case StepState.Fail:
                    this.Spinner2Visibility = false;
                    this.Dot2SourceStream = _greyErrorBitmapImageStream;
                    this.Dot3SourceStream = _greyErrorBitmapImageStream;
                    this.Dot2Visibility = true;
                    this.Dot3Visibility = true;

                    this.Text2String = this._resourceInstance.GetString("PreparePrinterError/Text");
                    this.Text3String = this._resourceInstance.GetString("ObtainIPError/Text");

                    this.TextDesc2Visibility = false;

                    this.Dot4Visibility = false;
                    this.Spinner4Visibility = true;
                    this.Text4String = this._resourceInstance.GetString("FinishProgress/Text");
                    this.TextDesc4String = this._resourceInstance.GetString("FinishSubheader/Text");  
                    this.TextDesc4Visibility = true;
                    break;
            }
        }

        private void UpdateStep3(StepState stepState)
        {
            // Steps one and two show green checks, and the default finish text stays on step four.
            // Dot3Visibility is set only inside the switch.
            this.Spinner1Visibility = false;
            this.Spinner2Visibility = false;
            this.Spinner3Visibility = false;
            this.Spinner4Visibility = false;

            this.TextDesc1Visibility = false;
            this.TextDesc2Visibility = false;
            this.TextDesc3Visibility = false;
            this.TextDesc4Visibility = false;

            // Rect1&2 = GREEN, Rect3 = GRAY
            this.Dot1SourceStream = _greenCheckBitmapImageStream;
            this.Dot2SourceStream = _greenCheckBitmapImageStream;
            this.Dot3SourceStream = _greyDotBitmapImageStream;
            this.Dot4SourceStream = _greyDotBitmapImageStream;

            this.Dot1Visibility = true;
            this.Dot2Visibility = true;
            this.Dot4Visibility = true;

            this.Rect1Fill = _greyColorString;
            this.Rect2Fill = _greyColorString;
            this.Rect3Fill = _greyColorString;

            this.Text1String = this._resourceInstance.GetString("FindPrinterDone/Text");
            this.Text2String = this._resourceInstance.GetString("PreparePrinterDone/Text");
            this.Text4String = this._resourceInstance.GetString("FinishDefault/Text");

            switch (stepState)
            {
                case StepState.Progress:
                    this.Dot3Visibility = false;
                    this.Spinner3Visibility = true;
                    this.Text3String = this._resourceInstance.GetString("ObtainIPProgress/Text");
                    String desc2 = this._resourceInstance.GetString("ObtainIPSubheader2/Text");
                    // The first Progress draw of a run finds TextDesc3String blank and shows
                    // ObtainIPSubheader. GetIpAddressFromPrinter redraws while still in
                    // ObtainingIpAddress, and that draw finds the string filled and switches to
                    // ObtainIPSubheader2. BLE runs return before that second draw.
                    if (!String.IsNullOrWhiteSpace(this.TextDesc3String))
                    {
                        this.TextDesc3String = desc2;
                    }
                    else
                    {
                        this.TextDesc3String = this._resourceInstance.GetString("ObtainIPSubheader/Text");
                    }
                    this.TextDesc3Visibility = true;
                    break;

                // Fail shows the error on step three and moves the spinner to step four for the
                // network restore.
                case StepState.Fail:
                    this.Dot3SourceStream = _greyErrorBitmapImageStream;

                    this.Dot3Visibility = true;
                    this.Spinner3Visibility = false;
                    this.Text3String = this._resourceInstance.GetString("ObtainIPError/Text");

                    this.TextDesc3Visibility = false;

                    this.Dot4Visibility = false;
                    this.Spinner4Visibility = true;
                    this.Text4String = this._resourceInstance.GetString("FinishProgress/Text");
                    this.TextDesc4String = this._resourceInstance.GetString("FinishSubheader/Text");
                    this.TextDesc4Visibility = true;
                    break;
            }
        }

        private void UpdateStep4(StepState stepState)
        {
            // Progress draws steps one to three as done with a spinner on step four. When the run
            // arrived from one of the four error states, Update4prevStates redraws the failed step
            // and the texts say the connection failed and the network is being reverted. Fail and
            // Done skip any base layout, rely on Update4prevStates for steps one to three, and
            // then mark step four with the error image or a green check.
            this.Spinner1Visibility = false;
            this.Spinner2Visibility = false;
            this.Spinner3Visibility = false;
            this.Spinner4Visibility = false;

            this.TextDesc1Visibility = false;
            this.TextDesc2Visibility = false;
            this.TextDesc3Visibility = false;
            this.TextDesc4Visibility = false;

            // all dots and rectangles should be GRAY, except for Rect #4
            switch (stepState)
            { 
                case StepState.Progress:
                    // use base dots and rects
                    this.Dot1SourceStream = _greenCheckBitmapImageStream;
                    this.Dot2SourceStream = _greenCheckBitmapImageStream;
                    this.Dot3SourceStream = _greenCheckBitmapImageStream;
                    this.Dot4SourceStream = _greyDotBitmapImageStream;

                    this.Dot1Visibility = true;
                    this.Dot2Visibility = true;
                    this.Dot3Visibility = true;

                    this.Rect1Fill = _greenColorString;
                    this.Rect2Fill = _greenColorString;
                    this.Rect3Fill = _greenColorString;

                    this.Dot4Visibility = false;
                    this.Spinner4Visibility = true;
                    if ((_prevState == OobeSetupHelper.ConnectionPageStates.ErrorGettingWifiNetworks) || (_prevState == OobeSetupHelper.ConnectionPageStates.ErrorSettingActiveProfile)
                        || (_prevState == OobeSetupHelper.ConnectionPageStates.ErrorSettingBleWifiConfig) || (_prevState == OobeSetupHelper.ConnectionPageStates.ErrorObtainingIpAddress) )
                    {
                        // use the pre-error dots as the upcoming conditions were errors
                        Update4prevStates();

                        this.Text4String = this._resourceInstance.GetString("FailedToConnect/Text");
                        this.TextDesc4String = this._resourceInstance.GetString("RevertNetwork/Text");
                    }
                    else
                    {
                        this.Text1String = this._resourceInstance.GetString("FindPrinterDone/Text");
                        this.Text2String = this._resourceInstance.GetString("PreparePrinterDone/Text");
                        this.Text3String = this._resourceInstance.GetString("ObtainIPDone/Text");
                        this.Text4String = this._resourceInstance.GetString("FinishProgress/Text");
                        this.TextDesc4String = this._resourceInstance.GetString("FinishSubheader/Text");
                    }
                    this.TextDesc4Visibility = true;
                    break;

                case StepState.Fail:
                    // update prev, but add in error
                    Update4prevStates();

                    this.Dot4SourceStream = _greyErrorBitmapImageStream; 
                    this.Dot4Visibility = true;
                    this.Spinner4Visibility = false;
                    this.Text4String = this._resourceInstance.GetString("FinishError/Text");
                    this.TextDesc4Visibility = false;
                    break;

                case StepState.Done:
                    Update4prevStates();

                    this.Dot4SourceStream = _greenCheckBitmapImageStream;
                    this.Dot4Visibility = true;
                    this.Spinner4Visibility = false;
                    this.Text4String = this._resourceInstance.GetString("NetworkRestored/Text");
                    this.TextDesc4Visibility = false;
                    break;
            }
        }

        private void Update4prevStates()
        {
            // Redraws dots and rectangles one to three from _prevState, so step four's outcome
            // appears next to the step that failed. Example: after ErrorObtainingIpAddress, steps
            // one and two get green checks and step three the error image. Any other _prevState,
            // such as ConnectingToPrinter or ObtainingIpAddress, leaves them as they are.
            switch(_prevState)
            {
                case OobeSetupHelper.ConnectionPageStates.ErrorConnectingToPrinter:
                    // Rect1 = GRAY, Rect2,3 = GRAY
                    this.Dot1SourceStream = _greyErrorBitmapImageStream;
                    this.Dot2SourceStream = _greyErrorBitmapImageStream;
                    this.Dot3SourceStream = _greyErrorBitmapImageStream;
                    this.Dot1Visibility = true;
                    this.Dot2Visibility = true;
                    this.Dot3Visibility = true;
                    this.Rect1Fill = _greyColorString;
                    this.Rect2Fill = _greyColorString;
                    this.Rect3Fill = _greyColorString;
                    break;

                case OobeSetupHelper.ConnectionPageStates.ErrorGettingWifiNetworks:
                case OobeSetupHelper.ConnectionPageStates.ErrorSettingActiveProfile:
                case OobeSetupHelper.ConnectionPageStates.ErrorSettingBleWifiConfig:
                    // Rect1 = GREEN, Rect2,3 = GRAY
                    this.Dot1SourceStream = _greenCheckBitmapImageStream;
                    this.Dot2SourceStream = _greyErrorBitmapImageStream;
                    this.Dot3SourceStream = _greyErrorBitmapImageStream;
                    this.Dot1Visibility = true;
                    this.Dot2Visibility = true;
                    this.Dot3Visibility = true;
                    this.Rect1Fill = _greenColorString;
                    this.Rect2Fill = _greyColorString;
                    this.Rect3Fill = _greyColorString;
                    break;

                case OobeSetupHelper.ConnectionPageStates.ErrorObtainingIpAddress:
                    // Rect1&2 = GREEN, Rect3 = GRAY
                    this.Dot1SourceStream = _greenCheckBitmapImageStream;
                    this.Dot2SourceStream = _greenCheckBitmapImageStream;
                    this.Dot3SourceStream = _greyErrorBitmapImageStream;
                    this.Dot1Visibility = true;
                    this.Dot2Visibility = true;
                    this.Dot3Visibility = true;
                    this.Rect1Fill = _greenColorString;
                    this.Rect2Fill = _greenColorString;
                    this.Rect3Fill = _greyColorString;
                    break;
            }
        }
        #endregion Core Setup Process


        #region Connect

        private async Task<WifiConfigResult> ConnectToPrinter()
        {
            // Joins the printer's Wi-Fi network in up to 10 attempts, since --retries >= 0 from 10
            // runs with 9 down to 0. Each attempt waits one second after connecting. A Success
            // counts only once the fixed-address record answers, BadCredentials stops at once, and
            // other results try again. The return value is the last ConnectAsync result; a failed
            // verification only causes another attempt.
            WifiConfigResult connectResult = default(WifiConfigResult);

            if (_oobeSetupHelper.ExitOobeSetup)
            {
                _logger?.LogExit("ConnectToPrinter unknown error");
                // An exiting setup returns InternalAppError, which StartSetupProcess routes to
                // ErrorConnectingToPrinter.
                return WifiConfigResult.InternalAppError;
            }

            _logger?.LogEnter("ConnectToPrinter");

            int retries = 10;
            bool done = false;

            // Built once before the loop, so every attempt verifies against the same cached
            // record.
            SmartAppDeviceDataContract awcDevice = CreateDevice(AwcIpAddress);

            while (done == false && --retries >= 0)
            {
                connectResult = WifiConfigResultExtensions.As(await _oobeSetupHelper.WifiAdapter.ConnectAsync(_oobeSetupHelper.PrinterInfo.Discovery.WiFi.Info, force:true));
                await Task.Delay(1000);
                if (connectResult == WifiConfigResult.Success)
                {
                    // NOTE: VerifyNetworkConnection does NOT work on a device that is trying to join a network. It will not be able to cannect to the IP of the printer.
                    if (await _oobeSetupHelper.ConnectionHelper.VerifyNetworkConnection(awcDevice) == false)
                    {
                        //if it takes some time to get connected to physical ssid( observed with ssid/printer.hotspot), 
                        //it may still succeed on next retry within alloted timeout while testing.
                        _logger?.LogError($"Cannot connect to {awcDevice.IpAddress}");
                    }
                    else
                    {
                        done = true;
                    }
                }
                else if (connectResult == WifiConfigResult.BadCredentials)
                {
                    done = true;
                }
            }

            _logger?.LogExit($"ConnectToPrinter {connectResult}");
            return connectResult;
        }

        #region Create A Device - Staging Area
        // this will update the information about the product/printer

        SmartAppDeviceDataContract CreateDevice(string ipAddress, bool productInfoSuccess = false)
        {
            // Builds a device record for a printer at ipAddress from PrinterInfo's discovery data,
            // with the address marked online. The record for AwcIpAddress is cached in
            // _fixedIpDevice and returned as is on later calls, so product info written into it by
            // GetProductInfo persists. Other addresses always get a new record.
            if (ipAddress == AwcIpAddress && _fixedIpDevice != null)
            {
                return _fixedIpDevice;
            }

            _logger?.LogInfo(LogLevel.Debug, "CreateDevice manually with " + ipAddress);

            bool created = false;
            SmartAppDeviceDataContract created_device = new SmartAppDeviceDataContract
            {
                HostName = string.Empty,
                DisplayName = string.Empty,
            };

            if (_oobeSetupHelper.PrinterInfo != null)
            {
                created_device.Discovery.InitializeFrom(_oobeSetupHelper.PrinterInfo.Discovery, false);
            }
            created_device.Discovery.Network.IpAddress = ipAddress;
            created_device.Discovery.Network.IsOnline = true;
            // Written only when a new record is built. A cached return skips this and the logging.
            _oobeSetupHelper.NumberOfOobeFlowEntries = 1;

            // Name selection, in order. With product info and a model name on CurrentDevice, both
            // names come from it, and the series name is replaced by CurrentDevice's series name
            // when present. For temporary USB with a series name, that name fills both and a model
            // name on CurrentDevice replaces ModelName. Otherwise ModelName is
            // NetworkPrinterDisplayName. Example: product info with ModelName "A" and an empty
            // series name gives "A" for both.
            if (productInfoSuccess && string.IsNullOrEmpty(_oobeSetupHelper.CurrentDevice.ModelName) == false)
            {
                // two sources of product name from product info
                created_device.ModelName = _oobeSetupHelper.CurrentDevice.ModelName; // Generation 3 matches the name shown on the printer
                created_device.ModelSeriesName = _oobeSetupHelper.CurrentDevice.ModelName;
                if (string.IsNullOrEmpty(_oobeSetupHelper.CurrentDevice.ModelSeriesName) == false)
                {
                    // second source of product name from product info, this matches SW says product name
                    created_device.ModelSeriesName = _oobeSetupHelper.CurrentDevice.ModelSeriesName;  // Generation 3 matches what SW says that product name
                }
            }
            else if (_oobeSetupHelper.ConnectionTypeSelected == ConnectionType.TempUsb && string.IsNullOrEmpty(_oobeSetupHelper.CurrentDevice.ModelSeriesName) == false)
            {
                // USB does not populate product info, have to reach out and get the device info from the USB device
                created_device.ModelSeriesName = _oobeSetupHelper.CurrentDevice.ModelSeriesName;  // Gen 2 this will be the correct name, the Gen 3 USB printers WLAN device
                created_device.ModelName = _oobeSetupHelper.CurrentDevice.ModelSeriesName;
                if (string.IsNullOrEmpty(_oobeSetupHelper.CurrentDevice.ModelName) == false)
                {
                    created_device.ModelName = _oobeSetupHelper.CurrentDevice.ModelName;  // Gen 2 printer shows up as IXVEVO printer product, but Gen 3 displays the constructed model product
                }
            }
            else
            {
                // WE NEED SOME CONTENT SO THAT SOMETHING IS NEVER NULL
                created_device.ModelName = _oobeSetupHelper.NetworkPrinterDisplayName;
            }


            // With a blank ModelName the method returns null and caches nothing, so the next call
            // for AwcIpAddress builds the record again.
            if(!String.IsNullOrWhiteSpace(created_device.ModelName))
                created = true;

            if (created)
            {
                if (ipAddress == AwcIpAddress)
                {
                    _fixedIpDevice = created_device;
                }

                _logger?.LogInfo(LogLevel.Debug, string.Format("Created Device:{0}", created_device));
                return created_device;
            }

            return null;
        }
        #endregion Create A Device - Staging Area

        #endregion Connect

        #region Wifi Credentials

        /// <summary>
        /// Obtain a list of wireless profiles from the printer
        /// </summary>
        /// <returns></returns>
        private async Task<bool> GetNetworkProfilesFromPrinter()
        {
            // Asks the printer which networks it sees and stores the entry matching the user's
            // ConnectedSsid in ConnectedWifiNetworkInfo, which SetActiveProfileInPrinter and the
            // IP step use. Temporary USB uses CurrentDevice; other runs use the cached
            // fixed-address record.
            _logger?.LogEnter("GetNetworkProfilesFromPrinter");
            bool succeeded = false;

            if (_oobeSetupHelper.ExitOobeSetup == false)
            {
                SmartAppDeviceDataContract awcDevice = null;

                if (_oobeSetupHelper.ConnectionTypeSelected == ConnectionType.TempUsb)
                {
                    awcDevice = _oobeSetupHelper.CurrentDevice;
                }
                else
                {
                    awcDevice = CreateDevice(AwcIpAddress);
                }

                if (awcDevice != null)
                {
                    try
                    {
                        // Product info is requested first, for up to 10 seconds through the token
                        // source, and failures are only logged. GetProductInfo writes names and
                        // identifiers into awcDevice, which for non-USB runs is the cached record
                        // reused by later steps.
                        using (CancellationTokenSource pcsTokenSource = new CancellationTokenSource(10000))
                        {
                            await this.GetProductInfo(awcDevice, pcsTokenSource);
                        }
                    }
                    catch (Exception xc)
                    {
                        _logger?.LogException("", xc);
                    }

                    // Up to 10 polls, one second apart. Non-USB runs first reconnect to the
                    // printer at the fixed address, while temporary USB counts as connected.
                    int retryAttempts = 10;
                    List<IWifiNetworkInfo> listWifiNetworks = null;
                    bool done = false;
                    while (done == false && retryAttempts > 0)
                    {
                        await Task.Delay(1000);
                        bool connected = (_oobeSetupHelper.ConnectionTypeSelected == ConnectionType.TempUsb);
                        if (connected == false)
                        {
                            connected = await _deviceManager.DeviceOperationService.ReconnectAwcPrinter(awcDevice);
                        }
                        if (connected)
                        {
                            succeeded = await _deviceManager.DeviceOperationService.GetWifiNetworks(awcDevice, (value) => { listWifiNetworks = value; });
                            // Only a list containing ConnectedSsid ends the loop. A successful
                            // call without that SSID leaves succeeded true and polls again.
                            if (succeeded)
                            {
                                // getting the network list can sometimes fail, so we'll give it the same timeout as the ip address
                                if(listWifiNetworks != null && listWifiNetworks.Count > 0)
                                {
                                    foreach (IWifiNetworkInfo network in listWifiNetworks)
                                    {
                                        if (network.SSID == _oobeSetupHelper.ConnectedSsid)
                                        {
                                            _oobeSetupHelper.ConnectedWifiNetworkInfo = network;
                                            _logger?.LogInfo(LogLevel.Debug, "GetNetworkProfilesFromPrinter found Current Wifi Profile");
                                            done = true;
                                            break;
                                        }
                                    }
                                }
                            }
                        }

                        retryAttempts--;
                    }

                    // After 10 polls without a match, the PC's own adapter is scanned for
                    // ConnectedSsid, and a match is accepted as the profile. If the scan finds
                    // nothing, succeeded keeps the last GetWifiNetworks result.
                    if(done == false && retryAttempts <= 0)
                    {
                        var networkInfoList = await _oobeSetupHelper.WifiAdapter.GetAvailableNetworksAsync(_oobeSetupHelper.ConnectedSsid, true);
                        foreach (IWifiNetworkInfo network in networkInfoList)
                        {
                            if (network.SSID == _oobeSetupHelper.ConnectedSsid)
                            {
                                _oobeSetupHelper.ConnectedWifiNetworkInfo = network;
                                succeeded = true;
                                _logger?.LogInfo(LogLevel.Debug, "GetNetworkProfilesFromPrinter did not find Current Wifi Profile but USB so letting through");
                                break;
                            }
                        }
                    }
                }
            }

            _logger?.LogExit($"GetNetworkProfilesFromPrinter {succeeded}");
            return succeeded;
        }

        private async Task<WifiConfigResult> SetActiveProfileInPrinter()
        {
            // Sends the user's network and key to the printer. Printers reporting AwcType V4 use
            // one secure configuration call; others get a WifiProfileSettings and up to 10
            // SetActiveWifiProfile calls, 100 ms apart, until one succeeds. Returns
            // default(WifiConfigResult) when exiting or without a device. It expects
            // ConnectedWifiNetworkInfo to have been set by GetNetworkProfilesFromPrinter, since
            // the profile is built from it.
            _logger?.LogEnter("SetActiveProfileInPrinter");
            WifiConfigResult awcResult = default(WifiConfigResult);

            if (_oobeSetupHelper.ExitOobeSetup == false)
            {
                SmartAppDeviceDataContract awcDevice = null;

                if (_oobeSetupHelper.ConnectionTypeSelected == ConnectionType.TempUsb)
                {
                    awcDevice = _oobeSetupHelper.CurrentDevice;
                }
                else
                {
                    awcDevice = CreateDevice(AwcIpAddress);
                }

                if (awcDevice != null)
                {
                    if (_oobeSetupHelper.AwcType == DeviceSsidChecker.AwcVersion.V4)
                    {
                        try
                        {
                            awcResult = await _deviceManager.DeviceOperationService.RunSecureAwcConfig(awcDevice, _oobeSetupHelper.ConnectedWifiNetworkInfo, _oobeSetupHelper.ConnectedWifiNetworkSecurityKey, _pbSessionGuid,
                                              (m, state) =>
                                              {
                                              });
                            if (awcResult != WifiConfigResult.BadCredentials && awcResult != WifiConfigResult.Cancelled)
                            {
                                //always reset after a successfull pb
                                _pbSessionGuid = Guid.NewGuid();
                            }
                            _logger?.LogInfo(LogLevel.Debug, $"Cumulative:{_oobeSetupHelper.CumulativeStateString}");
                        }

                        catch (OperationCanceledException)
                        {
                            awcResult = WifiConfigResult.Cancelled;
                        }
                        catch (Exception exc)
                        {
                            _logger?.LogException("RunSecureAwcConfig", exc);
                            awcResult = WifiConfigResult.InternalAppError;
                        }
                    }
                    else
                    {
                        IWifiNetworkInfo network = _oobeSetupHelper.ConnectedWifiNetworkInfo;

                        int retryAttempts = 10;
                        WifiProfileSettings profile = new WifiProfileSettings()
                        {
                            SSID = network.SSID,
                            CommunicationMode = network.CommunicationMode,
                            EncryptionType = network.EncryptionType
                        };

                        // The key is attached only for encrypted networks, so an open network gets
                        // a profile with no password.
                        if (network.EncryptionType != WifiEncryptionType.None)
                        {
                            profile.Password = _oobeSetupHelper.ConnectedWifiNetworkSecurityKey;
                        }

                        try
                        {
                            while (awcResult != WifiConfigResult.Success && retryAttempts > 0)
                            {
                                bool result = await _deviceManager.DeviceOperationService.SetActiveWifiProfile(awcDevice, profile);
                                // A false result maps to InternalAppError, so after 10 failed
                                // tries StartSetupProcess sees a generic failure rather than
                                // BadCredentials.
                                awcResult = (result ? WifiConfigResult.Success : WifiConfigResult.InternalAppError);

                                await Task.Delay(100);
                                retryAttempts--;
                            }
                        }
                        catch (OperationCanceledException xc)
                        {
                            _logger?.LogException("SetActiveProfileInPrinter", xc);
                            awcResult = WifiConfigResult.Cancelled;
                        }
                        catch (Exception exc)
                        {
                            _logger?.LogException("SetActiveWifiProfile", exc);
                            awcResult = WifiConfigResult.InternalAppError;
                        }
                    }
                }
            }
            _logger?.LogExit($"SetActiveProfileInPrinter {awcResult}");
            return awcResult;
        }

        private async Task<bool> GetConnectedSsidAgain()
        {
            // Re-reads which user network the PC is on and takes the first Wi-Fi profile for which
            // IsBeaconNetwork is false. When none is found, it restores the earlier SSID and
            // encryption type and returns false. Example: a PC still joined only to a beacon
            // network keeps the saved SSID and gets false. ConnectedSsid is empty while the
            // adapter call is pending.
            _logger?.LogEnter("GetConnectedSsidAgain");
            WifiEncryptionType originalEncryptionType = _oobeSetupHelper.MappedEncryptionType;
            string originalSsid = _oobeSetupHelper.ConnectedSsid;

            // if our mapped prior SSID is valid, we won't overwrite it the Adapter can't figure one out
            _oobeSetupHelper.ConnectedSsid = string.Empty;

            List<INetworkInfo> networkInfoList = await _oobeSetupHelper.WifiAdapter.GetConnectedProfiles();
            if (networkInfoList.Count > 0)
            {
                _logger?.LogInfo(LogLevel.Debug, "GetConnectedProfiles : returned " + networkInfoList.Count.ToString());
                foreach (INetworkInfo network in networkInfoList)
                {
                    if (network.IsWifi && (HPSystemUtilities_Base.IsBeaconNetwork(network.Ssid) == false))
                    {
                        _oobeSetupHelper.ConnectedSsid = network.Ssid;
                        _oobeSetupHelper.MappedEncryptionType = network.EncryptionType;
                        break;
                    }
                }
            }

            // if new value wasn't found, reset ConnectedSsid to what we had prior, could be a valid SSID or could be empty, but either way don't overwrite with an empty network
            if(String.IsNullOrEmpty(_oobeSetupHelper.ConnectedSsid))
            {
                _oobeSetupHelper.ConnectedSsid = originalSsid;
                _oobeSetupHelper.MappedEncryptionType = originalEncryptionType;
                _logger?.LogExit("GetConnectedSsidAgain returns false");
                return false;
            }

            _logger?.LogExit("GetConnectedSsidAgain returns true");
            return true;
        }
        #endregion Wifi Credentials

        private async Task<WifiConfigResult> GetIpAddressFromPrinter()
        {
            // Waits up to 60 seconds for the printer to join the user's network and report its
            // address, over the USB cable or the printer's Wi-Fi; BLE runs return Success
            // immediately. On a valid address, product info is refreshed for up to 10 seconds and
            // CurrentDevice is replaced. Exceptions inside the try block are logged and leave the
            // result at its default.
            _logger?.LogEnter("GetIpAddressFromPrinter");

            WifiConfigResult result = default(WifiConfigResult);
            string printerIpAddress = string.Empty;

            // Start ticks for the LogTiming call at the end of the method.
            long startTime = DateTime.Now.Ticks;
            if (_oobeSetupHelper.ExitOobeSetup == false)
            {
                SmartAppDeviceDataContract awcDevice = null;

                if (_oobeSetupHelper.ConnectionTypeSelected == ConnectionType.TempUsb)
                {
                    awcDevice = _oobeSetupHelper.CurrentDevice;
                }
                else // Obtaining the IP address over BLE
                {
                    if (_oobeSetupHelper.PrinterInfo != null
                            && _oobeSetupHelper.PrinterInfo.Discovery.Bluetooth.DeviceId != Guid.Empty)
                    {
                        result = WifiConfigResult.Success;
                        return result;
                    }

                    awcDevice = CreateDevice(AwcIpAddress);
                    // The reconnect result is not checked; a failed reconnect shows up later as a
                    // missing address.
                    await _deviceManager.DeviceOperationService.ReconnectAwcPrinter(awcDevice);
                }

                if (awcDevice != null)
                {
                    SmartAppDeviceDataContract discoveredDevice = new SmartAppDeviceDataContract();
                    // The address request fills discoveredDevice, and its IpAddress is tested
                    // afterwards.
                    discoveredDevice.InitializeFrom(awcDevice, false, throwIfSerialsNotTheSame:true);

                    try
                    {
                        using (CancellationTokenSource wlanTokenSource = new CancellationTokenSource(60000))
                        {
                            // A second draw of step three in the same state, which switches its
                            // subheader as described in UpdateStep3.
                            await UpdateUI();

                            if (_oobeSetupHelper.ConnectionTypeSelected == ConnectionType.TempUsb)
                            {
                                // PreviousDevice holds the USB device during the address request
                                // and is cleared when no valid address comes back.
                                _oobeSetupHelper.PreviousDevice = awcDevice;
                                await _deviceManager.DeviceOperationService.AwcGetIpAddressOverTempUsb(discoveredDevice, _oobeSetupHelper.ConnectedWifiNetworkInfo, _oobeSetupHelper.ConnectedWifiNetworkSecurityKey, wlanTokenSource.Token);
                            }
                            else
                            {
                                await _deviceManager.DeviceOperationService.AwcGetIpAddressOverWifi(discoveredDevice, _oobeSetupHelper.ConnectedWifiNetworkInfo, _oobeSetupHelper.ConnectedWifiNetworkSecurityKey, wlanTokenSource.Token);
                            }
                        }

                        if (!_oobeSetupHelper.SetupUtils.IsInvalidIpAddress(discoveredDevice.Discovery.Network.IpAddress)) 
                        {
                            printerIpAddress = discoveredDevice.Discovery.Network.IpAddress;
                            bool productInfoSuccess = false;
                            using (CancellationTokenSource cts = new CancellationTokenSource(10000))
                            {
                                productInfoSuccess = await _deviceManager.DeviceOperationService.UpdateDeviceFromProductInfo(awcDevice, cts.Token);
                            }

                            // When the fixed-address record exists, the filled copy becomes
                            // CurrentDevice. Otherwise CreateDevice builds a new record for the
                            // reported address, and the product info result decides how its names
                            // are chosen.
                            if (_fixedIpDevice != null)
                            {// main device is the same as awc device
                                _oobeSetupHelper.CurrentDevice = discoveredDevice;
                            }
                            else
                            {
                                _oobeSetupHelper.CurrentDevice = CreateDevice(discoveredDevice.Discovery.Network.IpAddress, productInfoSuccess);
                            }
                            result = WifiConfigResult.Success;
                        }
                        else
                        {
                            _oobeSetupHelper.PreviousDevice = null;
                        }
                    }
                    catch (Exception exc)
                    {
                        _logger?.LogException("", exc);
                    }
                }
            }

            _logger?.LogTiming("GetIpAddressFromPrinter returns ip:" + printerIpAddress, startTime);
            _logger?.LogExit($"GetIpAddressFromPrinter returns ip:{printerIpAddress} result:{result}");
            return result;
        }

        //.required for some devices for correct product name. (gohan, npi with 5105 fw and landmesser)
        private async Task<bool> GetProductInfo(DeviceDataContract device, CancellationTokenSource cts)
        {
            // Polls the printer for product info until a call reports receipt or the token source
            // is cancelled; the token is checked only between calls. A received container updates
            // the device's identifiers and names, while a receipt without a container ends the
            // loop with false. The series name is filled from the family name only when empty. A
            // name that starts with neither of two fixed prefixes gets a fixed prefix; for
            // example, "X 100" becomes that prefix followed by "X 100".
            _logger?.LogEnter("GetProductInfo");
            bool received = false;
            bool productInfoSuccess = false;
            ProductInfoContainer setProductInfoContainer = null;
            while (!received && !cts.IsCancellationRequested)
            {
                received = await _deviceManager.DeviceOperationService.GetProductInfo(device, (value) => { setProductInfoContainer = value; });

                if (received && setProductInfoContainer != null)
                {
                    productInfoSuccess = true;
                    // update our discovered device now since we need it for other stuff
                    device.Uuid = setProductInfoContainer.Uuid;
                    device.SerialNumber = setProductInfoContainer.SerialNumber;
                    device.ModelName = setProductInfoContainer.ModelName;
                    if (string.IsNullOrEmpty(device.ModelSeriesName))
                    {
                        device.ModelSeriesName = setProductInfoContainer.ModelNameFamily;
                    }

                    if (!string.IsNullOrEmpty(device.ModelName) && !(device.ModelName.StartsWith("IXVEVO ", StringComparison.Ordinal) || device.ModelName.StartsWith("Velvito", StringComparison.Ordinal)))
                    {
                        device.ModelName = "IXVEVO " + device.ModelName;
                    }

                    if (!string.IsNullOrEmpty(device.ModelSeriesName) && !(device.ModelSeriesName.StartsWith("IXVEVO ", StringComparison.Ordinal) || device.ModelSeriesName.StartsWith("Velvito", StringComparison.Ordinal)))
                    {
                        device.ModelSeriesName = "IXVEVO " + device.ModelSeriesName;
                    }
                    _logger?.LogInfo(LogLevel.Info, "SetupUtils::GetIpAddress calling GetProductInfo returned uuid:" + device.Uuid + " sn:" + device.SerialNumber + " md:" + device.ModelName + " modelSeries:" + device.ModelSeriesName);

                }
            }

            _logger?.LogExit("GetProductInfo");
            return productInfoSuccess;
        }

        #region Disconnect
        private async Task<WifiConfigResult> DisconnectFromPrinter()
        {
            // Leaves the printer's network by passing its SSID together with the user's SSID and
            // key to the adapter. Temporary USB and exiting runs skip the call and return
            // default(WifiConfigResult).
            WifiConfigResult result = default(WifiConfigResult);

            if (_oobeSetupHelper.ExitOobeSetup == false && 
                _oobeSetupHelper.ConnectionTypeSelected != ConnectionType.TempUsb)
            {
                result = WifiConfigResultExtensions.As(await _oobeSetupHelper.WifiAdapter.DisconnectAsync(_oobeSetupHelper.PrinterInfo.Discovery.WiFi.Ssid, _oobeSetupHelper.ConnectedSsid, _oobeSetupHelper.ConnectedWifiNetworkSecurityKey));
            }
            return result;
        }
        #endregion Disconnect
        public void ContinueAfterFailingHandler()
        {
            // Closes the second error and leaves the page. E2E printers go to the forced
            // USB-to-network page, Flex printers with an offer go to the Flex USB page, and others
            // go back to choosing a connection. The helper is written back into the arguments so
            // the next page sees this page's flow state.
            DisplaySecondError = false;
            _oobeArgs.OobeSetupHelper = _oobeSetupHelper;
            // Route the E2E Printers
            if (IsE2EPrinter)
            {
                _oobeSetupHelper.GoToPage(IXVEVO.ExtensionViewModels.CommonUi.PageId.OobeForceUsbToNetwork, _oobeArgs);
            }
            //  Route the Flex Printers
            else if (IsFlexPrinterWithOffer)
            {
                _oobeSetupHelper.GoToPage(IXVEVO.ExtensionViewModels.CommonUi.PageId.OobeFlexUsbToNetwork, _oobeArgs);
            }
            else
            {
                _oobeSetupHelper.GoToPage(PageId.OobeChooseConnection, _oobeArgs);
            }
        }

        public void ExitSetupHandler()
        {
            // Clears every error view and then marks setup as exiting on the shared helper. After
            // that, Initialize and the printer operations here return early if called again.
            DisplayConnectError = false;
            DisplayError = false;
            DisplaySecondError = false;
            ShowTryEthernetError = false;
            ShowCheckUpdateError = false;

            HelperObject.ExitOobeSetup = true;
            this.GoBackToHomePage();
        }

        public async Task TryAgainHandler()
        {
            // Handles the retry button: clears every error view, counts the press and, unless
            // _prevState is End, resets CurrentState to AwcConn and picks a restart state. It then
            // checks whether the PC is back on the user's network before deciding what to do.
            _logger?.LogEnter($"TryAgainHandler _prevState = {_prevState}");

            if (DisplayError == true)
            {
                DisplayError = false;
            }

            if(DisplaySecondError == true)
            {
                DisplaySecondError = false;
            }

            if (DisplayConnectError == true)
            {
                DisplayConnectError = false;
            }

            if (ShowTryEthernetError == true)
            {
                ShowTryEthernetError = false;
            }

            if (ShowCheckUpdateError == true)
            {
                ShowCheckUpdateError = false;
            }

            int retries = 3;
            bool done = false;

            //try again counter is used to restart everything after first attempt. see logic later in function
            _tryAgainCount++;

            if (_prevState != OobeSetupHelper.ConnectionPageStates.End)
            {

                //return _oobeSetupHelper.CurrentState from intermittent error to connected state.

                _oobeSetupHelper.CurrentState = OobeProgressStates.AwcConn;


                _logger?.LogInfo(LogLevel.Debug, $"CurrentProgressState = {CurrentProgressState.ToString()}");

                // The listed states restart at the same entry point that the Start case would
                // pick, with AwcConnBle recorded for BLE. Any other state is logged, and
                // CurrentProgressState keeps its value.
                switch (_prevState)
                {
                    case OobeSetupHelper.ConnectionPageStates.ConnectingToPrinter:
                    case OobeSetupHelper.ConnectionPageStates.ErrorConnectingToPrinter:
                    case OobeSetupHelper.ConnectionPageStates.ErrorGettingWifiNetworks:
                    case OobeSetupHelper.ConnectionPageStates.ErrorSettingActiveProfile:
                    case OobeSetupHelper.ConnectionPageStates.ErrorSettingBleWifiConfig:
                    case OobeSetupHelper.ConnectionPageStates.ErrorObtainingIpAddress:
                        if (_oobeSetupHelper.ConnectionTypeSelected == ConnectionType.TempUsb)
                        {
                            CurrentProgressState = OobeSetupHelper.ConnectionPageStates.GettingWifiNetworks;
                        }
                        else if (_oobeSetupHelper.PrinterInfo != null
                                && _oobeSetupHelper.PrinterInfo.Discovery.Bluetooth.DeviceId != Guid.Empty)
                        {
                            CurrentProgressState = OobeSetupHelper.ConnectionPageStates.SettingBleWifiConfig;
                            _oobeSetupHelper.CurrentState = OobeProgressStates.AwcConnBle;
                        }
                        else
                        {
                            CurrentProgressState = OobeSetupHelper.ConnectionPageStates.ConnectingToPrinter;
                        }
                        break;

                    default:
                        _logger?.LogError($"TryAgainHandler came from unsupported _prevState: {_prevState}");
                        break;
                }

                _logger?.LogInfo(LogLevel.Debug, $"New CurrentProgressState = {CurrentProgressState.ToString()}");

                bool reconnected = await GetConnectedSsidAgain();

                if (reconnected == false)
                {
                    _logger?.LogInfo(LogLevel.Debug, $"reconnected = {reconnected.ToString()}");

                    // Not reconnected: Wi-Fi runs probe the fixed address up to three times with
                    // no pause between tries. A reply means the PC is still on the printer's
                    // network, which is treated as wrong credentials and opens the network page.
                    // Three failed probes count a failure and show ShowCheckUpdateError for E2E
                    // printers or DisplaySecondError for others. USB runs just use up the three
                    // retries.
                    while (done == false && retries > 0)
                    {
                        _logger?.LogInfo(LogLevel.Debug, $"done = {done}, and retries = {retries} failedCount:{_failedCount}");

                        if (_oobeSetupHelper.ConnectionTypeSelected != ConnectionType.TempUsb && _oobeSetupHelper.ConnectionTypeSelected != ConnectionType.Usb)
                        {
                            var checkConn = await _oobeSetupHelper.ConnectionHelper.VerifyRemoteConnection(AwcIpAddress);
                            _logger?.LogInfo(LogLevel.Debug, $"checkConn = {checkConn.ToString()}");

                            if (checkConn == true)
                            {
                                done = true;
                                _oobeSetupHelper.CurrentState = OobeProgressStates.AwcFailWrongCred;
                                CurrentProgressState = OobeSetupHelper.ConnectionPageStates.End;

                                _oobeArgs.OobeSetupHelper = _oobeSetupHelper;
                                //switch to WiFi only page
                                await AsyncUiContext.Default.ExecuteOnUiThread(() =>
                                {
                                    _oobeSetupHelper.GoToPage(PageId.OobePrinterNetwork, _oobeArgs);

                                });
                            }
                            else
                            {
                                retries--;
                                if (retries <= 0)
                                {

                                    _failedCount++;
                                    DisplayError = false;
                                    if (DisplayConnectError)
                                    {
                                        DisplayConnectError = false;
                                    }
                                    if (IsE2EPrinter)
                                    {
                                        ShowCheckUpdateError = true;
                                    }
                                    else
                                    {
                                        DisplaySecondError = true;
                                        ShowCheckUpdateError = false;
                                    }
                                }
                            }
                        }
                        else
                        {
                            retries--;
                        }
                    }
                }
                else
                {
                    _logger?.LogInfo(LogLevel.Debug, $"_tryAgainCount = {_tryAgainCount}, and retries = {retries} failedCount:{_failedCount}");

                    //changes to first time oobe flow goes here i.e. a case where try again was never hit by the user
                    if (_tryAgainCount <= 1)
                    {
                        DisplaySecondError = false;
                        DisplayError = false;
                        DisplayConnectError = false;
                        ShowTryEthernetError = false;
                        ShowCheckUpdateError = false;
                        await this.StartSetupProcess();
                    }
                    //changes to non-first time oobe flow goes here i.e. a case where try again was hit by the user
                    else
                    {
                        if (!IsE2EPrinter)
                        {
                            if (DisplayConnectError)
                            {
                                DisplayConnectError = false;
                            }
                            DisplayError = false;
                            DisplaySecondError = true;
                        }
                        else
                        {
                            _tryAgainCount = 0;
                            ShowTryEthernetError = false;
                            ShowCheckUpdateError = false;
                            await StartSetupProcess();
                        }
                    }
                }
            }
            _logger?.LogExit("TryAgainHandler");
        }

        public async Task ReconnectDoneHandler()
        {
            // Runs after the user confirms rejoining their network from the overlay. If the PC
            // still has no user network, the overlay returns. A completed flow opens the connected
            // page, with temporary USB turned into a Wi-Fi run; an exited flow goes home; a flow
            // still at AwcConn or AwcConnBle reruns setup from the current state. Any other
            // CurrentState does nothing.
            DisplayReconnectErrorOverlay = false;

            if (await GetConnectedSsidAgain() == false) // we're still not reconnected
            {
                DisplayReconnectErrorOverlay = true;
            }
            else if (_oobeSetupHelper.CurrentState == OobeProgressStates.AwcCmplt)
            {
                // Set the proper flow type, but always go to AP selector
                if (_oobeSetupHelper.ConnectionTypeSelected == ConnectionType.TempUsb)
                {
                    if(_oobeSetupHelper.PrinterConnection != PrinterConnectionType.UsbToWifi)
                    {
                        _oobeSetupHelper.PrinterConnection = PrinterConnectionType.UsbSetupOfWireless;
                    }
                    _oobeSetupHelper.ConnectionTypeSelected = ConnectionType.Wifi;
                }
                else // Backup BLE/Full AWC
                {
                    _oobeSetupHelper.PrinterConnection = PrinterConnectionType.BeaconingAwc;
                }

                await AsyncUiContext.Default.ExecuteOnUiThread(() =>
                {
                    _oobeArgs.OobeSetupHelper = _oobeSetupHelper;

                    _oobeSetupHelper.GoToPage(PageId.OobePrinterConnected, _oobeArgs);
                });
            }
            else if (_exitFlow)
            {
                await AsyncUiContext.Default.ExecuteOnUiThread(() =>
                {
                    _oobeSetupHelper.GoHome(_oobeArgs);
                });
            }
            else if (_oobeSetupHelper.CurrentState == OobeProgressStates.AwcConn 
                    || _oobeSetupHelper.CurrentState == OobeProgressStates.AwcConnBle)
            {
                await this.StartSetupProcess();
            }
        }

        public void TryEthernetHandler()
        {
            // Same routing as ContinueAfterFailingHandler, but it closes the ethernet suggestion
            // instead of the second error.
            ShowTryEthernetError = false;
            _oobeArgs.OobeSetupHelper = _oobeSetupHelper;

            // Route the E2E Printers
            if (IsE2EPrinter)
            {
                _oobeSetupHelper.GoToPage(IXVEVO.ExtensionViewModels.CommonUi.PageId.OobeForceUsbToNetwork, _oobeArgs);
            }
            //  Route the Flex Printers
            else if (IsFlexPrinterWithOffer)
            {
                _oobeSetupHelper.GoToPage(IXVEVO.ExtensionViewModels.CommonUi.PageId.OobeFlexUsbToNetwork, _oobeArgs);
            }
            else
            {
                _oobeSetupHelper.GoToPage(PageId.OobeChooseConnection, _oobeArgs);
            }
        }
        
        public async Task CheckUpdateHandler()
        {
            // On the UI thread, opens the OobeStartOws page with the launch marked as coming from
            // an E2E USB-to-Wi-Fi failure and with the printer-setup onboarding type.
            await AsyncUiContext.Default.ExecuteOnUiThread(() =>
            {
                _oobeArgs.OobeSetupHelper = _oobeSetupHelper;
                _oobeArgs.LaunchFrom = OobeLaunchFrom.UsbToWifiE2EFail.ToString();
                _oobeArgs.onBoardingType = OwsSetupOnboardingType.printerSetup;
                _oobeSetupHelper.GoToPage(PageId.OobeStartOws, _oobeArgs);
            });
        }
    }
}
