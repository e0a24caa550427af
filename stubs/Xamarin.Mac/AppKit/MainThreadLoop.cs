// Stand-in for the macOS main run loop: one thread that runs what is sent to the main thread, with a
// SynchronizationContext of its own so that awaits and captured contexts come back to it.
using System;
using System.Collections.Concurrent;
using System.Threading;

namespace AppKit
{
    internal class MainThreadLoop : SynchronizationContext
    {
        private BlockingCollection<Action> _queue;
        private int _threadId;

        public bool IsRunning => _queue != null && !_queue.IsAddingCompleted;

        private bool OnLoopThread => IsRunning && Environment.CurrentManagedThreadId == _threadId;

        /// <summary>
        /// Runs first, then everything posted, on the calling thread until Stop.
        /// </summary>
        public void Run(Action first)
        {
            var previous = Current;
            _queue = new BlockingCollection<Action>();
            _threadId = Environment.CurrentManagedThreadId;
            SetSynchronizationContext(this);
            try
            {
                _queue.Add(first);
                foreach (var action in _queue.GetConsumingEnumerable())
                {
                    action();
                }
            }
            finally
            {
                SetSynchronizationContext(previous);
            }
        }

        public void Stop()
        {
            _queue?.CompleteAdding();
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
                    _queue.Add(action);
                    return;
                }
                catch (InvalidOperationException)
                {
                    // the loop stopped meanwhile
                }
            }
            action();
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
                done.Wait();
            }
            if (error != null)
            {
                throw error;
            }
        }

        public override void Post(SendOrPostCallback d, object state)
        {
            Post(() => d(state));
        }

        public override void Send(SendOrPostCallback d, object state)
        {
            Send(() => d(state));
        }

        public override SynchronizationContext CreateCopy()
        {
            return this;
        }
    }
}
