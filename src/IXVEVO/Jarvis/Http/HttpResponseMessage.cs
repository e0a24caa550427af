using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;

namespace IXVEVO.Jarvis.Http
{
    /// <summary>
    /// IHttpResponseMessage over System.Net.Http's response.
    /// </summary>
    public class HttpResponseMessage : IHttpResponseMessage
    {
        private readonly System.Net.Http.HttpResponseMessage _response;

        public HttpResponseMessage(System.Net.Http.HttpResponseMessage response)
        {
            _response = response;
            Content = new HttpContent(response.Content);
        }

        public int StatusCode => (int)_response.StatusCode;

        public bool IsSuccessStatusCode => _response.IsSuccessStatusCode;

        public string ReasonPhrase => _response.ReasonPhrase;

        public IHttpContent Content { get; }

        public IEnumerable<KeyValuePair<string, string>> Headers => _response.Headers
            .Select(h => new KeyValuePair<string, string>(h.Key, string.Join(",", h.Value)));

        /// <summary>
        /// None: the provider throws the errors of its requests.
        /// </summary>
        public Exception LastError => null;

        public Uri LocationHeader => _response.Headers.Location;

        public void EnsureSuccessStatusCode()
        {
            _response.EnsureSuccessStatusCode();
        }

        public void Dispose()
        {
            _response.Dispose();
        }
    }
}
