using System;
using System.Threading;
using System.Threading.Tasks;

namespace IXVEVO.Jarvis.SysUtils
{
    /// <summary>
    /// The polled trigger for a condition that answers at once.
    /// </summary>
    public class HPTimerTriggerPollCondition : HPTimerTriggerPollAsyncCondition
    {
        public HPTimerTriggerPollCondition(Func<object, bool> condition, object parameter, TimeSpan period, CancellationToken ct)
            : base(p => Task.FromResult(condition(p)), parameter, period, ct)
        {
        }
    }
}
