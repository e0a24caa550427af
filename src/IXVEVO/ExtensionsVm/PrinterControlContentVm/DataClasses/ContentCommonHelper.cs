/*
 * Wraps an IAppSettings store with typed async getters and setters for consent, opt-in,
 * onboarding, store-review, scan-count and arbitrary named settings, each keyed by a string name
 * inside the store selected by AppSettingsXml. Every read, write and delete goes through
 * _optIntSemaphore, so at most one storage call from this instance runs at a time.
 * SaveAllOptinSettings also holds an outer _saveAllSemaphore and calls the single-setting savers,
 * each of which takes and releases the inner gate. Booleans are stored as bool.TrueString or
 * bool.FalseString and read back by exact comparison with bool.TrueString. Failures are logged and
 * turned into default results such as false, -1, null or empty. After opt-in changes,
 * TrackOptinChange reads the stored values back into a report for TrackerSingleton, and
 * TrackAppUsageDataOptin also switches the tracker's own opt-in state.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using IXVEVO.Jarvis.Logger;
using IXVEVO.Jarvis.Storage;
using IXVEVO.AppTracking.Abstractions;
using System.Threading;

namespace IXVEVO.ExtensionsVm.PrinterControlContentVm.DataClasses
{
    /// <summary>
    /// Both semaphores and the app-usage cache belong to the instance, so calls are serialized only
    /// among callers that share the same instance.
    /// </summary>
    public class ContentCommonHelper
    {
        /// <summary>
        /// Storage backend for every read, write and delete. The constructor rejects null, and
        /// nothing else assigns it.
        /// </summary>
        private IAppSettings _appSettings;
        /// <summary>
        /// Optional. Every use goes through ?., so a null helper turns off all logging without
        /// other effects.
        /// </summary>
        private ILogHelper _logHelper;
        /// <summary>
        /// Passed unchanged as the second argument of every SaveAppSetting call. Reads and deletes
        /// do not use it.
        /// </summary>
        private string _versionString;
        /// <summary>
        /// Single-slot gate around each storage call. SemaphoreSlim is not reentrant, so a method
        /// holding it must not call another member here that waits on it.
        /// WriteGrandfatheredInSetting and SavePiiDataTransmissionOptinSetting therefore release it
        /// before calling TrackOptinChange, which takes it again through GetAllOptinSettings.
        /// </summary>
        private readonly SemaphoreSlim _optIntSemaphore = new SemaphoreSlim(1);
        /// <summary>
        /// Serializes whole SaveAllOptinSettings runs. It is kept separate from _optIntSemaphore so
        /// the batch can hold it while each inner save takes and releases the other gate.
        /// </summary>
        private readonly SemaphoreSlim _saveAllSemaphore = new SemaphoreSlim(1);
        /// <summary>
        /// Last AppUsageDataOptin text this instance wrote successfully. It starts empty, which
        /// matches neither True nor False, so the first save always reaches storage. It is only set
        /// by SaveAppUsageDataOptinSetting and is never loaded from the store.
        /// </summary>
        private string _lastSavedAppDataOptinSetting = "";

        /// <summary>
        /// Only the store is required. The version string is kept as given and passed to every
        /// save.
        /// </summary>
        public ContentCommonHelper(IAppSettings appSettings, string versionString, ILogHelper logHelper = null)
        {
            if(appSettings == null)
            {
                throw new ArgumentNullException("appSettings");
            }

            _appSettings = appSettings;
            _versionString = versionString;
            _logHelper = logHelper;
        }

        /// <summary>
        /// Passed as the first argument of every storage call, so its value at call time decides
        /// which settings store is used. The constructor does not set it.
        /// </summary>
        public string AppSettingsXml { get; set; }

        /// <summary>
        /// Writes AppUsageDataOptin only when the new text differs from
        /// _lastSavedAppDataOptinSetting. Example: a first call with true writes True and caches
        /// it. A second call with true writes nothing and returns false, because saveResult keeps
        /// its initial value. A later call with false writes again. The cache changes only after a
        /// successful save, so a failed write is attempted again on the next call with the same
        /// value.
        /// </summary>
        public async Task<bool> SaveAppUsageDataOptinSetting(bool optInSettingToSave)
        {
            _logHelper?.LogEnter();

            bool saveResult = false;
            // bool.TrueString and bool.FalseString are "True" and "False", the exact text every
            // reader in this class compares against.
            string newSetting = optInSettingToSave ? bool.TrueString : bool.FalseString;

            if (newSetting != _lastSavedAppDataOptinSetting)
            {
                try
                {
                    await _optIntSemaphore.WaitAsync();

                    if (_appSettings != null)
                    {
                        saveResult = await _appSettings.SaveAppSetting(AppSettingsXml, _versionString, "AppUsageDataOptin", newSetting);

                        if (saveResult)
                        {
                            _lastSavedAppDataOptinSetting = newSetting;
                        }
                        else
                        {
                            _logHelper?.LogError("Failed to save AppUsageDataOptin setting.");
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Storage exceptions are logged and leave saveResult false. The finally still
                    // releases the gate.
                    _logHelper?.LogException("Something went wrong while saving the App settings.", ex); ;
                }
                finally
                {
                    _optIntSemaphore.Release();
                }
            }

            _logHelper?.LogExit();
            return saveResult;
        }

        /// <summary>
        /// Unlike the app-usage saver, this writes VirtualAlertsPromoOptin on every call with no
        /// cache check. It returns the store's result, or false after a logged exception.
        /// TrackOptinChange reports the stored value as optin_virtualalerts.
        /// </summary>
        public async Task<bool> SaveVirtualAlertsPromoOptinSetting(bool optInSettingToSave)
        {
            _logHelper?.LogEnter();

            bool saveResult = false;
            string newSetting = optInSettingToSave ? bool.TrueString : bool.FalseString;

            if (_appSettings != null)
            {
                await _optIntSemaphore.WaitAsync();

                try
                {
                    if (_appSettings != null)
                    {
                        saveResult = await _appSettings.SaveAppSetting(AppSettingsXml, _versionString, "VirtualAlertsPromoOptin", newSetting);

                        if (saveResult == false)
                        {
                            _logHelper?.LogError("Failed to save VirtualAlertsPromoOptin setting.");
                        }
                    }
                }
                catch (Exception ex)
                {
                    _logHelper?.LogException("Something went wrong while saving the App settings.", ex); ;
                }
                finally
                {
                    _optIntSemaphore.Release();
                }
            }

            _logHelper?.LogExit();
            return saveResult;
        }

        /// <summary>
        /// Writes PrinterBasedUsageTrackingOptin on every call. SaveAllOptinSettings discards this
        /// result, and TrackOptinChange does not read this key, so the value is stored but never
        /// reported from this class.
        /// </summary>
        public async Task<bool> SavePrinterBasedUsageTrackingSetting(bool optInSettingToSave)
        {
            _logHelper?.LogEnter();

            bool saveResult = false;
            string newSetting = optInSettingToSave ? bool.TrueString : bool.FalseString;

            if (_appSettings != null)
            {
                try
                {
                    await _optIntSemaphore.WaitAsync();

                    if (_appSettings != null)
                    {
                        saveResult = await _appSettings.SaveAppSetting(AppSettingsXml, _versionString, "PrinterBasedUsageTrackingOptin", newSetting);

                        if (saveResult == false)
                        {
                            _logHelper?.LogError("Failed to save PrinterTrackingOptin setting.");
                        }
                    }
                }
                catch (Exception ex)
                {
                    _logHelper?.LogException("Something went wrong while saving the App settings.", ex); ;
                }
                finally
                {
                    _optIntSemaphore.Release();
                }
            }

            _logHelper?.LogExit();
            return saveResult;
        }

        /// <summary>
        /// Writes WebServicesOptin on every call. TrackOptinChange reports the stored value as
        /// optin_webservices.
        /// </summary>
        public async Task<bool> SaveWebServicesOptinSetting(bool optInSettingToSave)
        {
            _logHelper?.LogEnter();

            bool saveResult = false;
            string newSetting = optInSettingToSave ? bool.TrueString : bool.FalseString;

            if (_appSettings != null)
            {
                await _optIntSemaphore.WaitAsync();

                try
                {
                    if (_appSettings != null)
                    {
                        saveResult = await _appSettings.SaveAppSetting(AppSettingsXml, _versionString, "WebServicesOptin", newSetting);

                        if (saveResult == false)
                        {
                            _logHelper?.LogError("Failed to save WebServicesOptin setting.");
                        }
                    }
                }
                catch (Exception ex)
                {
                    _logHelper?.LogException("Something went wrong while saving the App settings.", ex); ;
                }
                finally
                {
                    _optIntSemaphore.Release();
                }
            }

            _logHelper?.LogExit();
            return saveResult;
        }

        /// <summary>
        /// Writes PrinterRegistrationOptin on every call. TrackOptinChange recognises this key but
        /// sends nothing for it, so it does not appear among the report dimensions.
        /// </summary>
        public async Task<bool> SavePrinterRegistrationOptinSetting(bool optInSettingToSave)
        {
            _logHelper?.LogEnter();

            bool saveResult = false;
            string newSetting = optInSettingToSave ? bool.TrueString : bool.FalseString;

            if (_appSettings != null)
            {
                await _optIntSemaphore.WaitAsync();

                try
                {
                    if (_appSettings != null)
                    {
                        saveResult = await _appSettings.SaveAppSetting(AppSettingsXml, _versionString, "PrinterRegistrationOptin", newSetting);

                        if (saveResult == false)
                        {
                            _logHelper?.LogError("Failed to save PrinterRegistrationOptin setting.");
                        }
                    }
                }
                catch (Exception ex)
                {
                    _logHelper?.LogException("Something went wrong while saving the App settings.", ex); ;
                }
                finally
                {
                    _optIntSemaphore.Release();
                }
            }

            _logHelper?.LogExit();
            return saveResult;
        }

        /// <summary>
        /// Stores PrintLimitationAcknowledged as True or False with no cache check.
        /// GetPrintDocSupportedFilesAckSetting reads the same key back.
        /// </summary>
        public async Task<bool> SavePrintDocSupportedFilesAckSetting(bool valueSettingToSave)
        {
            _logHelper?.LogEnter();

            bool saveResult = false;
            string newSetting = valueSettingToSave ? bool.TrueString : bool.FalseString;

            await _optIntSemaphore.WaitAsync();

            try
            {
                if (_appSettings != null)
                {
                    saveResult = await _appSettings.SaveAppSetting(AppSettingsXml, _versionString, "PrintLimitationAcknowledged", newSetting);

                    if (saveResult == false)
                    {
                        _logHelper?.LogError("Failed to save print doc limitation setting.");
                    }
                }
            }
            catch (Exception ex)
            {
                _logHelper?.LogException("Something went wrong while saving the App settings.", ex); ;
            }
            finally
            {
                _optIntSemaphore.Release();
            }

            _logHelper?.LogExit();
            return saveResult;
        }

        /// <summary>
        /// Returns true only when PrintLimitationAcknowledged exists and equals exactly True. A
        /// missing key, any other text such as lowercase true, or a read that throws all give
        /// false.
        /// </summary>
        public async Task<bool> GetPrintDocSupportedFilesAckSetting()
        {
            _logHelper?.LogEnter(nameof(GetPrintDocSupportedFilesAckSetting));

            Setting printDocSupportedFilesAckSetting = null;

            bool result;

            await _optIntSemaphore.WaitAsync();

            try
            {
                printDocSupportedFilesAckSetting = await _appSettings.GetAppSetting(AppSettingsXml, "PrintLimitationAcknowledged");
            }
            catch (Exception ex)
            {
                _logHelper?.LogException("Exception ", ex);
            }
            finally
            {
                _optIntSemaphore.Release();
            }

            result = printDocSupportedFilesAckSetting != null && printDocSupportedFilesAckSetting.SettingValue == bool.TrueString;

            _logHelper?.LogExit($"returns {result}");

            return result;
        }

        /// <summary>
        /// Saves only the arguments that are non-null, so a null argument means "leave as stored".
        /// It returns true unless one of the tracked saves returns false. The printer-based
        /// tracking result is ignored and never affects the return value. This method holds
        /// _saveAllSemaphore while each inner save takes _optIntSemaphore. Because these are two
        /// different semaphores, the nesting does not block itself.
        /// </summary>
        public async Task<bool> SaveAllOptinSettings(bool? webServicesOptIn = null, bool? printerRegistrationOptIn = null, bool? virtualAlertsPromoOptIn = null, bool? appUsageDataOptIn = null, bool? printerBasedUsageTrackingOptIn = null, bool? alpacaCallResult = null)
        {
            _logHelper?.LogEnter();

            // Each result starts true, so an argument left null counts as success. Example:
            // passing only webServicesOptIn=true returns true exactly when that one save succeeds,
            // since the other three results stay true.
            bool webServicesResult = true;
            bool printerRegResult = true;
            bool virtualAlertsPromoResult = true;
            bool appUsageDataResult = true;

            if (_appSettings != null)
            {
                // The batch gate is released in the finally below, so a second batch waits until
                // this one has finished, including its tracking calls.
                await _saveAllSemaphore.WaitAsync();

                try
                {
                    // Saves run in this order: app usage, printer tracking, web services, printer
                    // registration, virtual alerts. Each saver takes and releases _optIntSemaphore
                    // on its own, so single-setting calls from other callers on this instance can
                    // run between the steps.
                    if (appUsageDataOptIn != null)
                    {
                        _logHelper?.LogInfo(LogLevel.Trace, $"appUsageDataOptIn.HasValue = {appUsageDataOptIn.Value}");
                        // If appUsageDataOptIn equals the cached last saved value,
                        // SaveAppUsageDataOptinSetting skips the write and returns false, and that
                        // false makes the whole batch return false.
                        appUsageDataResult = await SaveAppUsageDataOptinSetting(appUsageDataOptIn.Value);

                        // The optin status check reads the setting on a different thread and will fail if the optin modal hasn't been
                        // updated with the latest answer and saved. We want the optin modal to be updated on every successful API call
                        // and never on a false optin cache value. For now, we lock the last optin choice into a setting that can be
                        // referenced after offline caching has failed.
                        if (alpacaCallResult != null && !(bool)alpacaCallResult)
                        {
                            // Runs only when alpacaCallResult is false, and its result is
                            // discarded. The same false value also skips both tracking calls
                            // further down.
                            _ = await SaveTemporaryAlpacaValue(appUsageDataOptIn.Value);
                        }
                    }
                    else
                    {
                        _logHelper?.LogInfo(LogLevel.Trace, "appUsageDataOptIn no change");
                    }

                    if (printerBasedUsageTrackingOptIn != null)
                    {
                        _logHelper?.LogInfo(LogLevel.Trace, $"printerBasedUsageTrackingOptIn.HasValue = {printerBasedUsageTrackingOptIn.Value}");
                        _ = await SavePrinterBasedUsageTrackingSetting(printerBasedUsageTrackingOptIn.Value);
                    }
                    else
                    {
                        _logHelper?.LogInfo(LogLevel.Trace, "printerBasedUsageTrackingOptIn no change");
                    }

                    if (webServicesOptIn != null)
                    {
                        _logHelper?.LogInfo(LogLevel.Trace, $"webServicesOptIn.HasValue = {webServicesOptIn.Value}");
                        webServicesResult = await SaveWebServicesOptinSetting(webServicesOptIn.Value);
                    }
                    else
                    {
                        _logHelper?.LogInfo(LogLevel.Trace, "webServicesOptIn no change");
                    }

                    if (printerRegistrationOptIn != null)
                    {
                        _logHelper?.LogInfo(LogLevel.Trace, $"printerRegistrationOptIn.HasValue = {printerRegistrationOptIn.Value}");
                        printerRegResult = await SavePrinterRegistrationOptinSetting(printerRegistrationOptIn.Value);
                    }
                    else
                    {
                        _logHelper?.LogInfo(LogLevel.Trace, "printerRegistrationOptIn no change");
                    }

                    if (virtualAlertsPromoOptIn != null)
                    {
                        _logHelper?.LogInfo(LogLevel.Trace, $"virtualAlertsPromoOptIn.HasValue = {virtualAlertsPromoOptIn.Value}");
                        virtualAlertsPromoResult = await SaveVirtualAlertsPromoOptinSetting(virtualAlertsPromoOptIn.Value);
                    }
                    else
                    {
                        _logHelper?.LogInfo(LogLevel.Trace, "virtualAlertsPromoOptIn no change");
                    }

                    // Tracking runs when alpacaCallResult is null or true. Example:
                    // appUsageDataOptIn=false with alpacaCallResult=true saves the value and
                    // passes it to TrackAppUsageDataOptin. The same call with
                    // alpacaCallResult=false saves it, stores the backup value and reports
                    // nothing.
                    if (alpacaCallResult == null || (bool)alpacaCallResult)
                    {
                        // Only call TrackOptinChange when needed. No need to send it when nothing really changed,
                        // i.e. webServicesOptIn/printerRegistrationOptIn/virtualAlertsPromoOptIn/appUsageDataOptIn are all null
                        if ((appUsageDataOptIn != null) || (webServicesOptIn != null) || (printerRegistrationOptIn != null) || (virtualAlertsPromoOptIn != null))
                        {
                            // Only one tracker is called. TrackAppUsageDataOptin itself calls
                            // TrackOptinChange on every path except when the tracker and the new
                            // value are both true. Both calls come after the saves above have
                            // released _optIntSemaphore, which TrackOptinChange needs to read the
                            // settings back.
                            if (appUsageDataOptIn != null)
                            {
                                await TrackAppUsageDataOptin(appUsageDataOptIn.Value);
                            }
                            else
                            {
                                await TrackOptinChange();
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // The inner savers catch their own storage errors, so this catch sees
                    // exceptions from logging or tracking. Results not yet assigned keep their
                    // initial true.
                    _logHelper?.LogException("Something went wrong while saving the App settings.", ex); ;
                }
                finally
                {
                    _saveAllSemaphore.Release();
                }
            }

            _logHelper?.LogExit();
            return (webServicesResult && printerRegResult && virtualAlertsPromoResult && appUsageDataResult);
        }

        /// <summary>
        /// Writes the value under AlpacaPeptoBackupSetting using bool.ToString, which yields the
        /// same True or False text as the other savers. DeleteAlpacaBackupSetting removes it.
        /// Inside this class, SaveAllOptinSettings calls it only when alpacaCallResult is false.
        /// </summary>
        public async Task<bool> SaveTemporaryAlpacaValue(bool value)
        {

            _logHelper?.LogEnter();

            bool saveResult = false;

            await _optIntSemaphore.WaitAsync();

            try
            {
                saveResult = await _appSettings.SaveAppSetting(AppSettingsXml, _versionString, "AlpacaPeptoBackupSetting", value.ToString());

                if (saveResult == false)
                {
                    _logHelper?.LogError("Failed to save TemporaryAlpacaValue setting.");
                }
            }
            catch (Exception ex)
            {
                _logHelper?.LogException("Something went wrong when saving TemporaryAlpacaValue settings", ex);
            }
            finally
            {
                _optIntSemaphore.Release();
            }

            _logHelper?.LogExit();
            return saveResult;
        }

        /// <summary>
        /// Stores today's local midnight as a millisecond count. DateTime.Ticks counts
        /// 100-nanosecond units from DateTime.MinValue, and TicksPerMillisecond is 10,000, so this
        /// is not a Unix timestamp. One day is 864,000,000,000 ticks, so values for consecutive
        /// days differ by 86,400,000. Calls on the same local day store the same value.
        /// TrackOptinChange reports it as optin_basicfunctionality_date.
        /// </summary>
        public async Task<bool> SaveBasicPrivacyConsentDate()
        {
            _logHelper?.LogEnter();

            bool saveResult = false;

            await _optIntSemaphore.WaitAsync();
            
            try
            {
                saveResult = await _appSettings.SaveAppSetting(AppSettingsXml, _versionString, "BasicPrivacyConsentSaveDate", (DateTime.Today.Ticks/ TimeSpan.TicksPerMillisecond).ToString());

                if (saveResult == false)
                {
                    _logHelper?.LogError("Failed to save BasicPrivacyConsentSaveDate setting.");
                }
            }
            catch (Exception ex)
            {
                _logHelper?.LogException("Something went wrong when saving PrivacyConsentSaveDate settings", ex);
            }
            finally
            {
                _optIntSemaphore.Release();
            }

            _logHelper?.LogExit();
            return saveResult;
        }

        /// <summary>
        /// Stores AppUsageDataConsentSaveDate in the same millisecond unit as
        /// SaveBasicPrivacyConsentDate. For an upgrade the value comes from a hard-coded constant
        /// date, so every upgraded install stores the same number. Otherwise it is today's local
        /// midnight. TrackOptinChange reports it as optin_analytics_date.
        /// </summary>
        public async Task<bool> SavePeptoConsentDate(bool isUpgrade)
        {
            _logHelper?.LogEnter();

            bool saveResult = false;

            string dateString = null;
            await _optIntSemaphore.WaitAsync();

            try
            {
                if (isUpgrade)
                {
                    var dateAppIsPublished = ((Int64)new DateTime(2020, 01, 29).Ticks / TimeSpan.TicksPerMillisecond).ToString();
                    // if upgrade, upgrade date shows optin happened upon release of app
                    dateString = dateAppIsPublished;
                }
                else
                {
                    dateString = (DateTime.Today.Ticks / TimeSpan.TicksPerMillisecond).ToString();
                }

                saveResult = await _appSettings.SaveAppSetting(AppSettingsXml, _versionString, "AppUsageDataConsentSaveDate", dateString);

                if (saveResult == false)
                {
                    _logHelper?.LogError("Failed to save AppUsageDataConsentSaveDate setting.");
                }
            }
            catch (Exception ex)
            {
                _logHelper?.LogException("Something went wrong when saving AppUsageDataConsentSaveDate settings", ex);
            }
            finally
            {
                _optIntSemaphore.Release();
            }

            _logHelper?.LogExit();
            return saveResult;
        }

        /// <summary>
        /// Stores the given text unchanged under AlpacaPeptoUserConsentVersion. GetConsentVersion
        /// reads it back and turns a missing key into an empty string.
        /// </summary>
        public async Task<bool> SaveConsentVersion(string version)
        {
            _logHelper?.LogEnter();

            bool result = false;

            await _optIntSemaphore.WaitAsync();

            try
            {
                if (_appSettings != null)
                {
                    result = await _appSettings.SaveAppSetting(AppSettingsXml, _versionString, "AlpacaPeptoUserConsentVersion", version);

                    if (result == false)
                    {
                        _logHelper?.LogError("Failed to save ConsentVersion setting.");
                    }
                }
            }
            catch (Exception ex)
            {
                _logHelper?.LogException("Failed to save ConsentVersion settings", ex);
            }
            finally
            {
                _optIntSemaphore.Release();
            }

            _logHelper?.LogExit();

            return result;
        }

        /// <summary>
        /// Saves PIIDataTransmissionOptin as True or False, then reports all opt-in values through
        /// TrackOptinChange, even when the save failed. The report comes after the finally has
        /// released the gate, because TrackOptinChange waits on the same semaphore through
        /// GetAllOptinSettings.
        /// </summary>
        public async Task<bool> SavePiiDataTransmissionOptinSetting(bool optInSetting)
        {
            _logHelper?.LogEnter();

            bool result = false;

            await _optIntSemaphore.WaitAsync();

            try
            {
                if (_appSettings != null)
                {
                    result = await _appSettings.SaveAppSetting(AppSettingsXml, _versionString, "PIIDataTransmissionOptin", optInSetting.ToString());

                    if (result == false)
                    {
                        _logHelper?.LogError("Failed to save PIIDataTransmissionOptin setting.");
                    }
                }
            }
            catch (Exception ex)
            {
                _logHelper?.LogException("Failed to save Pii settings", ex);
            }
            finally
            {
                _optIntSemaphore.Release();
            }

            // follows same logic as all optin saves -- no function to report just 1 value
            if (_appSettings != null)
            {
                await TrackOptinChange();
            }

            _logHelper?.LogExit();

            return result;
        }

        /// <summary>
        /// Writes FirstAppLaunchComplete as True. GetFirstLaunchComplete reads the same key and
        /// treats only that exact text as complete.
        /// </summary>
        public async Task<bool> SetFirstLaunchComplete()
        {
            _logHelper?.LogEnter();

            bool saveResult = false;

            await _optIntSemaphore.WaitAsync();

            try
            {
                saveResult = await _appSettings.SaveAppSetting(AppSettingsXml, _versionString, "FirstAppLaunchComplete", bool.TrueString);

                if (saveResult == false)
                {
                    _logHelper?.LogError("Failed to save first launch complete setting.");
                }
            }
            catch (Exception ex)
            {
                _logHelper?.LogException("Something went wrong when saving First Launch Settings", ex);
            }
            finally
            {
                _optIntSemaphore.Release();
            }

            _logHelper?.LogExit();
            return saveResult;
        }

        /// <summary>
        /// Writes CustomerFeedbackComplete as True, which GetFeedbackQuestionsComplete reads back.
        /// </summary>
        public async Task<bool> SetFeedbackQuestionsComplete()
        {
            _logHelper?.LogEnter();

            bool saveResult = false;

            await _optIntSemaphore.WaitAsync();

            try
            {
                saveResult = await _appSettings.SaveAppSetting(AppSettingsXml, _versionString, "CustomerFeedbackComplete", bool.TrueString);

                if (saveResult == false)
                {
                    _logHelper?.LogError("Failed to save first launch complete setting.");
                }
            }
            catch (Exception ex)
            {
                _logHelper?.LogException("Failed to save Customer Feedback settings", ex);
            }
            finally
            {
                _optIntSemaphore.Release();
            }

            _logHelper?.LogExit();
            return saveResult;
        }

        /// <summary>
        /// Stores the current local time with DateTime.Now.ToString(), which uses the current
        /// culture's format. IsTimeToPromptStoreReviewAgain parses it with DateTime.Parse under the
        /// culture in effect at that time. The text reads back correctly only while the two formats
        /// agree; a failed parse makes that method return false.
        /// </summary>
        public async Task<bool> SetStoreReviewIgnoreFlagDate()
        {
            _logHelper?.LogEnter();

            bool setIgnoreDateResult = false;

            await _optIntSemaphore.WaitAsync();

            try
            {
                setIgnoreDateResult = await _appSettings.SaveAppSetting(AppSettingsXml, _versionString, "StoreReviewIgnoreDate", DateTime.Now.ToString());

                if (setIgnoreDateResult == false)
                {
                    _logHelper?.LogError("Failed to save ignore store review date setting.");
                }
            }
            catch (Exception ex)
            {
                _logHelper?.LogException("Failed to save Customer Feedback settings", ex);
            }
            finally
            {
                _optIntSemaphore.Release();
            }

            _logHelper?.LogExit();
            return setIgnoreDateResult;
        }


        /// <summary>
        /// Reads ScanSaveCompleteValue, increments it and writes it back under one hold of the
        /// gate, so overlapping calls on this instance cannot both read the same old count. Returns
        /// the new count, or -1 when the save fails or an exception occurs first.
        /// </summary>
        public async Task<int> IncrementScanSaveCompletedValue()
        {
            _logHelper?.LogEnter();

            int value = -1;

            await _optIntSemaphore.WaitAsync();

            try
            {
                Setting scanSaveCompleteValueSetting = await _appSettings.GetAppSetting(AppSettingsXml, "ScanSaveCompleteValue"); // null if doesnt exist
                if (scanSaveCompleteValueSetting != null)
                {
                    // Convert.ToInt32 throws for text that is not a whole number. The catch then
                    // leaves value at -1, and nothing is written.
                    value = Convert.ToInt32(scanSaveCompleteValueSetting.SettingValue);
                }

                // Example: a missing key leaves value at -1, which Math.Max raises to 0, so the
                // first stored count is 1. A stored 4 becomes 5. A stored negative number also
                // restarts at 1.
                value = Math.Max(0, value);
                value++;

                bool saveResult = await _appSettings.SaveAppSetting(AppSettingsXml, _versionString, "ScanSaveCompleteValue", value.ToString());

                if (saveResult == false)
                {
                    _logHelper?.LogError("Failed to increment successful scan save setting.");
                    // A failed write reports -1 even though the new count was computed, so callers
                    // never receive a count that was not stored.
                    value = -1;
                }
            }
            catch (Exception ex)
            {
                _logHelper?.LogException("Exception ", ex);
            }
            finally
            {
                _optIntSemaphore.Release();
            }

            _logHelper?.LogExit();
            return value;
        }

        /// <summary>
        /// Writes StoreReviewPromptCompleted as True. GetStoreReviewPromptComplete reads it back.
        /// </summary>
        public async Task<bool> SetStoreReviewPromptComplete()
        {
            _logHelper?.LogEnter();

            bool saveResult = false;

            await _optIntSemaphore.WaitAsync();

            try
            {
                saveResult = await _appSettings.SaveAppSetting(AppSettingsXml, _versionString, "StoreReviewPromptCompleted", bool.TrueString);

                if (saveResult == false)
                {
                    _logHelper?.LogError("Failed to save store review complete setting.");
                }
            }
            catch (Exception ex)
            {
                _logHelper?.LogException("Exception ", ex);
            }
            finally
            {
                _optIntSemaphore.Release();
            }

            _logHelper?.LogExit();
            return saveResult;
        }

        /// <summary>
        /// Writes PrintAnywhereAwarenessModalShown as True, which
        /// GetPrintAnywhereAwarenessModalComplete reads back.
        /// </summary>
        public async Task<bool> SetPrintAnywhereAwarenessModalComplete()
        {
            _logHelper?.LogEnter();

            bool saveResult = false;

            await _optIntSemaphore.WaitAsync();

            try
            {
                saveResult = await _appSettings.SaveAppSetting(AppSettingsXml, _versionString, "PrintAnywhereAwarenessModalShown", bool.TrueString);

                if (saveResult == false)
                {
                    _logHelper?.LogError("Failed to save store review complete setting.");
                }
            }
            catch (Exception ex)
            {
                _logHelper?.LogException("Exception ", ex);
            }
            finally
            {
                _optIntSemaphore.Release();
            }

            _logHelper?.LogExit();
            return saveResult;
        }

        /// <summary>
        /// Stores SmartTaskEnabledForAllPrinters as True or False. Returns the store's result, or
        /// false after a logged exception.
        /// </summary>
        public async Task<bool> SetSmartTaskEnableDisableForAllPrinters(bool setValue)
        {
            _logHelper?.LogEnter();

            bool saveResult = false;

            await _optIntSemaphore.WaitAsync();

            try
            {
                saveResult = await _appSettings.SaveAppSetting(AppSettingsXml, _versionString, "SmartTaskEnabledForAllPrinters", setValue ? bool.TrueString : bool.FalseString);

                if (saveResult == false)
                {
                    _logHelper?.LogError($"Failed to save Smart Task enable/disable setting to {setValue}");
                }
            }
            catch (Exception ex)
            {
                _logHelper?.LogException("Exception ", ex);
            }
            finally
            {
                _optIntSemaphore.Release();
            }

            _logHelper?.LogExit();
            return saveResult;
        }

        /// <summary>
        /// Writes GrandfatheredInLegacyUser and returns no result, so a failed save shows only in
        /// the log. TrackOptinChange is called after the finally has released the gate, because it
        /// waits on the same semaphore. Calling it while the gate is held would wait on itself
        /// forever.
        /// </summary>
        public async Task WriteGrandfatheredInSetting(bool setValue)
        {
            _logHelper?.LogEnter();

            bool settingSaved = false;

            await _optIntSemaphore.WaitAsync();

            try
            {
                _logHelper?.LogInfo(LogLevel.Info, $"SaveAppSetting {SettingKeys.GrandfatheredInLegacyUser} to {setValue}");

                settingSaved = await _appSettings.SaveAppSetting(AppSettingsXml, _versionString, "GrandfatheredInLegacyUser", setValue.ToString());

                if (settingSaved == false)
                {
                    _logHelper?.LogError("Failed to save app settings for GrandfatheredInLegacyUser ");
                }
            }
            catch (Exception ex)
            {
                _logHelper?.LogException("Exception ", ex);
            }
            finally
            {
                _optIntSemaphore.Release();
            }

            _logHelper?.LogExit();

            // will need to call trackoptinchange here as all the settings are technically resaved
            if (AppTracking.Abstractions.TrackerSingleton.Instance != null)
            {
                // Reported whenever a tracker instance exists, whether or not the save succeeded.
                // The stored value appears in the report as grandfatheredIn_flag.
                await TrackOptinChange();
            }
        }

        /// <summary>
        /// Returns true only when UserOnboardingCompleted holds exactly True. A missing key or a
        /// failed read returns false.
        /// </summary>
        public async Task<bool> IsUserOnboardingComplete()
        {
            _logHelper?.LogEnter();

            bool isUserOnboardingDone = false;

            await _optIntSemaphore.WaitAsync();

            try
            {
                Setting isUserOnboardingDoneSetting = await _appSettings.GetAppSetting(AppSettingsXml, "UserOnboardingCompleted");
                if (isUserOnboardingDoneSetting != null)
                {
                    isUserOnboardingDone = isUserOnboardingDoneSetting.SettingValue == bool.TrueString;
                    
                }
                _logHelper?.LogInfo(LogLevel.Info, $" {"UserOnboardingCompleted"} is {isUserOnboardingDone}");

            }
            catch (Exception ex)
            {
                _logHelper?.LogException("Exception ", ex);
            }
            finally
            {
                _optIntSemaphore.Release();
            }

            _logHelper?.LogExit($"ret {isUserOnboardingDone}");
            return isUserOnboardingDone;
        }

        /// <summary>
        /// Returns every setting the store lists for AppSettingsXml, not only opt-in ones, or null
        /// when the read throws. TrackOptinChange builds its report from this list.
        /// </summary>
        public async Task<List<Setting>> GetAllOptinSettings()
        {
            _logHelper?.LogEnter();

            List<Setting> allSettings = null;

            await _optIntSemaphore.WaitAsync();

            try
            {
                allSettings = await _appSettings.GetAppSettingsList(AppSettingsXml);
            }
            catch (Exception ex)
            {
                _logHelper?.LogException("Exception ", ex);
            }
            finally
            {
                _optIntSemaphore.Release();
            }

            _logHelper?.LogExit();
            return allSettings;
        }

        /// <summary>
        /// Returns the raw VirtualAlertsPromoOptin setting, or null when the key is missing or the
        /// read throws. The caller interprets its value.
        /// </summary>
        public async Task<Setting> GetVirtualAlertsPromoOptinSetting()
        {
            _logHelper?.LogEnter();

            Setting setting = null;

            await _optIntSemaphore.WaitAsync();

            try
            {
                setting = await _appSettings.GetAppSetting(AppSettingsXml, "VirtualAlertsPromoOptin");
            }
            catch (Exception ex)
            {
                _logHelper?.LogException("Exception ", ex);
            }
            finally
            {
                _optIntSemaphore.Release();
            }

            _logHelper?.LogExit();
            return setting;
        }

        /// <summary>
        /// Returns the stored AppUsageDataOptin setting, or null. It reads the store directly and
        /// does not consult _lastSavedAppDataOptinSetting.
        /// </summary>
        public async Task<Setting> GetAppUsageDataOptinSetting()
        {
            _logHelper?.LogEnter();

            Setting setting = null;

            await _optIntSemaphore.WaitAsync();

            try
            {
                setting = await _appSettings.GetAppSetting(AppSettingsXml, "AppUsageDataOptin");
            }
            catch (Exception ex)
            {
                _logHelper?.LogException("Exception ", ex);
            }
            finally
            {
                _optIntSemaphore.Release();
            }

            _logHelper?.LogExit();
            return setting;
        }

        /// <summary>
        /// Returns the PrinterBasedUsageTrackingOptin setting object, or null when it is absent or
        /// the read fails.
        /// </summary>
        public async Task<Setting> GetPrinterTrackingOptinSetting()
        {
            _logHelper?.LogEnter();

            Setting setting = null;

            await _optIntSemaphore.WaitAsync();

            try
            {
                setting = await _appSettings.GetAppSetting(AppSettingsXml, "PrinterBasedUsageTrackingOptin");
            }
            catch (Exception ex)
            {
                _logHelper?.LogException("Exception ", ex);
            }
            finally
            {
                _optIntSemaphore.Release();
            }

            _logHelper?.LogExit();
            return setting;
        }

        /// <summary>
        /// True only for a stored value of exactly True. A missing key or a read that throws gives
        /// false.
        /// </summary>
        public async Task<bool> GetFirstLaunchComplete()
        {
            _logHelper?.LogEnter();

            Setting setting = null;

            await _optIntSemaphore.WaitAsync();

            try
            {
                setting = await _appSettings.GetAppSetting(AppSettingsXml, "FirstAppLaunchComplete");
            }
            catch (Exception ex)
            {
                _logHelper?.LogException("Exception ", ex);
            }
            finally
            {
                _optIntSemaphore.Release();
            }

            _logHelper?.LogExit();
            return setting != null && setting.SettingValue == bool.TrueString;
        }

        /// <summary>
        /// Matches the True or False text written by SavePiiDataTransmissionOptinSetting. Any other
        /// value, a missing key or a failed read gives false.
        /// </summary>
        public async Task<bool> IsPiiDataTransmissionOptedIn()
        {
            _logHelper?.LogEnter();

            Setting setting = null;

            await _optIntSemaphore.WaitAsync();

            try
            {
                setting = await _appSettings.GetAppSetting(AppSettingsXml, "PIIDataTransmissionOptin");
            }
            catch (Exception ex)
            {
                _logHelper?.LogException("Exception ", ex);
            }
            finally
            {
                _optIntSemaphore.Release();
            }

            _logHelper?.LogExit();
            return setting != null && setting.SettingValue == bool.TrueString;
        }

        /// <summary>
        /// Returns the stored consent version, or an empty string when the key is missing or the
        /// read throws. GetSettingAsString returns null in the same case.
        /// </summary>
        public async Task<string> GetConsentVersion()
        {
            _logHelper?.LogEnter();

            Setting setting = null;

            await _optIntSemaphore.WaitAsync();

            try
            {
                setting = await _appSettings.GetAppSetting(AppSettingsXml, "AlpacaPeptoUserConsentVersion");
            }
            catch (Exception ex)
            {
                _logHelper?.LogException("Exception ", ex);
            }
            finally
            {
                _optIntSemaphore.Release();
            }

            _logHelper?.LogInfo(LogLevel.Info, "ConsentVersion was " + (setting != null ? setting.SettingValue : "null"));
            _logHelper?.LogExit();
            return setting != null ? setting.SettingValue : string.Empty;
        }

        /// <summary>
        /// Returns true only when CustomerFeedbackComplete holds exactly True, as written by
        /// SetFeedbackQuestionsComplete.
        /// </summary>
        public async Task<bool> GetFeedbackQuestionsComplete()
        {
            _logHelper?.LogEnter();

            Setting setting = null;

            await _optIntSemaphore.WaitAsync();

            try
            {
                setting = await _appSettings.GetAppSetting(AppSettingsXml, "CustomerFeedbackComplete");
            }
            catch (Exception ex)
            {
                _logHelper?.LogException("Exception ", ex);
            }
            finally
            {
                _optIntSemaphore.Release();
            }

            _logHelper?.LogExit();
            return setting != null && setting.SettingValue == bool.TrueString;
        }

        
        /// <summary>
        /// Returns the stored scan count, or -1 when none exists. int.Parse runs after the gate is
        /// released and outside the try, so a non-numeric stored value throws FormatException to
        /// the caller instead of returning -1.
        /// </summary>
        public async Task<int> GetScanSaveCompletedValue()
        {
            _logHelper?.LogEnter();

            Setting setting = null;

            await _optIntSemaphore.WaitAsync();

            try
            {
                setting = await _appSettings.GetAppSetting(AppSettingsXml, "ScanSaveCompleteValue");
            }
            catch (Exception ex)
            {
                _logHelper?.LogException("Exception ", ex);
            }
            finally
            {
                _optIntSemaphore.Release();
            }

            _logHelper?.LogExit();

            if(setting != null)
            {
                return int.Parse(setting.SettingValue);
            }
            else
            {
                return -1;
            }
        }

        /// <summary>
        /// Returns true only when StoreReviewPromptCompleted is exactly True. Any failure or
        /// missing key returns false.
        /// </summary>
        public async Task<bool> GetStoreReviewPromptComplete()
        {
            _logHelper?.LogEnter();

            Setting setting = null;

            await _optIntSemaphore.WaitAsync();

            try
            {
                setting = await _appSettings.GetAppSetting(AppSettingsXml, "StoreReviewPromptCompleted");
            }
            catch (Exception ex)
            {
                _logHelper?.LogException("Exception ", ex);
            }
            finally
            {
                _optIntSemaphore.Release();
            }

            bool result = setting != null && setting.SettingValue == bool.TrueString;

            _logHelper?.LogExit($"returns {result}");
            return result;
        }

        /// <summary>
        /// Decides whether the store-review prompt may be shown again, based on the
        /// StoreReviewIgnoreDate written by SetStoreReviewIgnoreFlagDate. A missing date gives
        /// true. A date that cannot be parsed gives false. Otherwise the result is true once at
        /// least 180 whole days have passed.
        /// </summary>
        public async Task<bool> IsTimeToPromptStoreReviewAgain()
        {
            _logHelper?.LogEnter();

            // Starts true, so if reading the setting throws, the outer catch leaves the prompt
            // allowed.
            bool ret = true;

            await _optIntSemaphore.WaitAsync();

            try
            {

                Setting ignoreStoreReviewDateSetting = await _appSettings.GetAppSetting(AppSettingsXml, "StoreReviewIgnoreDate");

                if (ignoreStoreReviewDateSetting != null)
                {
                    try
                    {
                        DateTime lastDate = DateTime.Parse(ignoreStoreReviewDateSetting.SettingValue);
                        TimeSpan diff = (DateTime.Now - lastDate);
                        // TimeSpan.Days counts whole days only. Example: an ignore date 179 days
                        // and 23 hours ago gives Days = 179 and false, while exactly 180 days ago
                        // gives true. A date in the future gives a negative difference and false.
                        if (diff.Days >= 180)
                        {
                            ret = true;
                        }
                        else
                        {
                            ret = false;
                        }
                    }
                    catch (Exception parseDateException)
                    {
                        _logHelper?.LogException("Caught Exception ", parseDateException);
                        // An unreadable date blocks the prompt rather than allowing it.
                        ret = false;
                    }
                }
                else
                {
                    ret = true;
                }
            }
            catch (Exception ex)
            {
                _logHelper?.LogException("Exception ", ex);
            }
            finally
            {
                _optIntSemaphore.Release();
            }

            _logHelper?.LogExit($"returns {ret}");
            return ret;
        }

        /// <summary>
        /// Returns true only when PrintAnywhereAwarenessModalShown is exactly True.
        /// </summary>
        public async Task<bool> GetPrintAnywhereAwarenessModalComplete()
        {
            _logHelper?.LogEnter();

            Setting setting = null;

            await _optIntSemaphore.WaitAsync();

            try
            {
                setting = await _appSettings.GetAppSetting(AppSettingsXml, "PrintAnywhereAwarenessModalShown");
            }
            catch (Exception ex)
            {
                _logHelper?.LogException("Exception ", ex);
            }
            finally
            {
                _optIntSemaphore.Release();
            }

            bool result = setting != null && setting.SettingValue == bool.TrueString;

            _logHelper?.LogExit($"returns {result}");
            return result;
        }

        /// <summary>
        /// Returns true only when SmartTaskEnabledForAllPrinters is exactly True. A missing key
        /// reads as disabled.
        /// </summary>
        public async Task<bool> GetSmartTaskEnableDisableForAllPrinters()
        {
            _logHelper?.LogEnter();

            Setting setting = null;

            await _optIntSemaphore.WaitAsync();

            try
            {
                setting = await _appSettings.GetAppSetting(AppSettingsXml, "SmartTaskEnabledForAllPrinters");
            }
            catch (Exception ex)
            {
                _logHelper?.LogException("Exception ", ex);
            }
            finally
            {
                _optIntSemaphore.Release();
            }

            _logHelper?.LogExit();
            return setting != null && setting.SettingValue == bool.TrueString;
        }

        /// <summary>
        /// Asks the store to delete the whole settings file for AppSettingsXml and returns its
        /// answer. Execution falls through to return false only when the delete throws.
        /// </summary>
        public async Task<bool> DeleteSettingsFile()
        {
            _logHelper?.LogEnter();

            bool deleted = false;

            await _optIntSemaphore.WaitAsync();

            try
            {
                // Returning from inside the try still runs the finally, so the gate is released
                // before the caller sees the value. LogExit below runs only on the exception path.
                return await _appSettings.DeleteSettingsFile(AppSettingsXml);
            }
            catch (Exception ex)
            {
                _logHelper?.LogException("Exception ", ex);
            }
            finally
            {
                _optIntSemaphore.Release();
            }

            _logHelper?.LogExit();
            return deleted;
        }

        /// <summary>
        /// Removes AlpacaPeptoBackupSetting, written by SaveTemporaryAlpacaValue. Returns the
        /// store's answer, or false after a logged exception.
        /// </summary>
        public async Task<bool> DeleteAlpacaBackupSetting()
        {
            _logHelper?.LogEnter();

            bool deleted = false;

            await _optIntSemaphore.WaitAsync();

            try
            {
                return await _appSettings.DeleteAppSetting(AppSettingsXml, "AlpacaPeptoBackupSetting");
            }
            catch (Exception ex)
            {
                _logHelper?.LogException("Exception ", ex);
            }
            finally
            {
                _optIntSemaphore.Release();
            }

            _logHelper?.LogExit();
            return deleted;
        }

        // ****************************************************************
        // Following methods are used for general setting in app settings
        // ****************************************************************
        public async Task<bool> SaveSetting(string name, bool setting)
        {
            _logHelper?.LogEnter(name);

            bool result = false;
            // Stores True or False so that GetSettingAsBool, which compares with bool.TrueString,
            // reads it back. The string overload does no conversion, so SaveSetting(name, "true")
            // would later read as false.
            string newSetting = setting ? bool.TrueString : bool.FalseString;

            if (_appSettings != null)
            {
                await _optIntSemaphore.WaitAsync();

                try
                {
                    result = await _appSettings.SaveAppSetting(AppSettingsXml, _versionString, name, newSetting);

                    if (result == false)
                    {
                        _logHelper?.LogError("Failed to save Boolean setting.");
                    }
                }
                catch (Exception ex)
                {
                    _logHelper?.LogException("GetBooleanSetting Exception ", ex);
                }
                finally
                {
                    _optIntSemaphore.Release();
                }
            }

            _logHelper?.LogExit(name);

            return result;
        }

        /// <summary>
        /// Exact, case-sensitive match with True. A missing key, a failed read, or text such as 1
        /// or yes gives false.
        /// </summary>
        public async Task<bool> GetSettingAsBool(string name)
        {
            _logHelper?.LogEnter(name);

            Setting setting = null;

            await _optIntSemaphore.WaitAsync();

            try
            {
                setting = await _appSettings.GetAppSetting(AppSettingsXml, name);
            }
            catch (Exception ex)
            {
                _logHelper?.LogException("GetBooleanSetting Exception ", ex);
            }
            finally
            {
                _optIntSemaphore.Release();
            }

            _logHelper?.LogExit(name);
            return setting != null && setting.SettingValue == bool.TrueString;
        }

        /// <summary>
        /// Stores the number as int.ToString text, the form that GetSettingAsInt and
        /// IncrementScanSaveCompletedValue parse back.
        /// </summary>
        public async Task<bool> SaveSetting(string name, int setting)
        {
            _logHelper?.LogEnter(name);

            bool result = false;

            if (_appSettings != null)
            {
                await _optIntSemaphore.WaitAsync();

                try
                {
                    result = await _appSettings.SaveAppSetting(AppSettingsXml, _versionString, name, setting.ToString());

                    if (result == false)
                    {
                        _logHelper?.LogError("Failed to save Integer setting.");
                    }
                }
                catch (Exception ex)
                {
                    _logHelper?.LogException("GetBooleanSetting Exception ", ex);
                }
                finally
                {
                    _optIntSemaphore.Release();
                }
            }

            _logHelper?.LogExit(name);
            return result;
        }

        /// <summary>
        /// Returns -1 for a missing key, which cannot be told apart from a stored -1. As in
        /// GetScanSaveCompletedValue, int.Parse runs outside the try, so non-numeric text throws to
        /// the caller.
        /// </summary>
        public async Task<int> GetSettingAsInt(string name)
        {
            _logHelper?.LogEnter(name);

            Setting setting = null;

            await _optIntSemaphore.WaitAsync();

            try
            {
                setting = await _appSettings.GetAppSetting(AppSettingsXml, name);
            }
            catch (Exception ex)
            {
                _logHelper?.LogException("GetIntegerSetting Exception ", ex);
            }
            finally
            {
                _optIntSemaphore.Release();
            }

            _logHelper?.LogExit(name);

            if (setting != null)
            {
                return int.Parse(setting.SettingValue);
            }
            else
            {
                return -1;
            }
        }

        /// <summary>
        /// Stores the text unchanged, with no conversion to True or False. Whether a boolean reader
        /// sees true depends on the exact casing passed in.
        /// </summary>
        public async Task<bool> SaveSetting(string name, string setting)
        {
            _logHelper?.LogEnter(name);

            bool result = false;

            if (_appSettings != null)
            {
                await _optIntSemaphore.WaitAsync();

                try
                {
                    result = await _appSettings.SaveAppSetting(AppSettingsXml, _versionString, name, setting);

                    if (result == false)
                    {
                        _logHelper?.LogError("Failed to save string setting.");
                    }
                }
                catch (Exception ex)
                {
                    _logHelper?.LogException("GetBooleanSetting Exception ", ex);
                }
                finally
                {
                    _optIntSemaphore.Release();
                }
            }

            _logHelper?.LogExit(name);
            return result;
        }

        /// <summary>
        /// Returns the raw text, or null when the key is missing or the read throws.
        /// </summary>
        public async Task<string> GetSettingAsString(string name)
        {
            _logHelper?.LogEnter(name);

            Setting setting = null;

            await _optIntSemaphore.WaitAsync();

            try
            {
                setting = await _appSettings.GetAppSetting(AppSettingsXml, name);
            }
            catch (Exception ex)
            {
                _logHelper?.LogException("GetStringSetting Exception ", ex);
            }
            finally
            {
                _optIntSemaphore.Release();
            }

            _logHelper?.LogExit(name);
            return setting != null ? setting.SettingValue : null;
        }

        /// <summary>
        /// True when the store returns a Setting for the name, whatever its value. A read that
        /// throws also gives false.
        /// </summary>
        public async Task<bool> SettingExists(string name)
        {
            _logHelper?.LogEnter(name);

            Setting setting = null;

            await _optIntSemaphore.WaitAsync();

            try
            {
                setting = await _appSettings.GetAppSetting(AppSettingsXml, name);
            }
            catch (Exception ex)
            {
                _logHelper?.LogException("SettingExists Exception ", ex);
            }
            finally
            {
                _optIntSemaphore.Release();
            }

            _logHelper?.LogExit(name);
            return setting != null;
        }

        /// <summary>
        /// Returns the Setting object itself, or null when it is missing or the read throws.
        /// </summary>
        public async Task<Setting> GetSetting(string name)
        {
            _logHelper?.LogEnter(name);

            Setting setting = null;

            await _optIntSemaphore.WaitAsync();

            try
            {
                setting = await _appSettings.GetAppSetting(AppSettingsXml, name);
            }
            catch (Exception ex)
            {
                _logHelper?.LogException("GetSetting Exception ", ex);
            }
            finally
            {
                _optIntSemaphore.Release();
            }

            _logHelper?.LogExit(name);
            return setting;
        }

        /// <summary>
        /// Same pattern as DeleteSettingsFile but for one key. The store's answer is returned from
        /// inside the try, and false is returned only after a logged exception.
        /// </summary>
        public async Task<bool> DeleteSetting(string name)
        {
            _logHelper?.LogEnter(name);

            bool deleted = false;

            await _optIntSemaphore.WaitAsync();

            try
            {
                   return await _appSettings.DeleteAppSetting(AppSettingsXml, name);
            }
            catch (Exception ex)
            {
                _logHelper?.LogException("DeleteSetting Exception ", ex);
            }
            finally
            {
                _optIntSemaphore.Release();
            }

            _logHelper?.LogExit(name);
            return deleted;
        }

        /// <summary>
        /// Builds the opt-in report from what is stored, not from any caller's arguments, so it
        /// must run after the related saves have completed. It takes _optIntSemaphore through
        /// GetAllOptinSettings, so callers must not hold that gate. A failed list read is already
        /// caught there and yields null, while errors from the tracker call reach the caller.
        /// </summary>
        private async Task TrackOptinChange()
        {
            // optin setting dimensions uses versioning here
            string optinBasicFunctionalityDate = null;
            string optinAnalyticsDate = null;
            string optinAnalytics = null;
            string optinVirtualAlerts = null;
            string optinServices = null;
            string optinWebServices = null;
            string grandfatheredIn = null;

            List<Setting> allSettings = await GetAllOptinSettings();

            if (allSettings != null)
            {
                // When a name occurs more than once, the last occurrence wins.
                // PrinterRegistrationOptin and any unlisted key are passed over without being
                // stored.
                foreach (var setting in allSettings)
                {
                    switch (setting.SettingName)
                    {
                        case "BasicPrivacyConsentSaveDate":
                            optinBasicFunctionalityDate = setting.SettingValue;
                            break;

                        case "AppUsageDataConsentSaveDate":
                            optinAnalyticsDate = setting.SettingValue;
                            break;

                        case "AppUsageDataOptin":
                            optinAnalytics = setting.SettingValue;
                            break;

                        case "VirtualAlertsPromoOptin":
                            optinVirtualAlerts = setting.SettingValue;
                            break;

                        case "PIIDataTransmissionOptin":
                            optinServices = setting.SettingValue;
                            break;

                        case "WebServicesOptin":
                            optinWebServices = setting.SettingValue;
                            break;

                        case "PrinterRegistrationOptin":
                            break;

                        case "GrandfatheredInLegacyUser":
                            grandfatheredIn = setting.SettingValue;
                            break;

                        default:
                            break;
                    }
                }
            }

            // if any of these are null, technically that means the user is still choosing - setting them to unknown makes splitting this possible in reports
            Dictionary<string, string> optinAppDimensions = new Dictionary<string, string>
            {
                { "optin_basicfunctionality_date", (!string.IsNullOrEmpty(optinBasicFunctionalityDate) ? optinBasicFunctionalityDate : "unknown") },
                { "optin_analytics_date", (!string.IsNullOrEmpty(optinAnalyticsDate) ? optinAnalyticsDate : "unknown") },
                { "optin_analytics", (!string.IsNullOrEmpty(optinAnalytics) ? optinAnalytics : "unknown") },
                { "optin_virtualalerts", (!string.IsNullOrEmpty(optinVirtualAlerts) ? optinVirtualAlerts : "unknown") },
                { "optin_services", (!string.IsNullOrEmpty(optinServices) ? optinServices : "unknown") },
                { "optin_webservices", (!string.IsNullOrEmpty(optinWebServices) ? optinWebServices : "unknown") },
                { "grandfatheredIn_flag", (!string.IsNullOrEmpty(grandfatheredIn) ? grandfatheredIn : "unknown") }
            };

            // The dictionary always holds all seven keys, with null or empty values sent as
            // unknown. Example: before any consent date is saved, optin_basicfunctionality_date
            // and optin_analytics_date are both unknown. When allSettings is null, every dimension
            // is unknown. This call is not awaited, and nothing is sent when no tracker instance
            // exists.
            TrackerSingleton.Instance?.PdsmqApi.ReportGeneratedAsync("cscr", "gotham", "report_optin", "1.3", optinAppDimensions, null);
        }


        /// <summary>
        /// Track Send Diagnostics setting
        /// </summary>
        private async Task TrackAppUsageDataOptin(bool appUsageDataOptInValue)
        {
            // Compares the new choice with the tracker's current opt-in from GetUserOptIn and
            // takes one of four paths: differs and false, differs and true, same and false, same
            // and true. Only the first is awaited here. The second and third run as unawaited
            // Task.Run work, and the fourth does nothing. In each path that reports,
            // TrackOptinChange runs while the tracker is opted in: before switching off in the
            // first path, and after switching on in the others.
            _logHelper?.LogEnter(nameof(TrackAppUsageDataOptin));

            try
            {
                // optin has changed from what is currently saved in productsettings
                if (TrackerSingleton.GetUserOptIn() != appUsageDataOptInValue)
                {
                    // move to false needs to go through old ways -- sending optinchange
                    if (appUsageDataOptInValue == false)
                    {
                        // Calling the big optin report call, one concise method to change our settings ASAP
                        await TrackOptinChange();

                        // The report above is sent before the opt-out. The tracker is then
                        // switched off and flushed, and a flush error is logged without undoing
                        // the opt-out.
                        if (AppTracking.Abstractions.TrackerSingleton.Instance != null)
                        {
                            // *technically* this needs to match the precedent of settings in productsettings.plist, so one source of truth. Any changes without saving to file with save all options is considered optin changes lost
                            await IXVEVO.AppTracking.Abstractions.TrackerSingleton.SetUserOptInAsync(appUsageDataOptInValue, false);

                            try
                            {
                                if (TrackerSingleton.Instance != null)
                                {
                                    await TrackerSingleton.Instance.PdsmqApi.FlushAsync(10000);
                                }
                            }
                            catch (Exception flushEx)
                            {
                                _logHelper?.LogException("", flushEx);
                            }
                        }
                    }
                    else if (appUsageDataOptInValue == true)
                    {
                        // Off of UI thread to avoid blocking operations on the main thread.
                        Task.Run(async () =>
                        {
                            // The tracker is switched on before the report so the report and the
                            // system information are sent while opted in. Only the tracking and
                            // flush calls are inside the inner try. Because the task is not
                            // awaited, a failure in the first two calls ends the task without
                            // reaching the outer catch.
                            await IXVEVO.AppTracking.Abstractions.TrackerSingleton.SetUserOptInAsync(appUsageDataOptInValue, false);
                            await TrackOptinChange();

                            try
                            {
                                // report system information, then flush
                                if (TrackerSingleton.Instance != null)
                                {
                                    // Track anonymous System Information report (need to do it again after sign in to be attatched to account)
                                    await TrackerSingleton.Instance.PdsmqApi.TrackSystemInformationAsync();

                                    await TrackerSingleton.Instance.PdsmqApi.FlushAsync(10000);
                                }
                            }
                            catch (Exception trackingEx)
                            {
                                _logHelper?.LogException("", trackingEx);
                            }
                        }).ConfigureAwait(false);
                    }

                }
                else 
                { 
                    // Same optin, report optin change toggling to true. Done only so when opting out then in it's recorded, so we can see when a user opts in a second/third time
                    if (appUsageDataOptInValue == false)
                    {
                        // This runs only when the tracker already reports false and the user chose
                        // false again. It sends opt_in=true, then the full report, then
                        // opt_in=false, flushing after each state so both transitions leave the
                        // queue in order. The tracker ends up opted out, matching the saved value.
                        // The work is not awaited. Errors inside it are logged, and the opt-out
                        // step still runs when the opt-in report fails.
                        Task.Run(async () =>
                        {
                            try
                            {
                                await TrackerSingleton.SetUserOptInAsync(true, true);                  // Report opt_in=true as if user became opted in (bypasses GetUserOptIn() == optin check)
                                await TrackOptinChange();                                              // Also update all other optin settings like actually becoming opted in
                                await TrackerSingleton.FlushAsync(10000);
                            }
                            catch (Exception reportEx)
                            {
                                _logHelper?.LogException("", reportEx);
                            }

                            try
                            {
                                await TrackerSingleton.SetUserOptInAsync(false, false);                // Report opt_in=false same as before (bypasses GetUserOptIn() == optin check)
                                await TrackerSingleton.FlushAsync(10000);
                            }
                            catch (Exception optOutEx)
                            {
                                _logHelper?.LogException("", optOutEx);
                            }
                        }).ConfigureAwait(false);
                    }
                }
            }
            catch (Exception ex)
            {
                // Only exceptions raised before any background task starts reach this catch, such
                // as from GetUserOptIn or the awaited opt-out path.
                _logHelper?.LogException($"TrackAppUsageDataOptin in ContentCommonHelper failed. Exception: ", ex);
            }

            _logHelper?.LogExit(nameof(TrackAppUsageDataOptin));
        }
    }
}
