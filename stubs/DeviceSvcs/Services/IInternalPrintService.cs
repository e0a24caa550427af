// Stand-in for the printer protocol stack (IXVEVO.Jarvis.DeviceSvcs / Discovery): watches a printer while it prints its own pages.
using System;
using System.Threading.Tasks;

namespace IXVEVO.Jarvis.DeviceSvcs.Services
{
    public interface IInternalPrintService
    {
        /// <summary>
        /// Raised once for each BeginMonitorStatus, with StatusMonitorEventArgs, or with none when
        /// the monitoring ran out of time.
        /// </summary>
        event EventHandler StatusMonitorCallBackEvent;

        /// <summary>
        /// True when the printer does not answer or has an error.
        /// </summary>
        Task<bool> IsDeviceInErrorCondition(DeviceDataContract device);

        /// <summary>
        /// Looks at the printer and its job every pollingInterval, for at most duration
        /// milliseconds, until the job reaches toState, is cancelled, or the printer has an error.
        /// </summary>
        void BeginMonitorStatus(DeviceDataContract device, IDeviceStatus status, string jobUri, StatusTransition toState, TimeSpan pollingInterval, int duration);
    }
}
