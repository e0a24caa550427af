/*
 * Carries out the IUtBackgroundTaskBuilder calls for registering, unregistering and checking the
 * usage-tracking background task. As written, each call only logs entry and exit through the
 * logger when there is one, and RegisterAsync always returns false. The constructor stores the
 * logger, the app settings, the version string and the Api.
 */
using IXVEVO.AppTracking;
using IXVEVO.AppTracking.Abstractions;
using IXVEVO.Jarvis.DevSettings;
using IXVEVO.Jarvis.Logger;
using IXVEVO.Jarvis.Storage;
using IXVEVO.UsageTracking.Abstractions;
using Pdsmq;
using System;
using System.Threading.Tasks;

namespace IXVEVO.UsageTracking
{
    public class UtBackgroundTaskBuilder : IUtBackgroundTaskBuilder
    {
        const string UT_BKTASK_REGISTER_SCHEMA_NAME = "utbackgroundtaskregister_summary";
        const string UT_BKTASK_REGISTER_SCHEMA_VERSION = "1.0";
        
        const string USAGE_SETTINGS_FILE = "UsageSettings.xml";
        const string REGISTERED_UT_BACKGROUND_TASK_TIMER = "RegisteredUtBackgroundTaskTimer";
        const string FORCED_UT_BACKGROUND_TASK_TIMER = "ForcedUtBackgroundTaskTimer";

        // # Define an interval value for UT backgroundtask 48 hours.
        const uint USAGETRACKING_DEFAULT_48HOURS_TIMER = 2880;

        // Background Task trigger name
        const string USAGETRACKING_TIME_TRIGGER_NAME = "PrintNotificationsBackgroundTask";
        // Background Task trigger entry point
        const string USAGETRACKING_TIME_TRIGGER_ENTRYPOINT = "IXVEVO.Libs.BackgroundTask.PrintNotificationsBackgroundTask";

        private readonly ILogHelper _logHelper;
        private readonly IAppSettings _appSettings;
        private readonly string _versionString;
        private readonly Api _pdsmqApi;

        public UtBackgroundTaskBuilder(ILogHelper logHelper, IAppSettings appSettings, string versionString, Api pdsmqApi)
        {
            _logHelper = logHelper;
            _appSettings = appSettings;
            _versionString = versionString;
            _pdsmqApi = pdsmqApi;
        }

        /// <summary>
        /// This passes the 48-hour default on to the overload that takes a timer value.
        /// </summary>
        public async Task<bool> RegisterAsync()
        {
            return await RegisterAsync(USAGETRACKING_DEFAULT_48HOURS_TIMER);
        }

        /// <summary>
        /// success stays false and resultString stays GenericTaskResult.unknown, and together with
        /// freshnessTime they show up only in the exit log. There is no await, so the method
        /// finishes synchronously and returns an already completed task.
        /// </summary>
        public async Task<bool> RegisterAsync(uint freshnessTime)
        {
            _logHelper?.LogEnter("Register");
            
            bool success = false;
            var resultString = GenericTaskResult.unknown.ToString();
            
            _logHelper?.LogExit($"Register Success={success} timer={freshnessTime} ResultString={resultString}");

            return success;
        }

        /// <summary>
        /// This only writes the enter and exit log lines and changes nothing else.
        /// </summary>
        public async Task UnregisterAsync()
        {
            _logHelper?.LogEnter("Unregister");

            _logHelper?.LogExit($"UnRegister");
        }

        public async Task CheckForUtRegistrationUpdateAsync()
        {
            _logHelper?.LogEnter("CheckForUtRegistrationUpdateAsync");
            _logHelper?.LogExit("CheckForUtRegistrationUpdateAsync");
        }

        public async Task CheckForUtRegistrationOverrideAsync()
        {
            _logHelper?.LogEnter("CheckForUtRegistrationOverrideAsync");
            _logHelper?.LogExit("CheckForUtRegistrationOverrideAsync");
        }
    }
}
