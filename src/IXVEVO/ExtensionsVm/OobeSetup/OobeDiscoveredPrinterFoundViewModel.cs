using IXVEVO.ExtensionsVm.OobeSetup.Abstractions;
using IXVEVO.ExtensionViewModels.CommonUi;
using IXVEVO.Jarvis.DeviceSvcs;
using IXVEVO.Jarvis.Logger;

namespace IXVEVO.ExtensionsVm.OobeSetup
{
    /// <summary>
    /// Viewmodel for the page of the printer a search found on the network or over USB: the one
    /// printer found (or chosen) goes on to its connection; several go to the list to choose from;
    /// none sends the user to choose how to connect.
    /// </summary>
    public class OobeDiscoveredPrinterFoundViewModel : OobeSetupPageViewModel
    {
        private string _printerModelName;
        private string _headerText;
        private bool _noPrinterFound;

        public OobeDiscoveredPrinterFoundViewModel(IDeviceManager deviceManager, ILogHelper logger) : base(PageId.OobeDiscoveredPrinterFound, deviceManager, logger)
        {
        }

        public string PrinterModelName
        {
            get { return _printerModelName; }
            set { SetProperty(ref _printerModelName, value); }
        }

        public string HeaderText
        {
            get { return _headerText; }
            set { SetProperty(ref _headerText, value); }
        }

        public bool NoPrinterFound
        {
            get { return _noPrinterFound; }
            set { SetProperty(ref _noPrinterFound, value); }
        }

        public override void FirstTimeInit(OobeExtCommandEventArgs oobeArgs)
        {
            base.FirstTimeInit(oobeArgs);
            _oobeSetupHelper.CanCreateOwsSession = _oobeArgs.CanCreateOwsSession;
        }

        public void Initialize()
        {
            ShowTitleBar();

            var found = _oobeSetupHelper.DiscoveredPrinters;
            if (_oobeSetupHelper.DiscoveredPrinterInfo == null && found.Count == 1)
            {
                _oobeSetupHelper.CurrentDevice = found[0];
                _oobeSetupHelper.DiscoveredPrinterInfo = found[0];
                _oobeSetupHelper.PrinterIpAddress = found[0].IpAddress;
            }
            else if (_oobeSetupHelper.DiscoveredPrinterInfo == null && found.Count > 1)
            {
                _oobeSetupHelper.GoToPage(PageId.OobeSelectDiscoveredPrinter, _oobeArgs);
                return;
            }

            var printer = _oobeSetupHelper.DiscoveredPrinterInfo ?? _oobeSetupHelper.CurrentDevice;
            NoPrinterFound = printer == null;
            PrinterModelName = printer?.ModelName ?? string.Empty;
            HeaderText = _resourceInstance.GetString(NoPrinterFound ? "NoPrinterFound/Text" : "FindPrinterDone/Text");
            _oobeSetupHelper.CurrentState = NoPrinterFound ? OobeProgressStates.DiscPrnNotListed : OobeProgressStates.DiscPrnChosen;
        }

        /// <summary>
        /// The printer found goes on to its connection; with none, the user chooses how to
        /// connect it.
        /// </summary>
        public void NextButtonHandler()
        {
            if (!_oobeSetupHelper.ExitOobeSetup)
            {
                _oobeSetupHelper.GoToPage(NoPrinterFound ? PageId.OobeChooseConnection : PageId.OobePrinterConnected, _oobeArgs);
            }
        }
    }
}
