/*
 * Runs an async function on a System.Threading.Timer, gated by an optional start trigger and
 * stopped by an optional end trigger. The timer is created disabled. Configure the start trigger
 * while State is WaitingToStart and the end trigger before Run, because Run subscribes to both.
 * Run then cancels, starts immediately, or waits for the start trigger, and Start arms the timer
 * with the requested period. Each tick updates State, and End stops the timer, raises Completed
 * and removes the activity from its parent service.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using IXVEVO.Jarvis.Logger;

namespace IXVEVO.Jarvis.SysUtils
{
    public class HPTimerActivity : IHPTimerActivity
	{
        public TimerActivityState State { get; private set; }

        IHPTimerTrigger _startTrigger;
		IHPTimerTrigger _endTrigger;
		readonly Timer _timer;
		readonly ILogHelper _logger;
		readonly TimeSpan _requestedPeriod;
		TimeSpan _currentPeriod;
		readonly CancellationTokenSource _cts;
		readonly IHPTimerService _parentService;
		/// <summary>
		/// True only for a condition end trigger with a zero period; the condition is then checked
		/// right after each execution.
		/// </summary>
		bool _evaluateAfterExecution;

		public event EventHandler Started;
		public event EventHandler Cancelled;
		public event EventHandler Completed;
        public event EventHandler<Exception> OnException;

        public HPTimerActivity(Func<Task> activityFunc, TimeSpan period, ILogHelper logger, CancellationTokenSource cts, bool endOnActivityException = false, IHPTimerService parentService = null)
		{
			if (activityFunc == null)
				throw new ArgumentNullException("activityFunc");

			_logger = logger;
			_startTrigger = null;
			_endTrigger = null;
			_requestedPeriod = period;
			// Stays infinite until Start arms the timer, so a tick that comes before then counts
			// as a one-shot run.
			_currentPeriod = Timeout.InfiniteTimeSpan;
			_cts = cts;
			_parentService = parentService;
			_evaluateAfterExecution = false;
			State = TimerActivityState.WaitingToStart;
			
			// The initial -1,-1 leaves the timer disabled. The callback is not awaited by the
			// timer, so a run longer than the period can overlap the next tick.
			_timer = new Timer(async o =>
			{
				try
				{
					_logger?.LogInfo(LogLevel.Debug, "Executing timer activity");
					State = TimerActivityState.Executing;
					await activityFunc();

					// End may already have completed the activity while it was running, and then
					// its Completed state is kept.
					if (State != TimerActivityState.Completed)
					{
						// A zero or infinite period means the timer fires only once, so the
						// activity then waits for its end trigger instead of a next run.
						State = (_currentPeriod == TimeSpan.Zero || _currentPeriod == Timeout.InfiniteTimeSpan) ? TimerActivityState.WaitingForEnd : TimerActivityState.WaitingForNextExecution;
						bool endTrigger = _evaluateAfterExecution && _endTrigger != null;
						if (endTrigger)
						{
							endTrigger = await _endTrigger.ShouldTrigger();
						}
						if (endTrigger)
						{
							End(this, EventArgs.Empty);
						}
					}
				}
				catch (ObjectDisposedException)
				{
					//Expected
				}
				catch (Exception e)
				{
					_logger?.LogException("Activity exception", e);
					OnException?.Invoke(this, e);
					// Without this flag, the timer keeps firing after an exception.
					if (endOnActivityException)
					{
						_timer.Change(-1, -1);
						State = TimerActivityState.Suspended;
						Cancelled?.Invoke(this, EventArgs.Empty);
					}
				}
			}, null, -1, -1);
		}

		/// <summary>
		/// The timer is disposed before the token source is cancelled. The CancellationTokenSource
		/// passed to the constructor is cancelled here.
		/// </summary>
		public virtual void Dispose()
		{
			_timer?.Dispose();
			_startTrigger?.Dispose();
			_endTrigger?.Dispose();
			_cts?.Cancel();
		}

		/// <summary>
		/// Returns false once State has left WaitingToStart, that is, after the activity has
		/// executed, been suspended or completed. A replaced trigger is disposed.
		/// </summary>
		public bool ConfigureStart(TimeSpan duration, CancellationToken ct)
		{
			if (State == TimerActivityState.WaitingToStart)
			{
				_startTrigger?.Dispose();
				_startTrigger = new HPTimerTriggerDelay(duration, ct);
				return true;
			}
			return false;
		}

		public bool ConfigureStart(ManualResetEventSlim ev, CancellationToken ct)
		{
			if (State == TimerActivityState.WaitingToStart)
			{
				_startTrigger?.Dispose();
				_startTrigger = new HPTimerTriggerEvented(ev, ct);
				return true;
			}
			return false;
		}

		public bool ConfigureStart(Func<object, bool> condition, object parameter, TimeSpan period, CancellationToken ct)
		{
			if (State == TimerActivityState.WaitingToStart)
			{
				_startTrigger?.Dispose();
				_startTrigger = new HPTimerTriggerPollCondition(condition, parameter, period, ct);
				return true;
			}
			return false;
		}

		public bool ConfigureStart(Func<object, Task<bool>> condition, object parameter, TimeSpan period, CancellationToken ct)
		{
			if (State == TimerActivityState.WaitingToStart)
			{
				_startTrigger?.Dispose();
				_startTrigger = new HPTimerTriggerPollAsyncCondition(condition, parameter, period, ct);
				return true;
			}
			return false;
		}

		public void ConfigureEnd(TimeSpan duration)
		{
			_endTrigger?.Dispose();
			// An infinite duration removes the end trigger.
			_endTrigger = duration == Timeout.InfiniteTimeSpan ? null : new HPTimerTriggerDelay(duration, CancellationToken.None);
			_evaluateAfterExecution = false;
		}

		public void ConfigureEnd(ManualResetEventSlim ev)
		{
			_endTrigger?.Dispose();
			_endTrigger = ev != null ? new HPTimerTriggerEvented(ev, CancellationToken.None) : null;
			_evaluateAfterExecution = false;
		}

		public void ConfigureEnd(Func<object, bool> condition, object parameter, TimeSpan period)
		{
			_endTrigger?.Dispose();
			_endTrigger = condition != null ? new HPTimerTriggerPollCondition(condition, parameter, period, CancellationToken.None) : null;
			// A zero period switches to checking the condition after each execution; any other
			// period clears that mode.
			_evaluateAfterExecution = period == TimeSpan.Zero;
		}

		public void ConfigureEnd(Func<object, Task<bool>> condition, object parameter, TimeSpan period)
		{
			_endTrigger?.Dispose();
			_endTrigger = condition != null ? new HPTimerTriggerPollAsyncCondition(condition, parameter, period, CancellationToken.None) : null;
			_evaluateAfterExecution = period == TimeSpan.Zero;
		}

		public void Run()
		{
			if (_startTrigger != null)
			{
				//Cancel
				if (_startTrigger.HasCancelled)
				{
					_logger?.LogInfo(LogLevel.Debug, "Cancelling timer activity start");
					State = TimerActivityState.Suspended;
					Cancelled?.Invoke(this, EventArgs.Empty);
					return;
				}
				//Trigger
				_startTrigger.Triggered += Start;
				_startTrigger.TriggerCancelled += CancelStart;
			}

			// A trigger that has already fired, or no start trigger at all, starts the activity at
			// once; Start then unsubscribes the handlers added above.
			if (_startTrigger == null || _startTrigger.HasTriggered)
			{
				//Immediate
				Start(this, EventArgs.Empty);
			}

			// The end trigger is subscribed even while the start trigger is pending, so End can
			// complete the activity before its first run.
			if (_endTrigger != null)
			{
				_endTrigger.Triggered += End;
			}
		}

		/// <summary>
		/// Stops the timer before setting Completed, so no further ticks run. An exception from the
		/// parent service is logged and not passed on.
		/// </summary>
		void End(object sender, EventArgs e)
		{
			_timer.Change(-1, -1);
			State = TimerActivityState.Completed;
			if (_endTrigger != null)
			{
				_endTrigger.Triggered -= End;
			}
			_logger?.LogInfo(LogLevel.Debug, "Timer activity completed");
			Completed?.Invoke(this, EventArgs.Empty);

			try
			{
				_parentService?.RemoveActivity(this);
			}
			catch (Exception ex)
			{
				_logger?.LogException("End", ex);
			}

		}

		void CancelStart(object sender, EventArgs e)
		{
			_timer.Change(-1, -1);
			State = TimerActivityState.Suspended;
			if (_startTrigger != null)
			{
				_startTrigger.Triggered -= Start;
				_startTrigger.TriggerCancelled -= CancelStart;
			}
			_logger?.LogInfo(LogLevel.Debug, "Cancelling timer activity start");
			Cancelled?.Invoke(this, EventArgs.Empty);
		}

		void Start(object sender, EventArgs e)
		{
			if (_startTrigger != null)
			{
				_startTrigger.Triggered -= Start;
				_startTrigger.TriggerCancelled -= CancelStart;
			}

			Started?.Invoke(this, EventArgs.Empty);

			// A zero due time runs the first execution at once. _currentPeriod takes the requested
			// period only if Change succeeds.
			if (_timer.Change(TimeSpan.Zero, _requestedPeriod))
			{
				_currentPeriod = _requestedPeriod;
			}
		}
	}
}
