// Stand-in for the printer protocol stack (IXVEVO.Jarvis.DeviceSvcs / Discovery): the status monitor over a stand-in printer printing its own
// pages: it looks at the printer and the job at the interval asked for, on the thread that began it, and reports once when the job is done,
// cancelled, or the printer has an error. While it watches, it counts as an operation under way on that thread's context.
using System;
using System.ComponentModel;
using System.Threading.Tasks;
using IXVEVO.Jarvis.DeviceSvcs.Definitions;
using IXVEVO.Jarvis.DeviceSvcs.Services;

namespace IXVEVO.Jarvis.DeviceSvcs
{
    public class StandInInternalPrintService : IInternalPrintService
    {
        private readonly StandInDeviceManager _deviceManager;

        public StandInInternalPrintService(StandInDeviceManager deviceManager)
        {
            if (deviceManager == null)
            {
                throw new ArgumentNullException(nameof(deviceManager));
            }
            _deviceManager = deviceManager;
        }

        public event EventHandler StatusMonitorCallBackEvent;

        public async Task<bool> IsDeviceInErrorCondition(DeviceDataContract device)
        {
            var status = new StandInDeviceStatus(_deviceManager);
            return !await status.GetDeviceStatus(device, ProtocolType.DiscoveryProtocol) || status.IsError;
        }

        public void BeginMonitorStatus(DeviceDataContract device, IDeviceStatus status, string jobUri, StatusTransition toState, TimeSpan pollingInterval, int duration)
        {
            _ = Watch(device, status, jobUri, pollingInterval, duration, AsyncOperationManager.CreateOperation(null));
        }

        /// <summary>
        /// Both transitions end with the job: an alignment's command sequence completes with its job.
        /// Runs out of time with no report (null arguments).
        /// </summary>
        private async Task Watch(DeviceDataContract device, IDeviceStatus status, string jobUri, TimeSpan pollingInterval, int duration, AsyncOperation operation)
        {
            _deviceManager.Logger?.LogEnter($"{device} job {jobUri}");
            var until = DateTime.UtcNow.AddMilliseconds(duration);
            StatusMonitorEventArgs report = null;
            while (report == null && DateTime.UtcNow < until)
            {
                report = await Look(device, status, jobUri);
                if (report == null)
                {
                    await Task.Delay(pollingInterval);
                }
            }
            _deviceManager.Logger?.LogExit($"{report?.LedmStatus} {report?.Status}");
            operation.PostOperationCompleted(state => StatusMonitorCallBackEvent?.Invoke(this, report), null);
        }

        private async Task<StatusMonitorEventArgs> Look(DeviceDataContract device, IDeviceStatus status, string jobUri)
        {
            if (!await status.GetDeviceStatus(device, ProtocolType.DiscoveryProtocol) || status.IsError)
            {
                return new StatusMonitorEventArgs
                {
                    IsErrorStatus = true,
                    Status = status.IsError ? status.CurrentError : status.CurrentStatus,
                    IoRef = status.IoRef,
                    AlertDetails = status.AlertDetails
                };
            }
            switch (_deviceManager.FindPrinter(device)?.Report(jobUri)?.State)
            {
                case FWJobState.PROCESSING:
                    return null;
                case FWJobState.COMPLETED:
                    return new StatusMonitorEventArgs { Status = status.CurrentStatus, LedmStatus = StatusType.StatusDone };
                default:
                    return new StatusMonitorEventArgs { Status = status.CurrentStatus, LedmStatus = StatusType.StatusNoMore };
            }
        }
    }
}
