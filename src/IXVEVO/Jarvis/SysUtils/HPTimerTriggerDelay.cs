/*
 * Fires the base trigger once, from a thread-pool timer, after the given duration.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace IXVEVO.Jarvis.SysUtils
{
    /// <summary>
    /// Triggers once the duration has passed.
    /// </summary>
    public class HPTimerTriggerDelay : HPTimerTriggerBase
    {
        private readonly Timer _timer;

        public HPTimerTriggerDelay(TimeSpan duration, CancellationToken ct) : base(ct)
        {
            // An infinite period makes the timer fire once. A zero duration fires almost at once.
            _timer = new Timer(o => Trigger(), null, duration, Timeout.InfiniteTimeSpan);
        }

        public override Task<bool> ShouldTrigger()
        {
            // This is true only after Trigger has run, never after a cancellation.
            return Task.FromResult(HasTriggered);
        }

        public override void Dispose()
        {
            _timer.Dispose();
            base.Dispose();
        }
    }
}
