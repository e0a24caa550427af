using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;

namespace IXVEVO.Jarvis.SysUtils
{
    public static class CancellationTokenExtensions
    {
        /// <summary>
        /// Lets a token be awaited: the await ends when the token is cancelled, with an
        /// OperationCanceledException.
        /// </summary>
        public static TaskAwaiter GetAwaiter(this CancellationToken cancellationToken)
        {
            var done = new TaskCompletionSource<bool>();
            cancellationToken.Register(() => done.TrySetCanceled(cancellationToken));
            return ((Task)done.Task).GetAwaiter();
        }
    }
}
