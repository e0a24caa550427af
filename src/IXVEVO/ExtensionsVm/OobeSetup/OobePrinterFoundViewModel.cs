/*
 * Drives the page that confirms a found printer before setup moves on to network selection.
 * FirstTimeInit must run before Initialize or any handler, because it stores the setup helper they
 * all use. Initialize sets up the title bar and, reading the helper's state before replacing it
 * with printer-chosen, decides whether to show the found title and the change-printer option. Next
 * goes to the printer network page. Change printer returns to the beacon list if several printers
 * were seen; otherwise it clears the helper's printer selection and restarts setup at the
 * initialize page.
 */
using IXVEVO.ExtensionsVm.OobeSetup.Abstractions;
using IXVEVO.Jarvis.DeviceSvcs;
using IXVEVO.Jarvis.Logger;
using IXVEVO.Jarvis.SysUtils;
using HPResourceInstance.Abstractions;
using IXVEVO.ExtensionViewModels.CommonUi;
using System;

namespace IXVEVO.ExtensionsVm.OobeSetup
{
    public class OobePrinterFoundViewModel : CancelPageViewModel
    {
        #region Private Members

        readonly IDeviceManager _deviceManager;

        IResourceInstance _resourceInstance;

        bool _waitingForData;

        private IOobeSetupHelper _oobeSetupHelper;

        private ILogHelper _logger;

        private OobeExtCommandEventArgs _oobeArgs;

        private string _printerModelName;

        private bool _showChangePrinter;

        private bool _hideFoundTitle;

        #endregion

        #region Initializers

        /// <summary>
        /// Rejects a null logger or device manager. The helper and resource instance are set later
        /// in FirstTimeInit.
        /// </summary>
        public OobePrinterFoundViewModel(IDeviceManager deviceManager, ILogHelper logger) : base(PageId.OobePrinterFound)
        {
            if (logger == null)
                throw new ArgumentNullException("logger");
            if (deviceManager == null)
                throw new ArgumentNullException("deviceManager");


            _deviceManager = deviceManager;
            _logger = logger;
            ShowCancelConfirmation = false;
        }


        #endregion

        #region Public Members

        public bool WaitingForData
        {
            get { return _waitingForData; }
            set { SetProperty(ref _waitingForData, value); }
        }

        public DeviceDataContract CurrentDevice { get; set; }

        public string PrinterModelName
        {
            // The getter copies the helper's display name into the field on every read, so a value
            // given to the setter lasts only until the next read.
            get { return _printerModelName = _oobeSetupHelper.NetworkPrinterDisplayName; }
            set { SetProperty(ref _printerModelName, value); }
        }

        public bool ShowChangePrinter
        {
            get { return _showChangePrinter; }
            set { SetProperty(ref _showChangePrinter, value); }
        }

        public bool HideFoundTitle
        {
            get { return _hideFoundTitle; }
            set { SetProperty(ref _hideFoundTitle, value); }
        }

        public void FirstTimeInit(OobeExtCommandEventArgs oobeArgs)
        {
            if (oobeArgs == null)
                throw new ArgumentNullException("oobeArgs");
            _oobeArgs = oobeArgs;
            _oobeSetupHelper = oobeArgs.OobeSetupHelper;
            if (_oobeSetupHelper == null)
                throw new ArgumentNullException("_oobeSetupHelper");

            ExtensionEventArgs = _oobeArgs;
            HelperObject = _oobeSetupHelper;
            _resourceInstance = ResourceModule.GetRegisteredInstance(ResourceModuleId.OobeSetup);
            _oobeSetupHelper.CanCreateOwsSession = _oobeArgs.CanCreateOwsSession;
        }

        public void Initialize()
        {
            _logger?.LogEnter();
            HideFoundTitle = false;
            ShowChangePrinter = false;
            _oobeSetupHelper.ShellTitleBar.SetTitleBarElements(null, PageId.OobeInitialize);
            _oobeSetupHelper.ShellTitleBar.SetCancelEventhandlerAction(CancelButtonHandler);
            _oobeSetupHelper.ShellTitleBar.HideNavigation(true); // Cancel only option
            _oobeSetupHelper.ShellTitleBar.HideSwBackButton();
            // The state must be read before it is overwritten below. Arriving from the picker
            // hides both the found title and the change option; any other prior state shows the
            // change option.
            if (_oobeSetupHelper.CurrentState == OobeProgressStates.BeacFromPicker)
            {
                HideFoundTitle = true;
                ShowChangePrinter = false;
            }
            else
            {
                ShowChangePrinter = true;
            }
            _oobeSetupHelper.CurrentState = OobeProgressStates.PrnChosen;
            _logger?.LogExit();
        }

        /// <summary>
        /// Unlike the connected page, this handler subscribes to no cancel event; it only refreshes
        /// the status and shows the confirmation.
        /// </summary>
        public async void CancelButtonHandler()
        {
            await UpdateAssociatedStatus();
            ShowCancelConfirmation = true;
        }

        public void NextButtonHandler()
        {
            if (!_oobeSetupHelper.ExitOobeSetup)
            {
                _oobeSetupHelper.GoToPage(PageId.OobePrinterNetwork, _oobeArgs);
            }
        }

        public void ChangePrinterButtonHandler()
        {
            if (!_oobeSetupHelper.ExitOobeSetup)
            {
                // Detects an earlier multiple-beacon state by looking for the enum's name as text
                // in the cumulative state string.
                if (_oobeSetupHelper.CumulativeStateString.ToString().Contains(OobeProgressStates.BeacMultiple.ToString()))
                    _oobeSetupHelper.GoToPage(PageId.OobeSelectBeaconingPrinter, _oobeArgs);
                else
                {
                    // Clears every printer and connection choice on the helper so that the
                    // initialize page starts from nothing.
                    _oobeSetupHelper.CurrentState = OobeProgressStates.BeacPrnNotListed;
                    _oobeSetupHelper.NetworkPrinterDisplayName = String.Empty;
                    _oobeSetupHelper.PrinterInfo = null;
                    _oobeSetupHelper.CurrentDevice = null;
                    _oobeSetupHelper.DiscoveredPrinterInfo = null;
                    _oobeSetupHelper.ConnectionTypeSelected = ConnectionType.Unknown;
                    _oobeSetupHelper.PrinterConnection = PrinterConnectionType.Unknown;
                    _oobeSetupHelper.GoToPage(PageId.OobeInitialize, _oobeArgs);
                }
            }
        }

        #endregion
    }
}
