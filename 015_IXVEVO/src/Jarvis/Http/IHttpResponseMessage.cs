using System;
using System.Collections.Generic;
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

        /// <summary>
        /// The response's headers, a header's values joined by commas.
        /// </summary>
        IEnumerable<KeyValuePair<string, string>> Headers { get; }
    }
}
