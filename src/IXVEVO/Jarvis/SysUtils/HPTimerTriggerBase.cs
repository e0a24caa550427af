/*
 * Base for one-shot triggers: a subclass calls Trigger when its condition is met, and the token
 * calls Cancel when cancelled. Both swap the shared _fired flag with Interlocked.Exchange, so
 * whichever comes first wins. Only one of Triggered or TriggerCancelled is ever raised, and at
 * most once. Dispose sets the flag and drops the token registration, so no event fires after it.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace IXVEVO.Jarvis.SysUtils
{
    /// <summary>
    /// What the triggers share: the events, raised at most once, and the cancellation.
    /// </summary>
    public abstract class HPTimerTriggerBase : IHPTimerTrigger
    {
        private readonly CancellationTokenRegistration _cancelRegistration;
        private int _fired;

        protected HPTimerTriggerBase(CancellationToken ct)
        {
            // If the token is already cancelled, Register runs Cancel at once, before the subclass
            // constructor body runs.
            _cancelRegistration = ct.Register(Cancel);
        }

        public event EventHandler Triggered;

        public event EventHandler TriggerCancelled;

        public bool HasTriggered { get; private set; }

        public bool HasCancelled { get; private set; }

        public abstract Task<bool> ShouldTrigger();

        protected void Trigger()
        {
            // Exchange returns the previous value, so only the first caller to see 0 goes on.
            if (Interlocked.Exchange(ref _fired, 1) == 0)
            {
                HasTriggered = true;
                Triggered?.Invoke(this, EventArgs.Empty);
            }
        }

        private void Cancel()
        {
            if (Interlocked.Exchange(ref _fired, 1) == 0)
            {
                HasCancelled = true;
                TriggerCancelled?.Invoke(this, EventArgs.Empty);
            }
        }

        public virtual void Dispose()
        {
            Interlocked.Exchange(ref _fired, 1);
            _cancelRegistration.Dispose();
        }
    }
}
