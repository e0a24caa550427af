/*
 * Fires the base trigger when a ManualResetEventSlim is set, by waiting on its handle from the
 * thread pool.
 */
using System.Threading;
using System.Threading.Tasks;

namespace IXVEVO.Jarvis.SysUtils
{
    /// <summary>
    /// Triggers when the event is set.
    /// </summary>
    public class HPTimerTriggerEvented : HPTimerTriggerBase
    {
        private readonly ManualResetEventSlim _event;
        private readonly RegisteredWaitHandle _wait;

        public HPTimerTriggerEvented(ManualResetEventSlim ev, CancellationToken ct) : base(ct)
        {
            _event = ev;
            // The final true makes the wait run once. With an infinite timeout, the callback runs
            // when the event is set, or at once if it already is.
            _wait = ThreadPool.RegisterWaitForSingleObject(ev.WaitHandle, (o, timedOut) => Trigger(), null, Timeout.Infinite, true);
        }

        public override Task<bool> ShouldTrigger()
        {
            // This reads the event directly, so it can be true even after cancellation or
            // disposal.
            return Task.FromResult(_event.IsSet);
        }

        public override void Dispose()
        {
            _wait.Unregister(null);
            base.Dispose();
        }
    }
}
