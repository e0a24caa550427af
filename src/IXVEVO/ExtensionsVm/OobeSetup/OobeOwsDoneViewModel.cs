/*
 * Drives the setup page shown once the online web setup step ends, and decides where the setup
 * flow goes next. FirstTimeInit must run first: it stores the event args and the shared setup
 * helper, loads localized resources and captures or creates the share-target command. Initialize
 * then reads the helper's CurrentState to pick the header text and whether congrats are due, moves
 * some states forward, and runs smart driver setup for completion, failure and cancel states.
 * NextButtonHandler uses CurrentState, ShowCongrats and the PostOwsActivities flags to go to the
 * invite, manual install, congrats or home page.
 */
using System;
using System.Threading.Tasks;
using IXVEVO.ExtensionsVm.OobeSetup.Abstractions;
using IXVEVO.ExtensionViewModels.CommonUi;
using IXVEVO.Jarvis.DeviceSvcs;
using IXVEVO.Jarvis.Discovery;
using IXVEVO.OwsCommunication;
using IXVEVO.Jarvis.Logger;
using HPResourceInstance.Abstractions;
using IXVEVO.Jarvis.Storage;
using System.Collections.Generic;

namespace IXVEVO.ExtensionsVm.OobeSetup
{
    /// <summary>
    /// Ows Done view model
    /// </summary>
    public class OobeOwsDoneViewModel : CancelPageViewModel
    {
        private readonly IDeviceManager _deviceManager;
        /// <summary>
        /// Filled in FirstTimeInit and used by Initialize for every localized header and title
        /// string.
        /// </summary>
        private IResourceInstance _resourceInstance;
        private bool _waitingForData;
        private string _headerText;
        /// <summary>
        /// Null until FirstTimeInit runs, yet PrinterModelName, NextButtonHandler, Initialize and
        /// ShareTargetHandler all dereference it.
        /// </summary>
        private IOobeSetupHelper _oobeSetupHelper;
        private readonly ILogHelper _logger; 
        /// <summary>
        /// Passed to every navigation call so the next page receives the same setup context.
        /// </summary>
        private OobeExtCommandEventArgs _oobeArgs;
        private string _printerModelName;
        private IAppSettings _appSettings;

        /// <summary>
        /// Initializes a new instance of the <see cref="OobeOwsDoneViewModel"/> class.
        /// </summary>
        /// <param name="deviceManager">Device Manager</param>
        /// <param name="appSettings">App settings</param>
        /// <param name="logger">Logger</param>
        public OobeOwsDoneViewModel(IDeviceManager deviceManager, IAppSettings appSettings, ILogHelper logger) : base(PageId.OobeOwsDone)
        {
            // Set before the argument checks; Initialize turns it off while it works and back on
            // when it finishes.
            WaitingForData = true;
            if (logger == null)
            {
                throw new ArgumentNullException("logger");
            }

            if (deviceManager == null)
            {
                throw new ArgumentNullException("deviceManager");
            }

            if (appSettings == null)
            {
                throw new ArgumentNullException(nameof(appSettings));
            }

            _deviceManager = deviceManager;
            _logger = logger;
            _appSettings = appSettings;
        }

        /// <summary>
        /// Model name of printer
        /// </summary>
        public string PrinterModelName
        {
            get
            {
                // Priority is discovered printer info, then the current device, then the network
                // display name; each read overwrites the backing field, so a value given to the
                // setter lasts only until the next get.
                if (_oobeSetupHelper.DiscoveredPrinterInfo != null)
                {
                    _printerModelName = _oobeSetupHelper.DiscoveredPrinterInfo.ModelName;
                }
                else if (_oobeSetupHelper.CurrentDevice != null)
                {
                    _printerModelName = _oobeSetupHelper.CurrentDevice.ModelName;
                }
                else
                {
                    _printerModelName = _oobeSetupHelper.NetworkPrinterDisplayName;
                }

                return _printerModelName;
            }

            set
            {
                SetProperty(ref _printerModelName, value);
            }
        }

        /// <summary>
        /// Show congrats icon and text
        /// </summary>
        public bool ShowCongrats { get; set; }

        /// <summary>
        /// Waiting For Data Transmission From Ows
        /// </summary>
        public bool WaitingForData
        {
            get { return _waitingForData; }
            set { SetProperty(ref _waitingForData, value); }
        }

        /// <summary>
        ///  Heading Text
        /// </summary>
        public string HeaderText
        {
            get { return _headerText; }
            set { SetProperty(ref _headerText, value); }
        }

        /// <summary>
        /// Next
        /// </summary>
        public async void NextButtonHandler()
        {
            // Being async void, callers cannot await this or catch its exceptions.
            _logger.LogEnter($"OwsDoneViewModel NextButtonHandler with {_oobeSetupHelper.CurrentState} & ShowCongrats={ShowCongrats}");
            // should not goto next screen if button pressed while the OOBE setup is being exited
            if (_oobeSetupHelper.ExitOobeSetup)
            {
                _logger.LogExit($"OwsDoneViewModel NextButtonHandler with {_oobeSetupHelper.CurrentState}");
                return;
            }
            // USB forces the congrats branch below, so the invite page is never offered on that
            // path.
            if (_oobeSetupHelper.ConnectionTypeSelected == ConnectionType.Usb)
            {
                // USB flow , inividual verbs has to be done .
                _logger.LogInfo(LogLevel.Info, $"OwsDoneViewModel USB so skip Invite");
                ShowCongrats = true;
            }
            else if (!ShowCongrats && _oobeSetupHelper.CurrentState != OobeProgressStates.Home)
            {
                // Goto invite page when state is not Home

                // Check invite page has to be invoked.
                bool skipInvitePage = false;
                // A null or empty activity map leaves skipInvitePage false, so the invite page is
                // shown. Otherwise the page is skipped when SkipInvitePrint is set or the key is
                // absent, and else the stored bool decides. Example: {printFromOtherDevices:
                // false} with SkipInvitePrint false gives skipInvitePage false, so the invite page
                // opens.
                if (_oobeSetupHelper.PostOwsActivities != null && _oobeSetupHelper.PostOwsActivities.Count > 0)
                {
                    if (!_oobeSetupHelper.SkipInvitePrint &&
                        _oobeSetupHelper.PostOwsActivities.ContainsKey(OwsActivities.printFromOtherDevices.ToString()))
                    {
                        skipInvitePage = _oobeSetupHelper.PostOwsActivities[OwsActivities.printFromOtherDevices.ToString()];
                    }
                    else
                    {
                        skipInvitePage = true;
                    }
                }
                if (!skipInvitePage)
                {
                    // The state is changed before navigating so that Initialize, on return to this
                    // page, sees Invite and sets ShowCongrats.
                    _oobeSetupHelper.CurrentState = OobeProgressStates.Invite;
                    ShareTargetHandler(this);
                    //reset the invite activity since user has seen the invite screen.
                    if (_oobeSetupHelper.PostOwsActivities != null &&
                        _oobeSetupHelper.PostOwsActivities.ContainsKey(OwsActivities.printFromOtherDevices
                            .ToString()))
                    {
                        // Dropping the entry records that the invite was seen, so the next check
                        // no longer finds this key.
                        _oobeSetupHelper.PostOwsActivities.Remove(OwsActivities.printFromOtherDevices.ToString());
                    }
                }
            }

            // After an invite navigation ShowCongrats is still false and the state is Invite, so
            // neither branch below runs and the method only logs.
            if (ShowCongrats)
            {
                if (!_oobeSetupHelper.IsDeviceInstalled)
                {
                    // The install flag is read again after the save because this call can change
                    // it.
                    await _oobeSetupHelper.CheckAssociatednessSaveDevice();
                }

                if (!_oobeSetupHelper.IsDeviceInstalled)
                {
                    // Reached only when the device is still not installed after the save attempt.
                    _oobeSetupHelper.GoToPage(PageId.OobeManualInstall, _oobeArgs);
                }
                else
                {
                    // Same rule as the invite check, keyed on firstPrint: null or empty map shows
                    // congrats; SkipInvitePrint or a missing key skips; otherwise the stored bool
                    // decides. When skipped, no navigation happens here.
                    bool skipWWP = false;
                    if (_oobeSetupHelper.PostOwsActivities != null && _oobeSetupHelper.PostOwsActivities.Count > 0)
                    {
                        if (!_oobeSetupHelper.SkipInvitePrint &&
                            _oobeSetupHelper.PostOwsActivities.ContainsKey(OwsActivities.firstPrint.ToString()))
                        {
                            skipWWP = _oobeSetupHelper.PostOwsActivities[OwsActivities.firstPrint.ToString()];
                        }
                        else
                        {
                            skipWWP = true;
                        }
                    }
                    if (!skipWWP)
                    {
                        _oobeSetupHelper.GoToPage(PageId.OobeCongrats, _oobeArgs);
                        //reset the wwp activity since user has seen the congrats screen.
                        if (_oobeSetupHelper.PostOwsActivities != null &&
                            _oobeSetupHelper.PostOwsActivities.ContainsKey(OwsActivities.firstPrint.ToString()))
                        {
                            _oobeSetupHelper.PostOwsActivities.Remove(OwsActivities.firstPrint.ToString());
                        }
                    }
                }
            }
            else if (_oobeSetupHelper.CurrentState == OobeProgressStates.Home)
            {
                // Returns early, so the exit log below is written only on the other paths.
                _oobeSetupHelper.GoHome(_oobeArgs);
                return;
            }
            _logger.LogExit($"OwsDoneViewModel NextButtonHandler with {_oobeSetupHelper.CurrentState}");
        }

        /// <summary>
        /// Called when the view is created (from xaml)
        /// </summary>
        /// <param name="oobeArgs">Oobe Event args</param>
        public void FirstTimeInit(OobeExtCommandEventArgs oobeArgs)
        {
            if (oobeArgs == null)
            {
                throw new ArgumentNullException("oobeArgs");
            }

            // The args are stored before the helper check, so a throw on a null helper still
            // leaves them set.
            _oobeArgs = oobeArgs;
            _oobeSetupHelper = oobeArgs.OobeSetupHelper;
            if (_oobeSetupHelper == null)
            {
                throw new ArgumentNullException("_oobeSetupHelper");
            }

            // Hands the helper and args to inherited properties.
            HelperObject = _oobeSetupHelper;
            ExtensionEventArgs = _oobeArgs;

            _resourceInstance = HPResourceInstance.Abstractions.ResourceModule.GetRegisteredInstance(HPResourceInstance.Abstractions.ResourceModuleId.OobeSetup);

            // Copies the session permission from the args onto the shared helper.
            _oobeSetupHelper.CanCreateOwsSession = _oobeArgs.CanCreateOwsSession;

            //Capture share target command
            List<IExtensionCommand> commands = _oobeArgs.Commands;
            if (commands != null)
            {
                // The first ShareTarget command wins; if the list has none, ShareTargetCmd keeps
                // whatever value it already had.
                foreach (var command in commands)
                {
                    if (command != null && command.KeyName == @"ShareTarget")
                    {
                        _oobeSetupHelper.ShareTargetCmd = command;
                        return;
                    }
                }
            }
            else
            {
                // coming from UserOnboarding
                _logger?.LogInfo(LogLevel.Info, $"coming from UserOnb create dummy commands");
                // With no command list, a local command is built that targets the invite page, so
                // ShareTargetHandler can still navigate there.
                _oobeSetupHelper.ShareTargetCmd = new IXVEVO.ExtensionsVm.ExtensionBase.GenericCommand(@"ShareTarget", new Dictionary<string, string>())
                {
                    AnalyticsLabel = @"/ShareTarget/ShareTarget",
                    CommandPageType = PageId.OobeInvite
                };
            }
        }

        /// <summary>
        /// Initializes the Ows Complete screen
        /// </summary>
        /// <returns>Task</returns>
        public async Task Initialize()
        {
            _logger?.LogEnter();

            // Starts with no title and hides navigation and the software back button; the Invite
            // branch below sets a localized title instead.
            _oobeSetupHelper.ShellTitleBar.SetTitleBarElements(null, PageId.OobeInitialize, false, false, null, false);
            _oobeSetupHelper.ShellTitleBar.HideNavigation(true);
            _oobeSetupHelper.ShellTitleBar.HideSwBackButton(true);

            // Resets page flags each time the page initializes, so values from an earlier visit do
            // not carry over.
            ShowCancelConfirmation = false;
            ShowCongrats = false;
            WaitingForData = false;

            // Localize Text
            if (_oobeSetupHelper.CurrentState == OobeProgressStates.StartOws)
            {
                // A device already picked gives an empty header; otherwise the invite-style
                // completion text is used.
                if (_oobeSetupHelper.IsDevicePicked)
                {
                    HeaderText = string.Empty;
                }
                else
                {
                    HeaderText = _resourceInstance.GetString("SetupCompleteInvite/Text");
                }
            }
            else if(_oobeSetupHelper.CurrentState == OobeProgressStates.Invite)
            {
                HeaderText = _resourceInstance.GetString("SetupComplete/Text");
            }

            if (_oobeSetupHelper.CurrentState == OobeProgressStates.StartOws)
            {
                _logger?.LogInfo(LogLevel.Info, $"CurrentState is StartOws");
                // Moving StartOws to OwsCmplt makes the smart driver block below run for this
                // visit.
                _oobeSetupHelper.CurrentState = OobeProgressStates.OwsCmplt;
                await _oobeSetupHelper.SaveRecentSelectedItem();

            }
            else if(_oobeSetupHelper.CurrentState == OobeProgressStates.Invite)
            {
                //WOW_PRINT json with share target
                //Set title bar as per localization
                _oobeSetupHelper.ShellTitleBar.SetTitleBarElements(_resourceInstance.GetString("OobeSetup"), PageId.OobeInitialize, false, false, null, false);
                // Coming back from the invite page means the next button should go on to install
                // or congrats.
                ShowCongrats = true;
            }
            else if(_oobeSetupHelper.CurrentState == OobeProgressStates.WowPrint)
            {
                //WOW_PRINT json without share target
                _oobeSetupHelper.CurrentState = OobeProgressStates.Home;
            }
            else if (_oobeSetupHelper.CurrentState == OobeProgressStates.Congrats)
            {
                // Turning Congrats back into OwsCmplt also sends this visit through smart driver
                // setup.
                _oobeSetupHelper.CurrentState = OobeProgressStates.OwsCmplt;
            }
            else if (_oobeSetupHelper.CurrentState == OobeProgressStates.ManualInstall ||
                     _oobeSetupHelper.CurrentState == OobeProgressStates.DevAdded ||
                     _oobeSetupHelper.CurrentState == OobeProgressStates.DevInstalled)
            {
                // These states mean install work has already begun, so the next button takes the
                // congrats/install path.
                ShowCongrats = true;
            }
            _logger?.LogInfo(LogLevel.Info, $"OwsDoneViewModel Initialize with CurrentState:{_oobeSetupHelper.CurrentState}");

            // Setup smart driver if ows is success or failure according to Jarvis sync.
            if (_oobeSetupHelper.CurrentState == OobeProgressStates.OwsCmplt ||
                _oobeSetupHelper.CurrentState == OobeProgressStates.OwsFail ||
                _oobeSetupHelper.CurrentState == OobeProgressStates.OwsCmplt2n ||
                _oobeSetupHelper.CurrentState == OobeProgressStates.OwsCmpltUsb ||
                _oobeSetupHelper.CurrentState == OobeProgressStates.OwsCancel)
            {
                // Runs only for the five completion, failure and cancel states listed above, after
                // any state change made earlier in this method.
                await _oobeSetupHelper.SetupSmartDriver();
            }

            WaitingForData = true;
            // Marks the step as done on the shared helper once initialization completes.
            _oobeSetupHelper.IsOwsDone = true;
            _logger?.LogExit();
        }

        /// <summary>
        /// OOBE cancel confirmation yes handler
        /// </summary>
        public async void CancelButtonHandler()
        {
            // The associated status is refreshed before the confirmation is shown; being async
            // void, callers cannot await it.
            await UpdateAssociatedStatus();
            ShowCancelConfirmation = true;
        }

        private void ShareTargetHandler(object obj)
        {
            // Without a share-target command the flow goes straight home.
            if (_oobeSetupHelper.ShareTargetCmd != null)
            {
                // Flags the args so the target page knows it was opened from the setup flow.
                _oobeArgs.InviteLaunchFromOobe = true;
                _oobeSetupHelper.GoToPage(_oobeSetupHelper.ShareTargetCmd.CommandPageType, _oobeArgs);
            }
            else
            {
                _oobeSetupHelper.GoHome(_oobeArgs);
            }
        }
    }
}
