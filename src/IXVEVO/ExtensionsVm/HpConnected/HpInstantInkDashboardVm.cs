/*
 * Looks up the HP Instant Ink dashboard address for the current printer and exposes it as
 * NavigateUri for a page to load. If no address is found, it launches a learn-more page and
 * navigates back. The expected call order is the constructor, then SetAdditionalParameters (which
 * supplies the base uri, the title bar and the device view model), then Initialize. Initialize
 * only asks for the dashboard after CheckIfPrinterIsClaimedByUser confirms the printer is claimed
 * and the user is logged in. WaitingForData is true while that work runs.
 */
using IXVEVO.CoreVm;
using IXVEVO.ExtensionViewModels.CommonUi;
using IXVEVO.HpConnected;
using IXVEVO.Jarvis.Auth;
using IXVEVO.Jarvis.DeviceSvcs;
using IXVEVO.Jarvis.DeviceSvcs.Definitions;
using IXVEVO.Jarvis.DeviceSvcs.HpConnected;
using IXVEVO.Jarvis.Discovery;
using IXVEVO.Jarvis.Logger;
using IXVEVO.Jarvis.SysUtils;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace IXVEVO.ExtensionsVm.HpConnected
{
    public class HpInstantInkDashboardVm : BindableBase
    {
        /// <summary>
        /// Set true at the start of Initialize and false once every lookup has finished, whether or
        /// not it succeeded.
        /// </summary>
        private bool _waitingForData;
        public bool WaitingForData
        {
            get { return _waitingForData; }
            set { SetProperty(ref _waitingForData, value); }
        }

        private Uri _navigateuri;
        public Uri NavigateUri
        {
            get { return _navigateuri; }
            set { SetProperty(ref _navigateuri, value); }
        }

        /// <summary>
        /// Taken only from the "Uri" entry passed to SetAdditionalParameters, and used only to
        /// build the learn-more fallback address.
        /// </summary>
        private string _baseInstantInkUri;
        private ILogonService _logonService;
        private IHpcInstantInk _hpcInstantInk;
        private IHPLauncher _launcher;
        private IShellTitleBar _shellTitleBar;
        private readonly IHPSystemUtilities _hpSystemUtilities;
        private readonly ILogHelper _logHelper;


        private IDeviceManager _deviceManager;
        private IDeviceVm _currentDeviceVm;

        /// <summary>
        /// Only deviceManager is checked, because the claim check always calls into it; the other
        /// dependencies may be null and are null-guarded or ?.-guarded where they are used.
        /// </summary>
        public HpInstantInkDashboardVm(
            IDeviceManager deviceManager,
            IHpcInstantInk hpcInstantInk,
            IHPSystemUtilities hpSystemUtilities,
            IHPLauncher launcher,
            ILogHelper logHelper
            )
            : base(PageId.HpInstantInkDashboard, PageId.PrinterInfoMaster)
        {
            _logHelper = logHelper;
            _deviceManager = deviceManager;

            if( _deviceManager == null )
            {
                throw new NullReferenceException(nameof(_deviceManager));
            }

            _hpcInstantInk = hpcInstantInk;
            _hpSystemUtilities = hpSystemUtilities;
            _launcher = launcher;
        }

        /// <summary>
        /// If the dictionary has no "Uri" key, a value kept from an earlier call still passes the
        /// check; the method throws only when no non-empty base uri has ever been supplied.
        /// </summary>
        public void SetAdditionalParameters(IShellTitleBar shellTitleBar, IDeviceVm currentDeviceVm, IDictionary<string, string> dictionary)
        {
            if( dictionary != null && dictionary.ContainsKey("Uri") )
            {
                _baseInstantInkUri = dictionary["Uri"];
            }

            if (string.IsNullOrEmpty(_baseInstantInkUri))
            {
                throw new NullReferenceException($"{nameof(HpInstantInkDashboardVm)} base instantink uri in args");
            }

            // These are assigned only after the uri check passes, so a throw leaves any earlier
            // title bar and device view model in place.
            _shellTitleBar = shellTitleBar;
            _currentDeviceVm = currentDeviceVm;
        }

        /// <summary>
        /// Reaching success needs four things: an active logon service, a claimed printer, a
        /// logged-in user and a non-empty dashboard string. Failing any one of them falls through
        /// to the learn-more launch and GoBack.
        /// </summary>
        public async Task Initialize()
        {
            _logHelper?.LogInfo(LogLevel.Dbug6, nameof(HpInstantInkDashboardVm) + "::" + nameof(Initialize), false);

            WaitingForData = true;

            bool success = false;

            if (LogonServiceActive.Instance != null)
            {
                // The claim check runs first because it refreshes the token, and the login check
                // below depends on that.
                var printerIsClaimedByUser = await CheckIfPrinterIsClaimedByUser();
                if (printerIsClaimedByUser)
                {
                    if (await LogonServiceActive.Instance.IsUserLoggedIn())
                    {
                        // The dashboard lookup is authorised with the current session's
                        // authorization from the same logon service.
                        var uri = await _hpcInstantInk.GetInstantInkDashboard(LogonServiceActive.Instance.GetCurrentAuthorization());
                        if (!string.IsNullOrEmpty(uri))
                        {
                            _logHelper?.LogInfo(LogLevel.Dbug6, $"{nameof(HpInstantInkDashboardVm)}::{nameof(Initialize)} {nameof(NavigateUri)} is {uri}", false);
                            NavigateUri = new Uri(uri);
                            success = true;
                        }
                    }
                }
            }

            // Cleared before the fallback so the waiting state ends on both the success path and
            // the failure path.
            WaitingForData = false;

            if (success == false)
            {
                _logHelper?.LogInfo(LogLevel.Dbug6, $"{nameof(HpInstantInkDashboardVm)}::{nameof(Initialize)} {nameof(NavigateUri)} is empty", false);

                // The learn-more launch is skipped if either dependency is missing, but GoBack
                // below still runs.
                if (_hpcInstantInk != null && _launcher != null)
                {
                    _launcher.Launch(_hpcInstantInk.GetLearnMoreUri(_baseInstantInkUri, false, true));
                }

                GoBack();
            }
        }


        /// <summary>
        /// Does nothing if SetAdditionalParameters has not supplied a title bar.
        /// </summary>
        public void GoBack()
        {
            _shellTitleBar?.GoBack();
        }

        private void OnBack_Click(PageId pageType)
        {
            _shellTitleBar?.RemoveBackEventhandler(OnBack_Click);
        }


        /// <summary>
        /// Returns true only if the token refresh succeeds, a device model is present, and the
        /// printer is found to be claimed. For a specified HP_PCL_WIFI platform, claimed means its
        /// serial number appears in the cloud-printers response. For any other model, claimed means
        /// UpdateIsClaimedPrinter reports it. Either path can update the device model as a side
        /// effect.
        /// </summary>
        private async Task<bool> CheckIfPrinterIsClaimedByUser()
        {
            _logHelper?.LogEnter();
            bool printerIsClaimedByUser = false;

            // Return false if not logged in or if the print isn't claimed by user

            if (LogonServiceActive.Instance != null)
            {
                // Is the current user logged in and is this printer cloud-claimed?  (Refresh calls isUserLoggedIn)
                var newtoken = await LogonServiceActive.Instance.RefreshToken();
                if (!newtoken)
                {
                    _logHelper?.LogError("!!SigninUser turned off !! for Fall20, feature should be hidden or go to UserOnboarding ");
                }

                // Without a refreshed token neither claim query is attempted, so the result stays
                // false.
                if (newtoken && _currentDeviceVm != null && _currentDeviceVm.DeviceModel != null)
                {
                    if (_currentDeviceVm.DeviceModel.PlatformIdSpecified
                        && (_currentDeviceVm.DeviceModel.PlatformId == PlatformIdentifierEnum.HP_PCL_WIFI))
                    {
                        var result = await _deviceManager.ConnectedService.GetCloudPrinters(LogonServiceActive.Instance);

                        if (!string.IsNullOrEmpty(result) && !string.IsNullOrEmpty(_currentDeviceVm.DeviceModel.SerialNumber))
                        {
                            // This is a plain substring test on the raw response text. For
                            // example, serial "AB12" counts as claimed if "AB12" occurs anywhere
                            // in the returned string.
                            var isPrinterClaimed = result.Contains(_currentDeviceVm.DeviceModel.SerialNumber);

                            if (isPrinterClaimed)
                            {
                                _currentDeviceVm.DeviceModel.IsClaimedPrinter = true;
                                _logHelper?.LogExit($"isClaimed (Gen1 cloud printer):{isPrinterClaimed}");
                                // This branch runs only when isPrinterClaimed is true, so the OR
                                // simply sets the result to true.
                                printerIsClaimedByUser |= isPrinterClaimed;
                            }
                        }
                    }
                    else // presumed (platformIdSpecified = false) to be Gen2, soon to be just Gen2.
                    {
                        // UpdateIsClaimedPrinter fills this through its callback.
                        IConnectedRemotePrinter connectedPrinter = null;
                        if (_deviceManager.ConnectedService != null
                            && _currentDeviceVm.DeviceModel != null)
                        {
                            // The authorized claimed-printer list is fetched first and then
                            // awaited before the claim is evaluated; its return value is not kept
                            // here.
                            await _deviceManager.ConnectedService.GetAuthorizedClaimedPrinters(LogonServiceActive.Instance);
                            var isPrinterClaimed = await _deviceManager.UpdateIsClaimedPrinter(_currentDeviceVm.DeviceModel,
                                value => { connectedPrinter = value; });

                            if (isPrinterClaimed)
                            {
                                // The device model is refreshed from the remote printer data only
                                // when the callback actually supplied a printer.
                                if (connectedPrinter != null && _currentDeviceVm.DeviceModel != null) { _deviceManager.UpdateDdcFromRemotePrinter(_currentDeviceVm.DeviceModel, connectedPrinter); }
                                printerIsClaimedByUser = true;
                            }
                        }
                    }
                }
            }
            _logHelper?.LogExit($"ret {printerIsClaimedByUser}");
            return printerIsClaimedByUser;
        }

    }
}
