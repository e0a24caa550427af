/*
 * Builds and refreshes the printer information page's master list, which holds groups of
 * navigation items for the device manager's selected printer. InitMasterDetail first asks
 * NeedsUpdateMasterDetail whether anything has changed since the last refresh. That property
 * compares the selected device, its flags, the local login state and the user's plan against a
 * snapshot held in the _last fields. If only the online or association state has moved, the
 * existing items just have their greyed-out state refreshed. Otherwise the list is cleared and
 * rebuilt from the groups the application capabilities return for a device view model, and the
 * snapshot is taken again.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading.Tasks;
using IXVEVO.ExtensionViewModels.CommonUi;
using IXVEVO.Jarvis.Logger;
using IXVEVO.Jarvis.Auth;
using IXVEVO.OwsCommunication;

namespace IXVEVO.ExtensionsVm.PrinterInformation
{
    public class PrinterInfoMasterViewModel : BindableBase
    {
        /// <summary>
        /// Source of the selected device and of the logger; checked for null in the constructor.
        /// </summary>
        private IXVEVO.Jarvis.DeviceSvcs.IDeviceManager _deviceManager;
        /// <summary>
        /// Device seen at the last refresh; null until InitMasterDetail first completes a refresh.
        /// </summary>
        private IXVEVO.Jarvis.DeviceSvcs.DeviceDataContract _currentDevice;
        /// <summary>
        /// These flags snapshot the selected device, login and plan state at the end of the last
        /// refresh, and NeedsUpdateMasterDetail compares against them.
        /// </summary>
        private bool _lastOnlineState = false;
        private bool _lastAssociatedState = false;
        private bool _lastRemotePrinterState = false;
        private bool _lastRemoteOnlyState = false;
        private bool _lastLoggedInState;
        private bool _lastIsSmartSecuritySupported = false;
        private bool _lastIsPrinterClaimed = false;
        private bool _lastIsOwner = false;
        private bool _lastIsUserUCDEorHpPlus = false;
        /// <summary>
        /// Taken from the device manager and possibly null, so every use is guarded.
        /// </summary>
        private ILogHelper _logger;
        private CoreVm.IApplicationCapabilitiesVm _appCaps;
        private Jarvis.SysUtils.ISystemInfo _systemInfo;

        /// <summary>
        /// Throws ArgumentNullException for a null deviceManager, appCaps or systemInfo, checked in
        /// that order.
        /// </summary>
        public PrinterInfoMasterViewModel(Jarvis.DeviceSvcs.IDeviceManager deviceManager, CoreVm.IApplicationCapabilitiesVm appCaps, Jarvis.SysUtils.ISystemInfo systemInfo) :
            base(IXVEVO.ExtensionViewModels.CommonUi.PageId.PrinterInfoMaster, IXVEVO.ExtensionViewModels.CommonUi.PageId.None)

        {
            if (deviceManager == null)
            {
                throw new System.ArgumentNullException("deviceManager");
            }

            _deviceManager = deviceManager;

            if (appCaps == null)
            {
                throw new System.ArgumentNullException("appCaps");
            }

            _appCaps = appCaps;

            // A null device makes the first NeedsUpdateMasterDetail call with a selection return
            // true.
            _currentDevice = null;

            _logger = _deviceManager.Logger;

            if (systemInfo == null)
            {
                throw new System.ArgumentNullException("systemInfo");
            }
            _systemInfo = systemInfo;

            // Created once here; later rebuilds clear and refill this same instance rather than
            // replacing it.
            this.MasterGroupsList = new System.Collections.ObjectModel.ObservableCollection<IXVEVO.ExtensionViewModels.CommonUi.MasterItemHeader>();
        }


        /// <summary>
        /// Device view model handed to each MasterItemRec; kept between calls, so a rebuild that
        /// gets no new one reuses the previous one.
        /// </summary>
        CoreVm.IDeviceVm _deviceVm;


        /// <summary>
        /// True when the selected device or any snapshotted state differs from the last refresh;
        /// checks stop at the first difference found.
        /// </summary>
        public override bool NeedsUpdateMasterDetail
        {
            get 
            {
                // With nothing selected there is nothing to show, so no refresh is requested.
                if (_deviceManager.SelectedItem == null)
                {
                    return false;
                }
                if (_currentDevice == null)
                {
                    return true;
                }
              

                // A different device, judged by Equals, always forces a refresh.
                if (_deviceManager.SelectedItem.Equals(_currentDevice) == false)
                {
                    return true;
                }

                if(_deviceManager.SelectedItem.IsRemotePrinter != _lastRemotePrinterState)
                {
                    return true;
                }

                if (_deviceManager.SelectedItem.IsRemoteOnly != _lastRemoteOnlyState)
                {
                    return true;
                }

                if (_deviceManager.SelectedItem.IsAssociated != _lastAssociatedState || _deviceManager.SelectedItem.IsOnline != _lastOnlineState)
                {
                    return true;
                }

                // Also starts an unawaited network logon check as a side effect; the result here
                // does not wait for it.
                if (CheckLoggedInStateChange())
                {
                    return true;
                }

                if (_deviceManager.SelectedItem.IsSmartSecuritySupported != _lastIsSmartSecuritySupported)
                {
                    return true;
                }

                if (_deviceManager.SelectedItem.IsClaimedPrinter != _lastIsPrinterClaimed)
                {
                    return true;
                }

                // The user counts as owner only when the printer is claimed and the capabilities'
                // current device carries a claimedPrinter record.
                bool isOwner = ((_deviceManager.SelectedItem.IsClaimedPrinter) && 
                    (_appCaps.CurrentDevice?.RemotePrinter?.claimedPrinter != null));

                if(isOwner != _lastIsOwner)
                {
                    return true;
                }

                // True unless the entitlements report the Free program level. A null entitlements
                // object, PlanInfo or level also yields true; for example, level Free gives false.
                bool isUserNotUCDEorHpPlus = true;
                Jarvis.SwaggerSvcs.Portal.Services entitlements = _appCaps.Entitlements;
                if (entitlements == null)
                {
                    isUserNotUCDEorHpPlus = true;
                }
                else
                {
                    Jarvis.SwaggerSvcs.Portal.Program_level? programLevel = entitlements.PlanInfo?.ProgramLevel;
                    isUserNotUCDEorHpPlus = !(programLevel == Jarvis.SwaggerSvcs.Portal.Program_level.Free);
                }


                if (_lastIsUserUCDEorHpPlus != isUserNotUCDEorHpPlus)
                {
                    return true;
                }

                return false;
            }
        }

        /// <summary>
        /// Compares only whether a local access code is present against the snapshot; an empty or
        /// null code counts as logged out.
        /// </summary>
        private bool CheckLoggedInStateChange()
        {
            bool isLoggedIn = false;
#pragma warning disable CS4014
            // this fires off the network check to verify logon still good if we think we are logged on
            LogonServiceActive.Instance?.IsUserLoggedIn().ConfigureAwait(false);
#pragma warning restore CS4014
            // this determines if we think we are logged on locally
            isLoggedIn = !string.IsNullOrEmpty(LogonServiceActive.Instance?.AccessCode);

            if (_lastLoggedInState != isLoggedIn)
            {
                return true;
            }
            return false;
        }



        /// <summary>
        /// optionalObject may carry the device view model, either directly or inside
        /// NavigationArgs.
        /// </summary>
        public override async Task InitMasterDetail(object optionalObject = null)
        {
            if (_logger != null)
            {
                _logger.LogEnter("");
            }

            // When nothing changed the whole refresh is skipped and the snapshot stays as it was.
            if (NeedsUpdateMasterDetail)
            {
                if (_logger != null)
                    _logger.LogInfo(LogLevel.Info, "NeedsUpdateMasterDetail is true");

                // Used to turn each group's ResourceId into its displayed title.
                HPResourceInstance.Abstractions.IResourceInstance resourceInstance =
                    HPResourceInstance.Abstractions.ResourceModule.GetRegisteredInstance(HPResourceInstance.Abstractions.ResourceModuleId.PrinterInformation);

                // se if we actually need to redo the entire list

                if (_currentDevice != null && _currentDevice.Equals(_deviceManager.SelectedItem)
                                            && _lastRemotePrinterState == _deviceManager.SelectedItem?.IsRemotePrinter
                                             && _lastRemoteOnlyState == _deviceManager.SelectedItem?.IsRemoteOnly
                                            && _lastLoggedInState == !string.IsNullOrEmpty(LogonServiceActive.Instance?.AccessCode)
                                            && _lastIsSmartSecuritySupported == _deviceManager.SelectedItem?.IsSmartSecuritySupported
                                            && _lastIsPrinterClaimed == _deviceManager.SelectedItem?.IsClaimedPrinter
                                            && _lastIsOwner == (_appCaps.CurrentDevice?.RemotePrinter?.claimedPrinter != null)
                                            && _lastIsUserUCDEorHpPlus != (Jarvis.SwaggerSvcs.Portal.Program_level.Free ==
                                                                           _appCaps.Entitlements?.PlanInfo?.ProgramLevel)
                                            )
                {
                    // just update the grayed out state

                    foreach (MasterItemHeader mih in MasterGroupsList)
                    {
                        // Reached when the device and every compared flag except online and
                        // association state match the snapshot, so the items stay and only follow
                        // the current online flag.
                        foreach (MasterItemRec mir in mih.ChildItems)
                        {
                            mir.UpdateGrayedOut(_deviceManager.SelectedItem.IsOnline);
                        }

                    }
                }
                else
                {

                    // Full rebuild: the old items are dropped before new groups are fetched.
                    this.MasterGroupsList.Clear();

                    if (_logger != null)
                    {
                        _logger.LogInfo(LogLevel.Info, "CurrentDevice has changed, update list");
                    }



                    // A directly passed IDeviceVm wins; failing that, OptionalObject2 of the
                    // navigation parameter's extension args is used when it is an IDeviceVm.
                    if (optionalObject != null && optionalObject is IXVEVO.CoreVm.IDeviceVm)
                    {
                        _deviceVm = optionalObject as IXVEVO.CoreVm.IDeviceVm;
                    }
                    else if (optionalObject != null && optionalObject is IXVEVO.ExtensionViewModels.CommonUi.NavigationArgs)
                    {
                        var arg = optionalObject as IXVEVO.ExtensionViewModels.CommonUi.NavigationArgs;
                        if (arg != null)
                        {
                            var extArgs = arg.Parameter as IXVEVO.CoreVm.IExtensionArgs;
                            if(extArgs != null)
                            {
                                if(extArgs.OptionalObject2 != null && 
                                  (extArgs.OptionalObject2 is IXVEVO.CoreVm.IDeviceVm))
                                {
                                    _deviceVm = extArgs.OptionalObject2 as IXVEVO.CoreVm.IDeviceVm;
                                }
                            }
                        }
                    }

                    // Built here only when no device view model has been supplied now or kept from
                    // an earlier call.
                    if (_deviceVm == null)
                    {
                        bool isCurrentRegionIISupported = false;

                        // Without a logon service instance the region lookup is skipped and
                        // Instant Ink is treated as unsupported.
                        if (LogonServiceActive.Instance != null)
                        {
                            // determine if region is instant ink enabled
#pragma warning disable CS4014
                            try
                            {
                                    isCurrentRegionIISupported = SupportedRegions.IsCurrentRegionIInkSupported(_systemInfo.GetCurrentRegion());
                            }
                            catch (Exception ex)
                            {
                                // A failing region lookup is logged and treated as unsupported
                                // rather than stopping the rebuild.
                                _logger?.LogError("IsCurrentRegionIInkSupported threw an exception: " + ex.Message);
                                isCurrentRegionIISupported = false;
                            }
#pragma warning restore CS4014
                        }

                        if (_logger != null)
                            _logger.LogError("InitMasterDetail is creating a DeviceVm something is wrong!");

                        // The as cast passes null when the selected item is not a
                        // SmartAppDeviceDataContract.
                        _deviceVm = new CoreVm.DeviceVm(_deviceManager.SelectedItem as CoreVm.SmartAppDeviceDataContract, _deviceManager, null, null, true, false, false, null);
                        // Initialization is awaited before supplies and Instant Ink capability are
                        // updated.
                        await _deviceVm.Initialize();
                        _deviceVm.UpdateDeviceSupplies();
                        _deviceVm.UpdateInstantInkCapability(isCurrentRegionIISupported);
                    }
                    // Groups are requested for the "PrinterInformation" page using whichever
                    // device view model was resolved above.
                    IList<IXVEVO.ExtensionViewModels.CommonUi.IFunctionalGroupVm> remoteElements = await _appCaps.GetListAvailableMasterDetailGroups(_deviceVm, "PrinterInformation");


                    // A null result leaves the list empty after the Clear above.
                    if (remoteElements != null)
                    {
                        foreach (IXVEVO.ExtensionViewModels.CommonUi.IFunctionalGroupVm group in remoteElements)
                        {
                            // The group's title is overwritten with the localized string for its
                            // ResourceId.
                            group.Title = resourceInstance.GetString(group.ResourceId);

                            var list = new List<MasterItemRec>();

                           
                            if (list != null)
                            {
                                foreach (IXVEVO.ExtensionViewModels.CommonUi.IDeviceFunctionVm function in group.Items)
                                {
                                    // Each item gets its grey-when-offline flag and the selected
                                    // device's current online state, so offline devices can show
                                    // it greyed out.
                                    MasterItemRec mir = new MasterItemRec(function.Title, function.AppItem.Extension, function.PageId, function.Command, function.AppItem.GreyTitleIfOfflineDevice, _deviceManager.SelectedItem.IsOnline, _deviceVm);
                                    list.Add(mir);
                                }

                                // One header per group is added, even when the group has no items.
                                this.MasterGroupsList.Add(new MasterItemHeader(group.Title, list));
                            }

                        }
                    }
                }

                // This block runs only after NeedsUpdateMasterDetail saw a selected item; the
                // snapshot is retaken on both the grey-only and rebuild paths.
                _currentDevice = _deviceManager.SelectedItem;
                _lastOnlineState = _currentDevice.IsOnline;
                _lastAssociatedState = _currentDevice.IsAssociated;
                _lastRemotePrinterState = _currentDevice.IsRemotePrinter;
                _lastRemoteOnlyState = _currentDevice.IsRemoteOnly;
                _lastLoggedInState = !string.IsNullOrEmpty(LogonServiceActive.Instance?.AccessCode);
                _lastIsSmartSecuritySupported = _currentDevice.IsSmartSecuritySupported;
                _lastIsPrinterClaimed = _currentDevice.IsClaimedPrinter;
                if(_lastIsPrinterClaimed)
                {
                    _lastIsOwner = (_appCaps.CurrentDevice?.RemotePrinter?.claimedPrinter != null);
                }

                // Same rule as the plan flag in NeedsUpdateMasterDetail: true unless the level is
                // Free, including when entitlements are missing.
                _lastIsUserUCDEorHpPlus = !(Jarvis.SwaggerSvcs.Portal.Program_level.Free ==
                                                                           _appCaps.Entitlements?.PlanInfo?.ProgramLevel);
            }

            if (_logger != null)
            {
                _logger.LogExit("");
            }
        }

    }
}
