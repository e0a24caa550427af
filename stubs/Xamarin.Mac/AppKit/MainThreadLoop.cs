// Stand-in for the macOS main run loop: one thread that runs what is sent to the main thread, with a
// SynchronizationContext of its own so that awaits and captured contexts come back to it. It knows when
// it is idle: nothing queued or running, no web request under way and no async void handler still going,
// for a short while.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;

namespace AppKit
{
    internal class MainThreadLoop
    {
        private BlockingCollection<Action> _queue;
        private int _threadId;
        private int _busy;
        private int _operations;
        private bool _looking;
        private readonly Stopwatch _sinceActivity = Stopwatch.StartNew();
        private static int _requests;

        static MainThreadLoop()
        {
            DiagnosticListener.AllListeners.Subscribe(new HttpRequestCounter());
        }

        public bool IsRunning => _queue != null && !_queue.IsAddingCompleted;

        /// <summary>
        /// Counts the runs, so that what belongs to one run can tell it from the next.
        /// </summary>
        public int Generation { get; private set; }

        private bool OnLoopThread => IsRunning && Environment.CurrentManagedThreadId == _threadId;

        /// <summary>
        /// Runs first, then everything posted, on the calling thread until Stop.
        /// </summary>
        public void Run(Action first)
        {
            var previous = SynchronizationContext.Current;
            _queue = new BlockingCollection<Action>();
            Generation++;
            _threadId = Environment.CurrentManagedThreadId;
            _busy = 0;
            _operations = 0;
            SynchronizationContext.SetSynchronizationContext(new RunContext(this));
            try
            {
                Add(first);
                foreach (var action in _queue.GetConsumingEnumerable())
                {
                    try
                    {
                        action();
                    }
                    finally
                    {
                        Interlocked.Decrement(ref _busy);
                        if (_looking)
                        {
                            _looking = false;
                        }
                        else
                        {
                            _sinceActivity.Restart();
                        }
                    }
                }
            }
            finally
            {
                SynchronizationContext.SetSynchronizationContext(previous);
            }
        }

        public void Stop()
        {
            _queue?.CompleteAdding();
        }

        /// <summary>
        /// Waits until the loop has been idle for a while, with no work waiting for or done by the
        /// thread pool meanwhile (answers, timers due) and no web request under way; with an async void
        /// handler still going, that handler is taken to wait on the user once nothing has run on the loop
        /// for a few seconds. A loop kept busy waits on the user too once what look gives (the screen) has
        /// stayed the same for half a second, or those few seconds with an async void handler going.
        /// </summary>
        public void WaitUntilIdle(TimeSpan atMost, Func<string> look = null)
        {
            var waited = Stopwatch.StartNew();
            var poolQuiet = Stopwatch.StartNew();
            var steady = Stopwatch.StartNew();
            var looked = Stopwatch.StartNew();
            var answered = Stopwatch.StartNew();
            var completed = ThreadPool.CompletedWorkItemCount;
            string seen = null;
            var wasWaiting = false;
            while (IsRunning && waited.Elapsed < atMost)
            {
                if (ThreadPool.PendingWorkItemCount > 0 || ThreadPool.CompletedWorkItemCount != completed)
                {
                    completed = ThreadPool.CompletedWorkItemCount;
                    poolQuiet.Restart();
                }
                if (Volatile.Read(ref _requests) > 0)
                {
                    answered.Restart();
                }
                var waiting = _operations > 0;
                if (waiting != wasWaiting)
                {
                    // The screen counts as steady only from the last change of what the loop waits on.
                    wasWaiting = waiting;
                    steady.Restart();
                }
                var quiet = waiting ? 3000 : 150;
                if (Volatile.Read(ref _busy) == 0 && answered.ElapsedMilliseconds >= 150 && _sinceActivity.ElapsedMilliseconds >= quiet && (waiting || poolQuiet.ElapsedMilliseconds >= quiet))
                {
                    return;
                }
                if (look != null && answered.ElapsedMilliseconds >= 150 && waited.ElapsedMilliseconds >= 500 && looked.ElapsedMilliseconds >= 100)
                {
                    looked.Restart();
                    string now = null;
                    Send(() =>
                    {
                        now = look();
                        _looking = true;
                    });
                    if (now != seen)
                    {
                        seen = now;
                        steady.Restart();
                    }
                    else if (steady.ElapsedMilliseconds >= (waiting ? quiet : 500))
                    {
                        return;
                    }
                }
                Thread.Sleep(20);
            }
        }

        /// <summary>
        /// Queues the action; with no loop running it runs at once.
        /// </summary>
        public void Post(Action action)
        {
            if (IsRunning)
            {
                try
                {
                    Add(action);
                    return;
                }
                catch (InvalidOperationException)
                {
                    // the loop stopped meanwhile
                }
            }
            action();
        }

        private void Add(Action action)
        {
            Interlocked.Increment(ref _busy);
            try
            {
                _queue.Add(action);
            }
            catch
            {
                Interlocked.Decrement(ref _busy);
                throw;
            }
        }

        /// <summary>
        /// Runs the action on the loop and waits for it.
        /// </summary>
        public void Send(Action action)
        {
            if (!IsRunning || OnLoopThread)
            {
                action();
                return;
            }
            Exception error = null;
            using (var done = new ManualResetEventSlim(false))
            {
                Post(() =>
                {
                    try
                    {
                        action();
                    }
                    catch (Exception e)
                    {
                        error = e;
                    }
                    done.Set();
                });
                while (!done.Wait(100))
                {
                    if (!IsRunning)
                    {
                        return;
                    }
                }
            }
            if (error != null)
            {
                throw error;
            }
        }

        public void OperationStarted()
        {
            Interlocked.Increment(ref _operations);
            _sinceActivity.Restart();
        }

        public void OperationCompleted()
        {
            Interlocked.Decrement(ref _operations);
            _sinceActivity.Restart();
        }

        /// <summary>
        /// The loop's context in one run. It counts only the operations that run begins, so that an async
        /// void handler begun in an earlier run does not take one off this run's count when it ends.
        /// </summary>
        private class RunContext : SynchronizationContext
        {
            private readonly MainThreadLoop _loop;
            private readonly int _generation;

            public RunContext(MainThreadLoop loop)
            {
                _loop = loop;
                _generation = loop.Generation;
            }

            private bool InItsRun => _loop.Generation == _generation;

            public override void Post(SendOrPostCallback d, object state)
            {
                _loop.Post(() => d(state));
            }

            public override void Send(SendOrPostCallback d, object state)
            {
                _loop.Send(() => d(state));
            }

            public override void OperationStarted()
            {
                if (InItsRun)
                {
                    _loop.OperationStarted();
                }
            }

            public override void OperationCompleted()
            {
                if (InItsRun)
                {
                    _loop.OperationCompleted();
                }
            }

            public override SynchronizationContext CreateCopy()
            {
                return this;
            }
        }

        /// <summary>
        /// Counts the web requests under way (HttpClient's diagnostics events), which the loop waits for.
        /// </summary>
        private class HttpRequestCounter : IObserver<DiagnosticListener>, IObserver<KeyValuePair<string, object>>
        {
            public void OnNext(DiagnosticListener listener)
            {
                if (listener.Name == "HttpHandlerDiagnosticListener")
                {
                    listener.Subscribe(this, (Predicate<string>)(name => name == "System.Net.Http.Request" || name == "System.Net.Http.Response"));
                }
            }

            public void OnNext(KeyValuePair<string, object> value)
            {
                if (value.Key == "System.Net.Http.Request")
                {
                    Interlocked.Increment(ref _requests);
                }
                else if (value.Key == "System.Net.Http.Response")
                {
                    Interlocked.Decrement(ref _requests);
                }
            }

            public void OnError(Exception error)
            {
            }

            public void OnCompleted()
            {
            }
        }
    }
}
