/*
 * Keeps one registered tracker for the whole process and gives it out through Instance only while
 * the user has opted in to usage data. Register stores the tracker, its on-ramp startup arguments
 * and the opt-in flag, so it has to run before anything else here. SetUserOptInAsync then starts
 * or shuts down the tracker's Pdsmq Api and publishes or clears Instance to match the new choice.
 * StartupAsync, ShutdownAsync, FlushAsync and GetAppDeployedUuid go to the registered tracker
 * whatever the opt-in state, and each does nothing when no tracker is registered.
 */
using Pdsmq;
using System.Threading.Tasks;

namespace IXVEVO.AppTracking.Abstractions
{
    public class TrackerSingleton
    {
        /// <summary>
        /// The tracker always stays here once Register has run, so the calls that pass work to it
        /// reach it even when the user has opted out.
        /// </summary>
        private static ITracker _instance = null as ITracker;
        /// <summary>
        /// This is the value Instance returns. It holds the same tracker as _instance while opted
        /// in and is null otherwise.
        /// </summary>
        private static ITracker _optionalInstance = null as ITracker;

        /// <summary>
        /// Callers get null here whenever the user has not opted in, so a null result means "don't
        /// track" and does not mean "not registered".
        /// </summary>
        public static ITracker Instance
        {
            get
            {
                lock (_lockThis)
                {
                    return _optionalInstance;
                }
            }
            set
            {
                lock (_lockThis)
                {
                    _optionalInstance = value;
                }
            }
        }

        private static OnRampInfo _onRampInfo;
        private static readonly object _lockThis = new object();
        private static bool _isOptin;

        /// <summary>
        /// These startup arguments are saved at Register. They are used again when the user opts in
        /// and by Tracker_Base.GetAppDeployedUuid when it has to start the Api.
        /// </summary>
        public struct OnRampInfo
        {
            public string AppName;
            public Api.WhyType Why;
            public Api.HowType How;
        }

        public static OnRampInfo OnRampData { get => _onRampInfo; }

        /// <summary>
        /// Register takes no lock and replaces any earlier registration. With the default
        /// appUsageDataOptin of false, Instance stays null until SetUserOptInAsync(true).
        /// </summary>
        public static void Register(ITracker itracker, OnRampInfo onRampInfo, bool appUsageDataOptin = false)
        {
            _instance = itracker;
            _onRampInfo = onRampInfo;
            _isOptin = appUsageDataOptin;
            _optionalInstance = _isOptin ? itracker : null;
        }

        public static bool GetUserOptIn()
        {
            return _isOptin;
        }

        /// <summary>
        /// Opting in starts the Api with the saved Why, or with Reconfigure when isReconfigure is
        /// set. Opting out shuts it down with a 10000 ms timeout. _isOptin changes before the
        /// awaited call, so it already shows the new choice if that call throws.
        /// </summary>
        public static async Task SetUserOptInAsync(bool isOptin, bool isReconfigure = false)
        {
            _isOptin = isOptin;
            if (_isOptin)
            {
                if (_instance != null)
                {
                    var why = _onRampInfo.Why;
                    if (isReconfigure)
                    {
                        why = Api.WhyType.Reconfigure;
                    }

                    await _instance.PdsmqApi.StartupAsync(_onRampInfo.AppName, why, _onRampInfo.How, false);
                }

                // Instance is set only after startup finishes, so trackers reading Instance never
                // see a tracker whose Api has not started yet.
                Instance = _instance;
            }
            else
            {
                if (_instance != null)
                {
                    await _instance.PdsmqApi.ShutdownAsync(10000);
                }

                Instance = null;
            }
        }

        /// <summary>
        /// The arguments given here are used as they are, and the saved OnRampData is ignored.
        /// </summary>
        public static async Task StartupAsync(string appName, Api.WhyType whyType, Api.HowType howType, bool trackSystemInfo = false, bool trackPrintQueueInfo = false)
        {
            if (_instance != null)
            {
                await _instance.PdsmqApi.StartupAsync(appName, whyType, howType, trackSystemInfo, trackPrintQueueInfo);
            }
        }

        public static async Task ShutdownAsync(int timeoutMsec = 5000)
        {
            if (_instance != null)
            {
                await _instance.PdsmqApi.ShutdownAsync(timeoutMsec);
            }
        }

        public static async Task FlushAsync(int timeoutMsec = 10000)
        {
            if (_instance != null)
            {
                await _instance.PdsmqApi.FlushAsync(timeoutMsec);
            }
        }

        /// <summary>
        /// This returns null when no tracker is registered. Otherwise it returns whatever the
        /// tracker's own lookup yields, which may also be null.
        /// </summary>
        public static async Task<string> GetAppDeployedUuid()
        {
            string appDeployedUuid = null;

            if (_instance != null)
            {
                appDeployedUuid = await _instance.GetAppDeployedUuid();
            }

            return appDeployedUuid;
        }
    }
}
