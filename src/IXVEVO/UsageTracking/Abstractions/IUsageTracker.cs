/*
 * Defines a usage tracker that is initialized with a Pdsmq Api and a background task builder,
 * started asynchronously with device, connection and settings helpers, and stopped.
 */
using IXVEVO.Jarvis.DeviceSvcs;
using IXVEVO.Jarvis.Discovery;
using IXVEVO.Jarvis.Storage;
using Pdsmq;
using System.Threading;
using System.Threading.Tasks;

namespace IXVEVO.UsageTracking.Abstractions
{
	public enum UsageTrackerStatus
	{
		Unregistered,
		Started,
		Error,
		Canceled,
		Completed
	}

	public interface IUsageTracker
    {
		Api PdsmqApi { get; }
		IUtBackgroundTaskBuilder UtBackgroundTaskBuilder { get; }

		/// <summary>
		/// An AutoResetEvent releases a single waiting thread per Set and then resets itself.
		/// </summary>
		AutoResetEvent EventUsageTrackerCompleted { get; set; }
		bool IsActive { get; set; }
		bool IsApp { get; }
        UsageTrackerStatus Status { get; }

        void Initialize(Api api, IUtBackgroundTaskBuilder utBackgroundTaskBuilder);
		Task Start(IDeviceManager deviceManager, IConnectionHelper connectionHelper, IAppSettings appSettings, string versionString, bool isApp = false, Api pdsmqApi = null, IUsageTrackerHelper usageTrackerHelper = null);
		void Stop();
    }
}
