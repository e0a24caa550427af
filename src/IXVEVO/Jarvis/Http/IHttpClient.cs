using System;
using System.Threading;
using System.Threading.Tasks;
using IXVEVO.Jarvis.Logger;

namespace IXVEVO.Jarvis.Http
{
    public interface IHttpClient
    {
        ILogHelper Logger { get; set; }

        TimeSpan Timeout { get; set; }

        /// <summary>
        /// A zero timeout keeps the client's own.
        /// </summary>
        Task<IHttpResponseMessage> GetAsync(Uri uri, CancellationToken cancellationToken, TimeSpan timeout);
    }
}
