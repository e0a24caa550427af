/*
 * Runs delegates on a captured SynchronizationContext, normally the UI thread's, and reports the
 * outcome through a Task<bool>. Init captures SynchronizationContext.Current, so the capture works
 * only when it is called on a thread that has a context. Both ExecuteOnUiThread overloads call
 * Init when nothing has been captured yet and return false if that still fails. They then post the
 * delegate to the context and complete the returned task with true, or fault it with the
 * delegate's exception.
 */
using System;
using System.Threading.Tasks;
using System.Threading;
using IXVEVO.Jarvis.Logger;

namespace IXVEVO.Jarvis.SysUtils
{
    public class AsyncUiContext
    {
        /// <summary>
        /// Built without calling Init, so it has no context until Init or the first
        /// ExecuteOnUiThread call runs.
        /// </summary>
        public static AsyncUiContext Default { get; } = new AsyncUiContext();

        private SynchronizationContext _context;

		public ILogHelper Logger { get; set; }

		AsyncUiContext() {
            _context = null;
        }

		/// <summary>
		/// Init runs on the calling thread, so call this from the thread whose context should be
		/// captured.
		/// </summary>
		public static AsyncUiContext Create()
		{
			var context = new AsyncUiContext();
			context.Init();
			return context;
		}

		public bool Init(ILogHelper logger=null) {
            // Logger is overwritten on every call, so it becomes null when Init is called with no
            // argument, as the ExecuteOnUiThread overloads do.
            Logger = logger;
            // A context captured earlier is kept; the current thread's context is used only when
            // none was captured before.
            _context = _context ?? SynchronizationContext.Current;
            return _context != null;
        }

        public async Task<bool> ExecuteOnUiThread(Action actionFunction)
        {
            if (actionFunction == null)
                throw new ArgumentNullException("actionFunction");

            if (_context == null && !Init())
            {
                Logger?.LogError("Failed to get UI context");
                return false;
            }

            var taskSource = new TaskCompletionSource<bool>();
            // A pool thread posts the action and then blocks on done until the callback has run,
            // so this await finishes only after the action has executed on the context.
            await Task.Run(() => {
                using (var done = new ManualResetEventSlim(false))
                {
                    _context.Post(d =>
                    {
                        try
                        {
                            actionFunction();
                            taskSource.SetResult(true);
                        }
                        catch (Exception e)
                        {
                            Logger?.LogException("Exception in ExecuteOnUiThread stackTrace:" + e.StackTrace, e);
                            taskSource.SetException(e);
                        }
                        done.Set();
                    }, null);
                    done.Wait();
                }
            });
            
          // Yields true, or rethrows the exception that the action threw on the context.
          return await taskSource.Task;
        }

		public async Task<bool> ExecuteOnUiThread(Func<Task> actionFunction) 
		{
			if (actionFunction == null)
				throw new ArgumentNullException("actionFunction");

			if (_context == null && !Init())
			{
				Logger?.LogError("Failed to get UI context");
				return false;
			}

			var taskSource = new TaskCompletionSource<bool>();
			// The async callback runs on the context, and the task completes only after the
			// awaited function finishes, so continuations inside it also resume there.
			_context.Post(async d => {
                try {
                    await actionFunction();
                    taskSource.SetResult(true);
                }
                catch(Exception e) {
                    Logger?.LogException("Exception in ExecuteOnUiThread stackTrace:" + e.StackTrace, e);
                    taskSource.SetException(e);
                }
			}, null);

			return await taskSource.Task;
		}
    }
}
