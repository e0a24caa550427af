using System;
using System.Threading.Tasks;

namespace IXVEVO.Jarvis.SysUtils
{
    /// <summary>
    /// Starts or ends a timer activity: raises Triggered once when its condition is met, or
    /// TriggerCancelled when its token is cancelled first.
    /// </summary>
    public interface IHPTimerTrigger : IDisposable
    {
        event EventHandler Triggered;

        event EventHandler TriggerCancelled;

        bool HasTriggered { get; }

        bool HasCancelled { get; }

        /// <summary>
        /// Whether the condition is met now.
        /// </summary>
        Task<bool> ShouldTrigger();
    }
}
