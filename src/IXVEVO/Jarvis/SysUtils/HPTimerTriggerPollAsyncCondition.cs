using System;
using System.Threading;
using System.Threading.Tasks;

namespace IXVEVO.Jarvis.SysUtils
{
    /// <summary>
    /// Asks the condition every period and triggers when it holds. With a zero period it is not
    /// polled: the owner asks ShouldTrigger itself.
    /// </summary>
    public class HPTimerTriggerPollAsyncCondition : HPTimerTriggerBase
    {
        private readonly Func<object, Task<bool>> _condition;
        private readonly object _parameter;
        private readonly Timer _timer;

        public HPTimerTriggerPollAsyncCondition(Func<object, Task<bool>> condition, object parameter, TimeSpan period, CancellationToken ct) : base(ct)
        {
            _condition = condition;
            _parameter = parameter;
            if (period > TimeSpan.Zero)
            {
                _timer = new Timer(async o =>
                {
                    if (!HasTriggered && !HasCancelled && await ShouldTrigger())
                    {
                        Trigger();
                    }
                }, null, period, period);
            }
        }

        public override Task<bool> ShouldTrigger()
        {
            return _condition(_parameter);
        }

        public override void Dispose()
        {
            _timer?.Dispose();
            base.Dispose();
        }
    }
}
