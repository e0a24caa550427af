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

        /// <summary>
        /// The response's headers (with its content's), each with its values comma separated.
        /// </summary>
        IEnumerable<KeyValuePair<string, string>> Headers { get; }

        /// <summary>
        /// The error the request ended with, if the response carries one.
        /// </summary>
        Exception LastError { get; }

        /// <exception cref="System.Net.Http.HttpRequestException">The status is not a success.</exception>
        void EnsureSuccessStatusCode();
    }
}
