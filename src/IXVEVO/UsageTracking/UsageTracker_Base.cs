/*
 * Collects printer data from installed devices and uploads it, one run at a time. Start checks for
 * internet and tries a single-slot semaphore, then starts CollectAndSendDataLoop. For each
 * reachable device that has not opted out, the loop calls GetNewUsageDataMessageAsync to fill a
 * shared dictionary with configuration, usage, consumable, log and consent XML plus their hashes,
 * and then passes it to the helper for upload. _currentDeviceId and _currentDevicePageCount are
 * written while the message is built and read by the upload call that follows. The Pdsmq API must
 * be set through Initialize or Start's argument before Start, because the default helper and the
 * final flush both use it.
 */
namespace IXVEVO.UsageTracking
{
    #region Namespace Inclusions

    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;

    using IXVEVO.CoreVm;
    using IXVEVO.Jarvis.DeviceSvcs;
    using IXVEVO.Jarvis.DeviceSvcs.Definitions;
    using IXVEVO.Jarvis.Discovery;
    using IXVEVO.Jarvis.Logger;
    using IXVEVO.Jarvis.Storage;
    using IXVEVO.Jarvis.SysUtils;
    using IXVEVO.SmartAppVm;
    using IXVEVO.UsageTracking.Abstractions;
    using System.Threading;
    using System.Xml.Linq;

    #endregion

    /// <summary>
    /// Holds the state of one tracking run. Status writes go through UpdateUsageTrackerStatus; Stop
    /// and the loop share that status to signal cancellation.
    /// </summary>
    public abstract class UsageTracker_Base
    {
        /// <summary>
        /// Local names of elements removed from the ProductSettings section when a device has no
        /// PrivacySupported flag. Matching is by local name at any depth under ProductSettings.
        /// </summary>
        private readonly string[] _privateProductSettingsElements = new[]
                {
                    "AssetNumber",
                    "CompanyName",
                    "CompanyContact",
                    "FriendlyName",
                    "DeviceInformation",
                    "ResourceURI"
                };

        /// <summary>
        /// One dictionary reused for every device. GetNewUsageDataMessageAsync clears and refills
        /// it per device, and the loop clears it again after the final flush.
        /// </summary>
        private IDictionary<string, string> _usageDataMessage = new Dictionary<string, string>();
        /// <summary>
        /// Serialises writes to _status made by UpdateUsageTrackerStatus.
        /// </summary>
        private readonly SemaphoreSlim _engineLock = new SemaphoreSlim(1);
        /// <summary>
        /// Signalled when a run finishes, or at once when Start declines to run. When it is null,
        /// no completion signal is given.
        /// </summary>
        public AutoResetEvent EventUsageTrackerCompleted { get; set; }

        /// <summary>
        /// True from an accepted Start until the loop ends or the start fails; Stop acts only while
        /// it is true.
        /// </summary>
        public bool IsActive { get; set; }

        private UsageTrackerStatus _status;

        public bool IsApp => _isApp;

        public UsageTrackerStatus Status => _status;

        /// <summary>
        /// Initial and maximum count of 1, so only one run holds it. It is taken in Start and
        /// released at the end of the loop or when the start fails.
        /// </summary>
        private readonly Semaphore _usageTrackerSem = new Semaphore(1, 1);

        private IDeviceManager _deviceManager;
        private ILogHelper _logger;

        private IConnectionHelper _connectionHelper;

        private IAppSettings _appSettings;

        private IUsageTrackerHelper _usageTrackerHelper;

        private IUtBackgroundTaskBuilder _utBackgroundTaskBuilder;

        public IUtBackgroundTaskBuilder UtBackgroundTaskBuilder { get => _utBackgroundTaskBuilder; set => _utBackgroundTaskBuilder = value; }

        /// <summary>
        /// Null until Initialize or Start supplies an API.
        /// </summary>
        private Pdsmq.Api _pdsmqApi = null;

        private bool _isApp;
        private string _versionString;
        /// <summary>
        /// Set by GetNewUsageDataMessageAsync for the device being processed and passed to
        /// UploadUsageData right afterwards, together with _currentDeviceId.
        /// </summary>
        private string _currentDevicePageCount;
        private string _currentDeviceType;
        private string _currentDeviceId;

        /// <summary>
        /// Throws NotSupportedException rather than returning null when no API has been supplied.
        /// </summary>
        public Pdsmq.Api PdsmqApi => _pdsmqApi ?? throw new NotSupportedException("Please call Initialize to set the Pdsmq Interface before making any call.");

        /// <summary>
        /// Only stores the API and builder and starts nothing. A later Start replaces the API only
        /// when it is given a non-null one.
        /// </summary>
        public void Initialize(
            Pdsmq.Api api,
            IUtBackgroundTaskBuilder utBackgroundTaskBuilder)
        {
            _pdsmqApi = api;

            _utBackgroundTaskBuilder = utBackgroundTaskBuilder;
        }

        /// <summary>
        /// Completion of the pass is reported through IsActive and EventUsageTrackerCompleted
        /// rather than through this returned task. appSettings is not null-checked here.
        /// </summary>
        public async Task Start(
            IDeviceManager deviceManager,
            IConnectionHelper connectionHelper,
            IAppSettings appSettings,
            string versionString,
            bool isApp = false,
            Pdsmq.Api pdsmqApi = null,
            IUsageTrackerHelper usageTrackerHelper = null)
        {
            // Validation runs before the semaphore is touched, so a bad argument throws without
            // taking the run slot.
            if (deviceManager == null)
            {
                throw new ArgumentException("UsageTracker() - Null deviceManager object.");
            }

            if (connectionHelper == null)
            {
                throw new ArgumentException("UsageTracker() - Null connectionHelper object.");
            }

            // The condition short-circuits, so the semaphore is tried only when internet is
            // available. WaitOne(100) waits up to 100 ms; if another run holds the slot, control
            // falls to the else branch.
            if (connectionHelper.IsInternetAvailable("") &&
                _usageTrackerSem.WaitOne(100))
            {
                // Set before the dependencies are stored, so IsActive is true while the fields are
                // being assigned.
                IsActive = true;

                UpdateUsageTrackerStatus(UsageTrackerStatus.Started);

                _deviceManager = deviceManager;
                _logger = deviceManager.Logger;
                _connectionHelper = connectionHelper;
                _appSettings = appSettings;
                _versionString = versionString;
                _isApp = isApp;

                // Keeps an API set by Initialize when the argument is null.
                _pdsmqApi = pdsmqApi ?? _pdsmqApi;

                // The default helper is built from the logger, settings, API and version string,
                // so the API must already be set at this point.
                _usageTrackerHelper = usageTrackerHelper ?? new UsageTrackerHelper(_logger, _appSettings, _pdsmqApi,_versionString);

                try
                {
                    await Task.Run(() => { CollectAndSendDataLoop(); });
                }
                catch (Exception ex)
                {
                    // On failure the slot is released and IsActive cleared, so a later Start can
                    // run again.
                    _logger.LogException("Starting of UsageTracker engine failed. Exception:", ex);

                    UpdateUsageTrackerStatus(UsageTrackerStatus.Error);

                    _usageTrackerSem.Release();
                    IsActive = false;
                }
            }
            else
            {
                // Declined start: waiters are signalled at once. Then the code waits up to three
                // minutes for a running pass to free the slot and releases it immediately, so this
                // call never keeps it. _logger may still be null if no Start was ever accepted,
                // hence the null-conditional call.
                if (EventUsageTrackerCompleted != null)
                {
                    EventUsageTrackerCompleted.Set();
                }

                if (_usageTrackerSem != null)
                {
                    if (!_usageTrackerSem.WaitOne(TimeSpan.FromMinutes(3.0)))
                    {
                        _logger?.LogError("UsageTracker _usageTrackerSem is locked more than 3 minutes");
                    }
                    else
                    {
                        _usageTrackerSem.Release();
                    }
                }
            }
        }

        /// <summary>
        /// Only marks the run Canceled. The loop sees this before its next device, so the device
        /// being processed finishes first.
        /// </summary>
        public void Stop()
        {
            //is usage tacker is running, stop
            if (IsActive)
            {
                UpdateUsageTrackerStatus(UsageTrackerStatus.Canceled);
            }
        }

        /// <summary>
        /// Processes every installed device in turn and then marks the run Completed unless it was
        /// Canceled or hit an Error. It flushes the API with a bound of 10 * 1000 and clears the
        /// message. The final steps sit outside the main try, so IsActive, the semaphore release
        /// and the event run even after a logged failure.
        /// </summary>
        private async void CollectAndSendDataLoop()
        {
            try
            {
                List<DiscoveredDevice> discoveredDevices =
                    await AssociatedProvider.GetInstalledDevicesAsync(_deviceManager, _logger);

                foreach (SmartAppDeviceDataContract discoveredDevice in discoveredDevices.ToList().Select(device => device.AsSmartAppDeviceDataContract()))
                {

                        // Checked before each device, so a Stop or a lost connection halts the
                        // pass between devices. Setting Canceled also keeps the later Completed
                        // update from running.
                        if (_status == UsageTrackerStatus.Canceled || !_connectionHelper.IsInternetAvailable(""))
                        {
                            UpdateUsageTrackerStatus(UsageTrackerStatus.Canceled);
                            break;
                        }

                        if (discoveredDevice.IsNetworkConnected)
                        {
                            // An empty IP is looked up among the app's known devices. The result
                            // of the lookup is not used; the IP is tested again on the next
                            // condition instead.
                            if (String.IsNullOrEmpty(discoveredDevice.Discovery.Network.IpAddress))
                            {
                                await ResolveDeviceIpAddressAndStatus(discoveredDevice);
                            }

                            if (!string.IsNullOrEmpty(discoveredDevice.Discovery.Network.IpAddress) &&
                                await _connectionHelper.VerifyNetworkConnection(discoveredDevice, true))
                            {
                                // Consent stays None when the settings read fails or yields null.
                                // Only an explicit OptedOut skips the device, so a device with no
                                // readable setting is still uploaded.
                                UserConsentEnum putOptedIn = UserConsentEnum.None;
                                UsageDataCollectionSettingsContainer setUsageDataCollectionSetting = null;

                                if (await _deviceManager.DeviceOperationService.GetUsageDataCollectionSettings(
                                        discoveredDevice,
                                        (value) => { setUsageDataCollectionSetting = value; }) &&
                                    setUsageDataCollectionSetting != null)
                                {
                                    putOptedIn = setUsageDataCollectionSetting.UserConsent;
                                }
                                if (putOptedIn != UserConsentEnum.OptedOut && 
                                    await GetNewUsageDataMessageAsync(discoveredDevice, _usageDataMessage))
                                {
                                    // Uploaded under "dev_detail_ledm" with the id and page count
                                    // that GetNewUsageDataMessageAsync has just set for this
                                    // device.
                                    await _usageTrackerHelper.UploadUsageData(
                                        _usageDataMessage,
                                        "dev_detail_ledm",
                                        _currentDeviceId,
                                        _currentDevicePageCount);

                                    _logger.LogInfo(LogLevel.Diagnostic, 
                                        $"CollectAndSendDataLoop: UploadUsageData for device {discoveredDevice}");
                                }
                            }
                        }
                        else //usb connected
                        {
                            // Loads the app's devices when nothing is selected, so SelectedItem
                            // can be compared below.
                            if (_deviceManager.SelectedItem == null)
                            {
                                await _deviceManager.LoadApplicationDevicesAsync(false, false);
                            }

                            bool isSelectedWinUsbPrinter = false;
                            // A match needs both an equal ModelSeriesName and an equal
                            // IsNetworkConnected. With SelectedItem null, the right side of each
                            // comparison is null, and false == null is false, so there is no
                            // match.
                            if ((discoveredDevice.ModelSeriesName == _deviceManager.SelectedItem?.ModelSeriesName
                                && discoveredDevice.IsNetworkConnected == _deviceManager.SelectedItem?.IsNetworkConnected))
                            {
                                isSelectedWinUsbPrinter = true;
                            }

                            // Outside app mode every USB-connected device qualifies; in app mode
                            // only the matched selected device does.
                            if (isSelectedWinUsbPrinter || (!IsApp && discoveredDevice.IsUsbConnected))
                            {
                                _logger.LogInfo(LogLevel.Diagnostic, $"CollectAndSendDataLoop: device is winUSB and selected {discoveredDevice}");

                                // Name fields are cleared before the contract is initialised from
                                // the selected item.
                                if (isSelectedWinUsbPrinter)
                                {
                                    discoveredDevice.ModelName = null;
                                    discoveredDevice.ModelSeriesName = null;
                                    discoveredDevice.DisplayName = null;
                                    discoveredDevice.InitializeFrom(_deviceManager.SelectedItem);
                                }

                                // Same consent rule as the network branch: only an explicit
                                // OptedOut prevents the upload.
                                UserConsentEnum putOptedIn = UserConsentEnum.None;
                                UsageDataCollectionSettingsContainer setUsageDataCollectionSetting = null;

                                if (await _deviceManager.DeviceOperationService.GetUsageDataCollectionSettings(
                                        discoveredDevice,
                                        (value) => { setUsageDataCollectionSetting = value; }) &&
                                    setUsageDataCollectionSetting != null)
                                {
                                    putOptedIn = setUsageDataCollectionSetting.UserConsent;
                                }

                                if (putOptedIn != UserConsentEnum.OptedOut &&
                                    await GetNewUsageDataMessageAsync(discoveredDevice, _usageDataMessage))
                                    await _usageTrackerHelper.UploadUsageData(
                                        _usageDataMessage,
                                        "dev_detail_ledm",
                                        _currentDeviceId,
                                        _currentDevicePageCount);
                            }
                            else
                            {
                                // Devices that neither match the selection nor qualify as USB are
                                // skipped and only logged.
                                _logger.LogInfo(LogLevel.Diagnostic,
                                    $"CollectAndSendDataLoop: Could not send data for device (no IP address) {discoveredDevice}");
                            }
                        }
                }

                // Completed is recorded only when the pass was neither Canceled nor in Error.
                if (Status != UsageTrackerStatus.Canceled && Status != UsageTrackerStatus.Error)
                {
                    UpdateUsageTrackerStatus(UsageTrackerStatus.Completed);
                }

                // Runs after the per-device loop, so any queued uploads are flushed once per run.
                await _pdsmqApi.FlushAsync(10 * 1000);

                // Leaves the shared dictionary empty for the next run.
                _usageDataMessage.Clear();
            }
            catch(Exception ex)
            {
                _logger.LogException("UsageTracker CollectAndSendDataLoop failed. Exception:", ex);
            }

            // Runs whether or not the try block threw, so a failed pass still frees the slot.
            IsActive = false;

            try
            {
                // This release is inside its own try, so a failure in it is logged and the event
                // is not set.
                _usageTrackerSem.Release();

                if (EventUsageTrackerCompleted != null)
                {
                    EventUsageTrackerCompleted.Set();
                }
            }
            catch (Exception ex)
            {
                _logger.LogException("UsageTracker CollectAndSendDataLoop failed. Exception:", ex);
            }
        }

        /// <summary>
        /// Returns true only when the anonymised config is obtained, the helper reports it is time
        /// to upload for this device id, the usage text is read, and the consumable text is
        /// non-empty. Any other case returns false.
        /// </summary>
        private async Task<bool> GetNewUsageDataMessageAsync(
            SmartAppDeviceDataContract device,
            IDictionary<string, string> usageDataMessage)
        {
            _logger.LogEnter($"Enter UsageTracker:GetNewUsageDataMessageAsync: device = {device.DisplayName}");

            bool succeeded = false;

            string usageDynXmlString = string.Empty;

            ProductInfoContainer anonymousProductInfo = null;

            if (usageDataMessage == null)
            {
                throw new ArgumentException("GetNewUsageDataMessageAsync() - Null usageDataMessage object handle.");
            }

            // Cleared first, so a device that is skipped does not carry the previous device's
            // fields.
            usageDataMessage.Clear();

            if (await GetAnonymousProductConfigDyn(device, (value) => { anonymousProductInfo = value; }))
            {
                // The Uuid becomes the device id used both to throttle uploads through
                // IsTimeToUpload and to upload the data.
                _currentDeviceId = anonymousProductInfo.Uuid;
                if (await _usageTrackerHelper.IsTimeToUpload(_currentDeviceId))
                {
                    try
                    {
                        // The callbacks store the usage XML, the page count and the device type
                        // for later use.
                        if (await _deviceManager.DeviceOperationService.GetProductUsageDynAsText(
                            device,
                            _ => { usageDynXmlString = _; },
                            _ => { _currentDevicePageCount = _; },
                            _ => { _currentDeviceType = _; }))
                        {
                            string productLogsXmlString = await _deviceManager.DeviceOperationService.GetProductLogsDynAsText(device);

                            //Find out consumable status
                            string consumableDynXmlString = await _deviceManager.DeviceOperationService.GetConsumableConfigDynAsText(device);

                            string getUsageDataCollectionSetting = await _deviceManager.DeviceOperationService.GetUsageDataCollectionSettingsAsText(device);

                            if (!string.IsNullOrEmpty(consumableDynXmlString))
                            {
                                string biidString = null;
                                try
                                {
                                    // new Guid throws on a Uuid that is not a GUID string. The
                                    // exception is logged, biidString stays null, and the message
                                    // is still built with a null dev_biid.
                                    biidString = Pdsmq.Api.ToBiid(new Guid(_currentDeviceId));
                                }
                                catch (Exception ex)
                                {
                                    _logger.LogException($"PdsmqApi.ToBiid() call failed", ex);
                                }

                                // Set before the dictionary is filled; an exception while filling
                                // it is caught below and the method still returns true.
                                succeeded = true;

                                // Keys are the enum member names. Each XML part is paired with a
                                // hash from the helper's ComputeHash of the same string.
                                usageDataMessage[UsageDataDimension.schema.ToString()] = "dev_detail_ledm/1.2.3";
                                usageDataMessage[UsageDataDimension.dev_biid.ToString()] = biidString;
                                usageDataMessage[UsageDataDimension.dev_uuid.ToString()] = anonymousProductInfo.Uuid;
                                usageDataMessage[UsageDataDimension.dev_serialnumber.ToString()] = anonymousProductInfo.SerialNumber;
                                usageDataMessage[UsageDataDimension.dev_modelname.ToString()] = anonymousProductInfo.ModelName;
                                usageDataMessage[UsageDataDimension.dev_productnumber.ToString()] = anonymousProductInfo.ProductNumber;
                                usageDataMessage[UsageDataDimension.dev_ledm_productconfigdyn.ToString()] = anonymousProductInfo.ProductConfigDynAsString;
                                usageDataMessage[UsageDataDimension.dev_ledm_productconfigdyn_sha1.ToString()] = _usageTrackerHelper.ComputeHash(anonymousProductInfo.ProductConfigDynAsString);
                                usageDataMessage[UsageDataDimension.dev_ledm_productusagedyn.ToString()] = usageDynXmlString;
                                usageDataMessage[UsageDataDimension.dev_ledm_productusagedyn_sha1.ToString()] = _usageTrackerHelper.ComputeHash(usageDynXmlString);
                                usageDataMessage[UsageDataDimension.dev_ledm_consumableconfigdyn.ToString()] = consumableDynXmlString;
                                usageDataMessage[UsageDataDimension.dev_ledm_consumableconfigdyn_sha1.ToString()] = _usageTrackerHelper.ComputeHash(consumableDynXmlString);
                                usageDataMessage[UsageDataDimension.dev_ledm_productlogsdyn.ToString()] = productLogsXmlString;
                                usageDataMessage[UsageDataDimension.dev_ledm_productlogsdyn_sha1.ToString()] = _usageTrackerHelper.ComputeHash(productLogsXmlString);
                                usageDataMessage[UsageDataDimension.dev_ledm_usagedatacollectionsetting.ToString()] = getUsageDataCollectionSetting;
                                usageDataMessage[UsageDataDimension.dev_ledm_usagedatacollectionsetting_sha1.ToString()] = _usageTrackerHelper.ComputeHash(getUsageDataCollectionSetting);

                                // Logged at SecureDiagnostic because it carries the model name.
                                _logger.LogInfo(LogLevel.SecureDiagnostic, $"UsageTracking upLoaded ModelName = {anonymousProductInfo.ModelName}");
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        _logger.LogException($"PdsmqApi.ToBiid() call failed", ex);
                    }
                }
            }

            _logger.LogExit($"Exit UsageTracker:GetNewUsageDataMessageAsync: device = {anonymousProductInfo?.ModelName} Succeeded: {succeeded}");

            return succeeded;
        }

        /// <summary>
        /// Fetches the product info and parses its config XML. If the device supports privacy, it
        /// fetches the device's anonymous config and copies SerialNumber and UUID into it from the
        /// full config. Otherwise it strips the private elements locally. The chosen string
        /// replaces ProductConfigDynAsString on the product info.
        /// </summary>
        private async Task<bool> GetAnonymousProductConfigDyn(SmartAppDeviceDataContract device, Action<ProductInfoContainer> setProductInfo)
        {
            var sucess = false;
            string anonymousConfigDynXmlString = string.Empty;
            ProductInfoContainer productInfo = null;
            if (await _deviceManager.DeviceOperationService.GetProductInfo(device, (value) => { productInfo = value; }))
            {
                try
                {
                    var xDoc = XDocument.Parse(productInfo.ProductConfigDynAsString);
                    // Non-privacy path: descendants of ProductSettings whose local names are
                    // listed in _privateProductSettingsElements are removed, along with the first
                    // EmailAlerts element. If ProductSettings is missing, the cast null throws,
                    // the catch logs it, and the method returns false.
                    if (productInfo.PrivacySupported)
                    {
                        ProductInfoContainer anonymousProductInfo = null;
                        if (await _deviceManager.DeviceOperationService.GetProductInfoAnonymous(device, (value) => { anonymousProductInfo = value; }))
                        {
                            var productInfoDoc = XDocument.Parse(anonymousProductInfo.ProductConfigDynAsString);
                            // Sections are matched by local name, so the namespace prefixes in the
                            // XML do not matter.
                            var sourcePISection = ((XContainer)xDoc.Root).Elements().Where(p => p.Name.LocalName == "ProductInformation").FirstOrDefault();
                            if (sourcePISection != null)
                            {
                                XElement serialNumberNode = ((XContainer)sourcePISection).Elements().Where(p => p.Name.LocalName == "SerialNumber").FirstOrDefault();
                                XElement uuidNumberNode = ((XContainer)sourcePISection).Elements().Where(p => p.Name.LocalName == "UUID").FirstOrDefault();

                                var destinationPIsection = ((XContainer)productInfoDoc.Root).Elements().Where(p => p.Name.LocalName == "ProductInformation").FirstOrDefault();

                                // XContainer.Add clones an element that already has a parent, so
                                // the full document is left intact. Adding a null node adds
                                // nothing, so a missing SerialNumber or UUID is simply skipped.
                                if (destinationPIsection != null)
                                {
                                    ((XContainer) destinationPIsection).Add(serialNumberNode);
                                    ((XContainer) destinationPIsection).Add(uuidNumberNode);
                                }
                            }

                            // DisableFormatting writes compact XML, and this is the exact string
                            // that is later hashed and uploaded.
                            anonymousConfigDynXmlString = productInfoDoc.ToString(SaveOptions.DisableFormatting);

                            sucess = true;
                        }
                        else
                        {
                            // A failed anonymous fetch leaves success false and the config string
                            // empty.
                            _logger?.LogError($"Failed to get anonymous ProductConfigDyn as XML string from {nameof(GetAnonymousProductConfigDyn)}");
                        }
                    }
                    else
                    {
                        ((XContainer)((XContainer)xDoc.Root).Elements().Where(p => p.Name.LocalName == "ProductSettings").FirstOrDefault()).Descendants().Where(p => _privateProductSettingsElements.Contains(p.Name.LocalName)).Remove();
                        ((XContainer)xDoc.Root).Elements().Where(p => p.Name.LocalName == "EmailAlerts")?.FirstOrDefault()?.Remove();
                        // The scrubbed full document becomes the config string for devices without
                        // privacy support.
                        anonymousConfigDynXmlString = xDoc.ToString(SaveOptions.DisableFormatting);
                        sucess = true;
                    }
                }
                catch (Exception ex)
                {
                    // A parse failure leaves success false.
                    _logger?.LogException("Parse ProductConfigDyn XML string error", ex);
                }
            }
            else
            {
                _logger?.LogError($"Failed to get ProductConfigDyn as XML string from {nameof(GetAnonymousProductConfigDyn)}");
            }

            // The product info is passed back even on failure, with its config string overwritten
            // by an empty string. The caller reads it only after a true result.
            if (productInfo != null)
            {
                productInfo.ProductConfigDynAsString = anonymousConfigDynXmlString;
                setProductInfo(productInfo);
            }

            return sucess;
        }

        /// <summary>
        /// Waits for _engineLock, then assigns one of the four listed statuses; any other value
        /// leaves _status unchanged. Callers do not await it; when the lock is free, the assignment
        /// completes before the call returns.
        /// </summary>
        private async void UpdateUsageTrackerStatus(UsageTrackerStatus status)
        {
            await _engineLock.WaitAsync();

            switch (status)
            {
                case UsageTrackerStatus.Started:
                    _status = UsageTrackerStatus.Started;
                    break;

                case UsageTrackerStatus.Canceled:
                    _status = UsageTrackerStatus.Canceled;
                    break;

                case UsageTrackerStatus.Error:
                    _status = UsageTrackerStatus.Error;
                    break;

                case UsageTrackerStatus.Completed:
                    _status = UsageTrackerStatus.Completed;
                    break;
            }

            _engineLock.Release();
        }

        /// <summary>
        /// Refreshes the device's characteristics, loads the app's devices when nothing is
        /// selected, then copies the IP address of the first app device that matches. It returns
        /// true on a match and leaves the IP unchanged otherwise.
        /// </summary>
        private async Task<bool> ResolveDeviceIpAddressAndStatus(
            SmartAppDeviceDataContract discoveredDevice)
        {
            bool resolved = false;

            await _deviceManager.GetProductCharacteristics(
                discoveredDevice,
                discoveredDevice.ModelName,
                false,
                false,
                true);

            _logger.LogInfo(LogLevel.SecureDiagnostic, $"ResolveDeviceIpAddressAndStatus: discoveredDevice = {discoveredDevice}");

            if (_deviceManager.SelectedItem == null)
            {
                await _deviceManager.LoadApplicationDevicesAsync(true, false);
            }

            foreach (DeviceDataContract recentDevice in _deviceManager.AppUserDevices)
            {
                _logger.LogInfo(LogLevel.SecureDiagnostic, $"ResolveDeviceIpAddressAndStatus: recentDevice = {recentDevice}");
                // A match is an equal ModelSeriesName together with an equal ModelName, or an
                // equal DisplayName on its own. The first match wins.
                if ((recentDevice.ModelSeriesName == discoveredDevice.ModelSeriesName &&
                     recentDevice.ModelName == discoveredDevice.ModelName) ||
                     recentDevice.DisplayName == discoveredDevice.DisplayName)
                {
                    resolved = true;
                    discoveredDevice.IpAddress = recentDevice.IpAddress;
                    break;
                }
            }

            return resolved;
        }
    }
}
