/*
 * Backs the cancel overlay used by OOBE setup pages. It holds the confirmation and title state the
 * UI binds to. From the helper's current device it works out whether that device is associated or
 * still needs a manual install. It carries out the two ways out of the overlay: each sets the
 * helper's exit flags and state, records a button click with the app tracker when one exists, and
 * then navigates through the helper using the event args supplied by the derived page. The confirm
 * and manual-install handlers use HelperObject without a null check, so it must be set before
 * either runs.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using IXVEVO.AppTracking.Abstractions;
using IXVEVO.ExtensionViewModels.CommonUi;
using IXVEVO.ExtensionsVm.OobeSetup.Abstractions;
using IXVEVO.Jarvis.Logger;

namespace IXVEVO.ExtensionsVm.OobeSetup
{
    public class CancelPageViewModel : BindableBase
    {
        private bool _showCancelConfirmation;
        private bool _confirmCancel;
        private string _cancelTitleText;

        /// <summary>
        /// These three flags are static, so every instance of this class and of its subclasses
        /// reads and writes the same values.
        /// </summary>
        private static bool _isDeviceConnected;
        private static bool _isDeviceConnectedAndAssociated;
        private static bool _isManualInstallNeeded;
        /// <summary>
        /// Passed to every navigation call made through the helper, so the host receives the args
        /// the derived page stored.
        /// </summary>
        OobeExtCommandEventArgs _extensionEventArgs;
        private IOobeSetupHelper _helperObject;

        /// <summary>
        /// Set by the derived class to handle events coming in from the extension host
        /// </summary>
        public OobeExtCommandEventArgs ExtensionEventArgs 
        { 
            get => _extensionEventArgs;
            internal set => _extensionEventArgs = value;
        }

        public CancelPageViewModel(PageId pageId)
             : base(pageId, PageId.None)
        {
            _showCancelConfirmation = false;
            _confirmCancel = false;
            _cancelTitleText = String.Empty;
        }


        public string CancelTitleText 
        {
            get => _cancelTitleText;
            set => SetProperty(ref _cancelTitleText, value);
        }

        public bool ShowCancelConfirmation
        {
            get => _showCancelConfirmation;
            set => SetProperty(ref _showCancelConfirmation, value);
        }

        public bool ConfirmCancel
        {
            get => _confirmCancel;
            set => SetProperty(ref _confirmCancel, value);
        }

        public bool IsDeviceConnected
        {
            get => _isDeviceConnected;
            set
            {
                SetProperty(ref _isDeviceConnected, value);
                // Each change in connection state recomputes the associated and manual-install
                // flags from the helper's current device.
                UpdateCancelFlags();
            }
        }

        public bool IsDeviceConnectedAndAssociated
        {
            get 
            {
                // Reading recomputes first, so the value follows the helper's current device
                // rather than the last stored one. UpdateCancelFlags assigns through the setter,
                // not this getter, so the read does not recurse.
                UpdateCancelFlags();
                return _isDeviceConnectedAndAssociated;
            }
            set => SetProperty(ref _isDeviceConnectedAndAssociated, value);
        }

        public bool IsManualInstallNeeded
        {
            get
            {
                UpdateCancelFlags();
                return _isManualInstallNeeded;
            }
            set => SetProperty(ref _isManualInstallNeeded, value);
        }

        public IOobeSetupHelper HelperObject
        {
            get => _helperObject;
            set => SetProperty(ref _helperObject, value);
        }

        /// <summary>
        /// With a current device, the associated flag mirrors the device's IsAssociated. A manual
        /// install is needed only when the device is connected but not associated: connected true
        /// and IsAssociated false give true, while disconnected gives false. Without a helper or
        /// device, both flags are false.
        /// </summary>
        public void UpdateCancelFlags()
        {
            if(HelperObject != null &&
                HelperObject.CurrentDevice != null)
            {
                IsDeviceConnectedAndAssociated = HelperObject.CurrentDevice.IsAssociated;
                // This reads the static connection flag, which this method never changes, so it
                // must already be set through IsDeviceConnected.
                if(IsDeviceConnected)
                {
                    IsManualInstallNeeded = !HelperObject.CurrentDevice.IsAssociated;
                }
                else
                {
                    IsManualInstallNeeded = false;
                }
            }
            else
            {
                IsDeviceConnectedAndAssociated = false;
                IsManualInstallNeeded = false;
            }
        }

        public void HideCancelDialog()
        {
            ShowCancelConfirmation = false;
        }

        /// <summary>
        /// The exit flag and cancel state are set before the cancel event is raised, so listeners
        /// see the final state. The state records whether a device was selected when cancelling.
        /// The cast requires HelperObject to be the concrete OobeSetupHelper.
        /// </summary>
        public void CancelConfirmedHandler()
        {
            // Returning to home page here.  OobeSetupHelper handles clearing navigation stack
            HelperObject.ExitOobeSetup = true;
            if(HelperObject.CurrentDevice == null)
            {
                HelperObject.CurrentState = OobeProgressStates.CancelNoDevice;
            }
            else
            {
                HelperObject.CurrentState = OobeProgressStates.Cancel;
            }
            ShowCancelConfirmation = false;
            ((OobeSetupHelper)(HelperObject)).OnCancelEvent(this, EventArgs.Empty);

            if (TrackerSingleton.Instance != null)
            {

                int CumulativeStateLengthLimit = 512;  //appmetric specification

                // Only the tail is sent: with a length of 600 the second branch takes ToString(88,
                // 512), the last 512 characters. An empty string leaves any cumulative_state
                // already in LocalContext unchanged.
                var cumulativeString = HelperObject.CumulativeStateString;
                if (cumulativeString.Length > 0)
                {
					string cumulativeStateString = (cumulativeString.Length <= CumulativeStateLengthLimit) ? cumulativeString.ToString() : cumulativeString.ToString(cumulativeString.Length - CumulativeStateLengthLimit, CumulativeStateLengthLimit);

                    TrackerSingleton.Instance.LocalContext["cumulative_state"] = cumulativeStateString;
                }
                // Records the click under this page's id with the button name and the tracker's
                // shared local context.
                TrackerSingleton.Instance.PdsmqApi.ButtonClickedAsync(
                    TrackerSingleton.Instance.AppFlow,
                    null,
                    ThisPageId.ToString(),
                    null,
                    "CancelConfirmOk",
                    TrackerSingleton.Instance.LocalContext);

                HelperObject.Logger.LogInfo(LogLevel.Info, $"Pepto ButtonClickedAsync {ThisPageId.ToString()} btn:CancelConfirmOk localContext:{TrackerSingleton.Instance.LocalContext}");
            }
            // Navigation happens whether or not a tracker instance exists.
            GoBackToHomePage();
        }

        /// <summary>
        /// Unlike the confirm handler, this keeps setup open (ExitOobeSetup false), marks a manual
        /// install followed by exit, raises no cancel event and navigates to the manual install
        /// page instead of home.
        /// </summary>
        public void ManualInstallHandler()
        {
            HelperObject.ExitOobeSetup = false;
            HelperObject.ManualInstallThenExit = true;
            ShowCancelConfirmation = false;
            HelperObject.CurrentState = OobeProgressStates.Cancel;
            if (TrackerSingleton.Instance != null)
            {

                int CumulativeStateLengthLimit = 512;  //appmetric specification

                var cumulativeString = HelperObject.CumulativeStateString;
                if (cumulativeString.Length > 0)
                {
                    string cumulativeStateString = (cumulativeString.Length <= CumulativeStateLengthLimit) ? cumulativeString.ToString() : cumulativeString.ToString(cumulativeString.Length - CumulativeStateLengthLimit, CumulativeStateLengthLimit);

                    TrackerSingleton.Instance.LocalContext["cumulative_state"] = cumulativeStateString;
                }
                TrackerSingleton.Instance.PdsmqApi.ButtonClickedAsync(
                    TrackerSingleton.Instance.AppFlow,
                    null,
                    ThisPageId.ToString(),
                    null,
                    "CancelButManualInstall",
                    TrackerSingleton.Instance.LocalContext);

                HelperObject.Logger.LogInfo(LogLevel.Info, $"Pepto ButtonClickedAsync {ThisPageId.ToString()} btn:CancelButManualInstall localContext:{TrackerSingleton.Instance.LocalContext}");
            }
            GoToManualInstallPage();
        }

        public void GoBackToHomePage()
        {
            if (HelperObject != null)
            {
                HelperObject.GoHome(ExtensionEventArgs);
            }
        }

        public void GoBack()
        {
            // Navigates back only when the title bar reports a page to return to.
            if (HelperObject != null && HelperObject.ShellTitleBar.CanGoBack)
            {
                HelperObject.GoBack(ExtensionEventArgs);
            }
        }

        public void GoToManualInstallPage()
        {
            if (HelperObject != null)
            {
                HelperObject.GoToPage(PageId.OobeManualInstall, ExtensionEventArgs);
            }
        }

        /// <summary>
        /// Asks discovery to refresh the current device before recomputing the flags, so
        /// IsAssociated reflects the device's latest state. With no helper or device, nothing
        /// happens.
        /// </summary>
        public async Task UpdateAssociatedStatus()
        {
            if (HelperObject?.CurrentDevice != null)
            {
                // cannot use AwaitableCachedDeviceOp here as this is a datamodel/viewmodel class and it will run into UI blocking problems. 
                await HelperObject.DeviceManager.DeviceDiscoveryService.RefreshDeviceAsync(HelperObject.CurrentDevice.Discovery);
                UpdateCancelFlags();
            }
        }
    }
}
