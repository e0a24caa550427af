using System;
using System.Collections.Generic;

namespace IXVEVO.Jarvis.Http
{
    public interface IHttpResponseMessage : IDisposable
    {
        /// <summary>
        /// The HTTP status code (200, 303, ...).
        /// </summary>
        int StatusCode { get; }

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

        /// <summary>
        /// The Location header, or null.
        /// </summary>
        Uri LocationHeader { get; }

        /// <exception cref="System.Net.Http.HttpRequestException">The status is not a success.</exception>
        void EnsureSuccessStatusCode();
    }
}
