/*
 * Decides whether a device's usage data is due for upload, sends it through the Pdsmq Api, and
 * records the upload time and page count for each device in UsageSettings.xml through
 * IAppSettings. Each setting key is the device id followed by a fixed suffix, so "dev1" uses
 * "dev1LastUploadTime" and "dev1LastUploadPageCount". IsTimeToUpload reads the time that
 * UploadUsageData writes, which ties the 48-hour rule to successful uploads. Disposing flushes the
 * Api while the caller waits, with a 10000 ms timeout.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading.Tasks;

using IXVEVO.Jarvis.Logger;
using Pdsmq;
using IXVEVO.Jarvis.Storage;
using IXVEVO.Jarvis.DevSettings;

namespace IXVEVO.UsageTracking
{
    public class UsageTrackerHelper : IXVEVO.UsageTracking.Abstractions.IUsageTrackerHelper, IDisposable
    {
        private const string LAST_UPLOAD_TIME = "LastUploadTime";
        private const string LAST_UPLOAD_PAGE_COUNT = "LastUploadPageCount";
        private const string USAGE_SETTINGS_FILE = "UsageSettings.xml";

        /// <summary>
        /// If a setting with this exact name exists, IsTimeToUpload returns true wherever it
        /// appears in the list, because the loop sets true and stops there.
        /// </summary>
        private const string FORCED_TIME_TO_UPLOAD = "ForcedTimeToUpload"; // Dev debugging only

        private bool _isDisposed = false;
        private readonly ILogHelper _logger;
        private readonly Api _pdsmqApi;
        private readonly IAppSettings _appSettings;
        private readonly string _versionString;

        public UsageTrackerHelper(ILogHelper logger, IAppSettings appSettings, Api pdsmqApi, string versionString)
        {
            _logger = logger;
            _pdsmqApi = pdsmqApi;
            _appSettings = appSettings;
            _versionString = versionString;
        }

        ~UsageTrackerHelper()
        {
            Dispose(false);
        }

        #region Dispose
        /// <summary>
        /// Only the first call flushes. The finalizer passes false, so collection without Dispose
        /// never flushes.
        /// </summary>
        public void Dispose()
        {
            if (!_isDisposed)
            {
                // Dispose of managed resources.
                this.Dispose(true);
                // Suppress finalization.
                GC.SuppressFinalize(this);

                _isDisposed = true;
            }
        }

        protected virtual void Dispose(bool disposing)
        {
            // Dispose of any managed objects here.
            if (disposing)
            {
                // Dispose of managed resources.
                try
                {
                    // The flush runs on the thread pool and the caller waits for it, so it does
                    // not need to resume on the caller's context. Its exceptions are logged and
                    // not rethrown.
                    Task.Run(() => _pdsmqApi.FlushAsync(10000)).GetAwaiter().GetResult();
                }
                catch (Exception e)
                {
                    _logger?.LogException("Dispose exception", e);
                }
            }
        }
        #endregion

        #region IUsageTrackerHelper interface
        /// <summary>
        /// The result starts as true and turns false only for a stored tick value under 48 hours
        /// old. A value stored 24 hours ago gives 24 &lt; 48 and returns false, while one from 50
        /// hours ago stays true. A value that won't parse, a missing entry or a settings read error
        /// leaves it true.
        /// </summary>
        public async Task<bool> IsTimeToUpload(string deviceId) 
        {
            _logger?.LogEnter("IsTimeToUpload");

            bool isTimeToUpload = true;
            try
            {
                var appSettings = await _appSettings.GetAppSettingsList(USAGE_SETTINGS_FILE);
                if (appSettings != null && appSettings.Count > 0)
                {
                    var searchKey = deviceId + LAST_UPLOAD_TIME;
                    foreach (var setting in appSettings)
                    {
                        if (setting.SettingName == searchKey)
                        {
                            long lastUploadUTCTime  = 0;

                            if (long.TryParse(setting.SettingValue, out lastUploadUTCTime))
                            {
                                // The difference is in ticks of 100 ns and not in seconds, and the
                                // TimeSpan constructor reads it that way. It is measured with the
                                // same local DateTime.Now clock that UploadUsageData writes.
                                long secondsLastUploadFromNow = DateTime.Now.Ticks - lastUploadUTCTime;
                                TimeSpan timeSpan = new TimeSpan(secondsLastUploadFromNow);

                                if (timeSpan.TotalHours < 48)
                                {
                                    isTimeToUpload = false;
                                }
                            }
                        }
                        else if (setting.SettingName == FORCED_TIME_TO_UPLOAD)
                        {
                            // Dev debugging only
                            isTimeToUpload = true;
                            break;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                _logger?.LogException("IsTimeToUpload exception", e);
            }

            _logger?.LogExit($"isTimeToUpload = {isTimeToUpload}"); 

            return isTimeToUpload;
        }

        /// <summary>
        /// This returns "0" when the device has no stored page count. Otherwise it returns the
        /// stored text, without parsing it.
        /// </summary>
        public async Task<string> GetLastPageCount(string deviceId)
        {
            var resultString = "0";
            var appSettings = await _appSettings.GetAppSetting(USAGE_SETTINGS_FILE, deviceId + LAST_UPLOAD_PAGE_COUNT);
            if (appSettings != null)
            {
                resultString = appSettings.SettingValue;
            }
            return resultString;
        }

        /// <summary>
        /// The data goes out first and the time and page count are saved afterwards. If sending
        /// throws, nothing is saved, so IsTimeToUpload still returns true next time.
        /// </summary>
        public async Task UploadUsageData(IDictionary<string, string> kvps, string queueName, string deviceId, string devicePageCount)
        {
            await _pdsmqApi.TrackLedmDetailsAsync(kvps, "dev_detail_ledm");

            await _appSettings.SaveAppSetting(USAGE_SETTINGS_FILE, _versionString, deviceId + LAST_UPLOAD_TIME, DateTime.Now.Ticks.ToString());
            await _appSettings.SaveAppSetting(USAGE_SETTINGS_FILE, _versionString, deviceId + LAST_UPLOAD_PAGE_COUNT, devicePageCount);
        }

        /// <summary>
        /// This returns the SHA-1 of the UTF-8 bytes as 40 lowercase hex characters, two per byte
        /// because of "x2". Null or empty input returns an empty string.
        /// </summary>
        public string ComputeHash(string strMsg)
        {
            StringBuilder hash = new StringBuilder();

            if (!string.IsNullOrEmpty(strMsg))
            {
                Byte[] imgHash = System.Security.Cryptography.SHA1.Create().ComputeHash(Encoding.UTF8.GetBytes(strMsg));
                
                for (int i = 0; i < imgHash.Length; i++)
                {
                    hash.Append(imgHash[i].ToString("x2"));
                }
            }

            return hash.ToString();
        }
        #endregion IUsageTrackerHelper interface
    }
}
