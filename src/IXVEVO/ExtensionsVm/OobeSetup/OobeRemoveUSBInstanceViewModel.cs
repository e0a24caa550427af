/*
 * Drives the setup page that asks the user to remove the old USB print queue for the previous
 * device before continuing. FirstTimeInit must run before Initialize, because Initialize reads the
 * setup helper and resource instance that FirstTimeInit stores. Initialize fills the bound
 * instruction texts from the previous device and wires the title bar's cancel action to
 * CancelButtonHandler. NextButtonHandler checks the USB connection and the installed print queues.
 * It then either swaps the previous device for the current one and advances, or shows the failure
 * dialog with text built by IsUSBInstanceRemoved.
 */
using System;
using System.Threading.Tasks;
using IXVEVO.ExtensionsVm.OobeSetup.Abstractions;
using IXVEVO.Jarvis.Auth;
using IXVEVO.Jarvis.DevSettings;
using IXVEVO.Jarvis.DeviceSvcs;
using IXVEVO.Jarvis.Discovery;
using IXVEVO.Jarvis.Logger;
using HPResourceInstance.Abstractions;
using MacPSDrBindingLib;
using Foundation;

namespace IXVEVO.ExtensionsVm.OobeSetup
{
    public class OobeRemoveUSBInstanceViewModel : CancelPageViewModel
    {
        private readonly IDeviceManager _deviceManager;
        private IResourceInstance _resourceInstance;
        private IOobeSetupHelper _oobeSetupHelper;
        private ILogHelper _logger;
        private OobeExtCommandEventArgs _oobeArgs;
        private string _printerDisplayName;
        private string _locateUSBPrinterDetailsText;
        private string _locateUSBPrinterDetailsNoteText;
        private bool _wasOpenSettingsLaunched;
        private string _removeUSBInstancesErrorText;
        private bool _showRemoveUSBInstanceFailedDialog;
        private string _selectUSBPrinter;

        /// <summary>
        /// Returns true only when no installed queue name contains PrinterDisplayName. As a side
        /// effect it sets RemoveUSBInstancesErrorText for whatever remains, and leaves it unchanged
        /// when nothing remains. Example: with queues "Office" and "Office Fax" and display name
        /// "Office", both checks are true, the text is formatted with "Office&amp;Office Fax", and
        /// the method returns false.
        /// </summary>
        private bool IsUSBInstanceRemoved()
        {
            string FaxQueueName = "";
            bool IsFaxInstalled1 = IsFaxInstalled(PrinterDisplayName, ref FaxQueueName);
            bool IsPrinterInstalled1 = IsPrinterInstalled(PrinterDisplayName);

            if (IsFaxInstalled1 && IsPrinterInstalled1)
                RemoveUSBInstancesErrorText = String.Format(_resourceInstance.GetString("DeleteUSBFaxInstancesErrorText"), PrinterDisplayName + "&" + FaxQueueName);
            else if(IsFaxInstalled1)
                RemoveUSBInstancesErrorText = String.Format(_resourceInstance.GetString("DeleteUSBFInstancesErrorText"), FaxQueueName);
            else if(IsPrinterInstalled1)
                RemoveUSBInstancesErrorText = String.Format(_resourceInstance.GetString("DeleteUSBInstancesErrorText"), PrinterDisplayName);

            return !(IsFaxInstalled1 || IsPrinterInstalled1);
        }
        /// <summary>
        /// Finds the first installed queue whose name contains DeviceName (case-sensitive) and also
        /// contains "fax" in any case. That name is written to FaxQueueName, which is left
        /// untouched when nothing matches.
        /// </summary>
        private bool IsFaxInstalled(string DeviceName, ref string FaxQueueName)
        {
            PrintQueueManager iQM = new PrintQueueManager();
            // Each call builds a new PrintQueueManager and reads the queue list, so the result
            // reflects the queues present at the time of the click.
            NSArray NSArrayQueues = (NSArray)iQM.InstalledPrintQueues.Object;
            string NSQueue;

            bool IsFaxInstalled = false; ;
            for (nuint i = 0; i < NSArrayQueues.Count; i++)
            {
                NSQueue = NSString.FromHandle(NSArrayQueues.ValueAt(i));
                if (NSQueue.Contains(DeviceName))
                {
                    if (NSQueue.IndexOf("fax", StringComparison.OrdinalIgnoreCase) >= 0)
                    {
                        IsFaxInstalled = true;
                        FaxQueueName = NSQueue;
                        break;
                    }
                }
            }

            return IsFaxInstalled;
        }
        /// <summary>
        /// True if any installed queue name contains DeviceName, with no check on whether that
        /// queue is a fax queue.
        /// </summary>
        private bool IsPrinterInstalled(string DeviceName)
        {
            PrintQueueManager iQM = new PrintQueueManager();
            NSArray NSArrayQueues = (NSArray)iQM.InstalledPrintQueues.Object;
            string NSQueue;

            bool IsPrinterInstalled = false; ;
            for (nuint i = 0; i < NSArrayQueues.Count; i++)
            {
                NSQueue = NSString.FromHandle(NSArrayQueues.ValueAt(i));
                if (NSQueue.Contains(DeviceName))
                {
                    IsPrinterInstalled = true;
                    break;
                }
            }

            return IsPrinterInstalled;
        }

        /// <summary>
        /// Both dependencies are required, and logger is checked first, so if both are null the
        /// exception names logger.
        /// </summary>
        public OobeRemoveUSBInstanceViewModel(IDeviceManager deviceManager, ILogHelper logger) : base(IXVEVO.ExtensionViewModels.CommonUi.PageId.OobeRemoveUsbInstance)
        {
            if (logger == null)
            {
                throw new ArgumentNullException("logger");
            }
            if (deviceManager == null)
            {
                throw new ArgumentNullException("deviceManager");
            }

            _deviceManager = deviceManager;
            _logger = logger;
        }

        /// <summary>
        /// Hides navigation and the software back button, so the page is driven by the next and
        /// cancel handlers.
        /// </summary>
        public async Task Initialize()
        {
            // Set up the header panel
            _oobeSetupHelper.ShellTitleBar.SetTitleBarElements(null, IXVEVO.ExtensionViewModels.CommonUi.PageId.OobeInitialize,
                                                                false, false, null, false);
            _oobeSetupHelper.ShellTitleBar.SetCancelEventhandlerAction(CancelButtonHandler);   // Hooking up Extension's button to the shell
            _oobeSetupHelper.ShellTitleBar.HideNavigation(true);        // We don't need to see the next button from here on
            _oobeSetupHelper.ShellTitleBar.HideSwBackButton(true);
            if (_oobeSetupHelper.PreviousDevice != null)
            {
                await Task.Delay(0);
                // Step 1 - Tell user to remove USB cable
                string PrinterDeviceName = "";
                // Toner devices are named by ModelName and others by ModelSeriesName. If the
                // chosen field is empty, the name stays empty and ProductType becomes " ()".
                if (_oobeSetupHelper.PreviousDevice.IsTonerDevice)
                {
                    if (!string.IsNullOrEmpty(_oobeSetupHelper.PreviousDevice.ModelName))
                        PrinterDeviceName = _oobeSetupHelper.PreviousDevice.ModelName;
                }
                else
                {
                    if (!string.IsNullOrEmpty(_oobeSetupHelper.PreviousDevice.ModelSeriesName))
                        PrinterDeviceName = _oobeSetupHelper.PreviousDevice.ModelSeriesName;
                }

                string ProductType = " (" + PrinterDeviceName + ")";
                // A null or empty USB location is replaced by a fixed placeholder, otherwise it is
                // wrapped in parentheses for the note text.
                string GetIPinKNOW = PrintCorePrinter.GetUsbLocation(_oobeSetupHelper.PreviousDevice.Discovery);

                if(string.IsNullOrEmpty(GetIPinKNOW))
                    GetIPinKNOW = "(Your Mac name)";
                else
                    GetIPinKNOW = "(" + GetIPinKNOW + ")";

                string TempPrinterDisplayName = _oobeSetupHelper.PreviousDevice.DisplayName;
                string text = _resourceInstance.GetString("RemoveUSBStep2_Mac");

                // PrinterDisplayName drives the queue matching in IsUSBInstanceRemoved. Example:
                // with DisplayName empty and ModelName "M404", it becomes " (M404)", and the step
                // text gets the same string. With DisplayName "Office", it stays "Office" while
                // the step text gets " (Office)".
                PrinterDisplayName = string.IsNullOrEmpty(TempPrinterDisplayName) ? ProductType : TempPrinterDisplayName;
                
                text = String.Format(text, string.IsNullOrEmpty(TempPrinterDisplayName) ? ProductType : " (" + TempPrinterDisplayName + ")");

                LocateUSBPrinterDetailsText = text;

                string LocateUSBPrinterDetailsNoteText = _resourceInstance.GetString("LocateUSBPrinterDetails2Note_Mac");
                LocateUSBPrinterDetailsNoteText = String.Format(LocateUSBPrinterDetailsNoteText, GetIPinKNOW);

                this.LocateUSBPrinterDetailsNoteText = LocateUSBPrinterDetailsNoteText;
            }

            // Always start with the cancel confirmation dialog hidden
            ShowCancelConfirmation = false;
            // Assigns the field directly, so this reset makes no SetProperty call.
            _wasOpenSettingsLaunched = false;
        }
        /// <summary>
        /// Must run before Initialize and the button handlers, which dereference _oobeSetupHelper
        /// and _resourceInstance without null checks.
        /// </summary>
        public void FirstTimeInit(OobeExtCommandEventArgs oobeArgs)
        {
            if (oobeArgs == null)
            {
                throw new ArgumentNullException("oobeArgs");
            }

            _oobeArgs = oobeArgs;
            _oobeSetupHelper = oobeArgs.OobeSetupHelper;
            if (_oobeSetupHelper == null)
            {
                throw new ArgumentNullException("_oobeSetupHelper");
            }
            ExtensionEventArgs = _oobeArgs;
            HelperObject = _oobeSetupHelper;            // Set the working copy of the data



            // Pick up the instance of the resources
            _resourceInstance = ResourceModule.GetRegisteredInstance(ResourceModuleId.OobeSetup);

            // Copies the session flag from the command args onto the shared helper.
            _oobeSetupHelper.CanCreateOwsSession = _oobeArgs.CanCreateOwsSession;
        }

        public string LocateUSBPrinterDetailsText
        {
            get
            {
                return _locateUSBPrinterDetailsText;
            }
            set
            {
                SetProperty(ref _locateUSBPrinterDetailsText, value);
            }
        }
        public string LocateUSBPrinterDetailsNoteText
        {
            get
            {
                return _locateUSBPrinterDetailsNoteText;
            }
            set
            {
                SetProperty(ref _locateUSBPrinterDetailsNoteText, value);
            }
        }
        public bool WasOpenSettingsLaunched
        {
            get
            {
                return _wasOpenSettingsLaunched;
            }
            set
            {
                SetProperty(ref _wasOpenSettingsLaunched, value);
            }
        }
        public string PrinterDisplayName
        {
            get
            {
                return _printerDisplayName;
            }
            set
            {
                SetProperty(ref _printerDisplayName, value);
            }
        }
        public string RemoveUSBInstancesErrorText
        {
            get
            {
                return _removeUSBInstancesErrorText;
            }
            set
            {
                SetProperty(ref _removeUSBInstancesErrorText, value);
            }
        }
        public bool ShowRemoveUsbInstanceFailedDialog
        {
            get
            {
                return _showRemoveUSBInstanceFailedDialog;
            }
            set
            {
                SetProperty(ref _showRemoveUSBInstanceFailedDialog, value);
            }
        }
        public string SelectUsbPrinter
        {
            get
            {
                return _selectUSBPrinter;
            }
            set
            {
                SetProperty(ref _selectUSBPrinter, value);
            }
        }

        /// <summary>
        /// Used as the title bar's cancel action; the confirmation appears only after
        /// UpdateAssociatedStatus completes, and as async void it cannot be awaited by its caller.
        /// </summary>
        public async void CancelButtonHandler()
        {
            await UpdateAssociatedStatus();
            ShowCancelConfirmation = true;
        }

        /// <summary>
        /// Does nothing once ExitOobeSetup is set. To succeed, no matching queue may remain and
        /// VerifyUsbConnection must return false.
        /// </summary>
        public async void NextButtonHandler()
        {
            if (!_oobeSetupHelper.ExitOobeSetup)
            {
                bool ValidUsbConnection = await _oobeSetupHelper.ConnectionHelper.VerifyUsbConnection(_oobeSetupHelper.PreviousDevice);

                if (IsUSBInstanceRemoved() && !ValidUsbConnection)
                {
                    ShowRemoveUsbInstanceFailedDialog = false;
                    // The device list is changed and saved only when it holds PreviousDevice;
                    // navigation to the connected page happens either way.
                    if (_deviceManager.AppUserDevices.Contains(_oobeSetupHelper.PreviousDevice))
                    {
                        // Replace the previous device with the new one and mark it as selected.
                        _deviceManager.AppUserDevices.Remove(_oobeSetupHelper.PreviousDevice);
                        _deviceManager.AppUserDevices.Add(_oobeSetupHelper.CurrentDevice);
                        _deviceManager.SelectedItem = _oobeSetupHelper.CurrentDevice;
                        // Write the results to the xml file.
                        await _deviceManager.SaveApplicationDevicesAsync();
                    }

                    _oobeSetupHelper.GoToPage(IXVEVO.ExtensionViewModels.CommonUi.PageId.OobePrinterConnected, _oobeArgs);
                }
                else
                {
                    // If a queue remains, IsUSBInstanceRemoved has already set the error text. If
                    // only the USB connection is still valid, the text keeps its previous value.
                    ShowRemoveUsbInstanceFailedDialog = true;
                }
            }
        }

        /// <summary>
        /// Sets WasOpenSettingsLaunched only after a five-second wait, not at the click.
        /// </summary>
        public async Task DeviceSettingsButtonHandler()
        {
            await Task.Delay(5 * 1000);
            WasOpenSettingsLaunched = true;
        }

        /// <summary>
        /// Hides the failure dialog without clearing the error text.
        /// </summary>
        public void RemoveUsbInstanceFailedDialogDismissHandler()
        {
            ShowRemoveUsbInstanceFailedDialog = false;
        }
    }
}
