using System;
using System.Net;

namespace IXVEVO.Jarvis.Http
{
    public interface IHttpResponseMessage : IDisposable
    {
        HttpStatusCode StatusCode { get; }

        bool IsSuccessStatusCode { get; }

        string ReasonPhrase { get; }

        IHttpContent Content { get; }

        /// <exception cref="System.Net.Http.HttpRequestException">The status is not a success.</exception>
        void EnsureSuccessStatusCode();
    }
}
