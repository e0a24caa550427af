/*
 * Describes work run between a start trigger and an end trigger, with events for starting,
 * cancelling, completing and exceptions. Start and end can each be set by a delay, a
 * ManualResetEventSlim, or a sync or async condition polled at a period.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace IXVEVO.Jarvis.SysUtils
{
    /// <summary>
    /// Work repeated on a period, between a start and an end trigger.
    /// </summary>
    public interface IHPTimerActivity : IDisposable
    {
        TimerActivityState State { get; }

        event EventHandler Started;

        event EventHandler Cancelled;

        event EventHandler Completed;

        event EventHandler<Exception> OnException;

        /// <summary>
        /// Only the start overloads take a cancellation token and return a bool; the end overloads
        /// return nothing.
        /// </summary>
        bool ConfigureStart(TimeSpan duration, CancellationToken ct);

        bool ConfigureStart(ManualResetEventSlim ev, CancellationToken ct);

        bool ConfigureStart(Func<object, bool> condition, object parameter, TimeSpan period, CancellationToken ct);

        bool ConfigureStart(Func<object, Task<bool>> condition, object parameter, TimeSpan period, CancellationToken ct);

        void ConfigureEnd(TimeSpan duration);

        void ConfigureEnd(ManualResetEventSlim ev);

        void ConfigureEnd(Func<object, bool> condition, object parameter, TimeSpan period);

        void ConfigureEnd(Func<object, Task<bool>> condition, object parameter, TimeSpan period);

        void Run();
    }
}
