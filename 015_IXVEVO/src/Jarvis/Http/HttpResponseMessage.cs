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

        public HttpStatusCode StatusCode => _response.StatusCode;

        public bool IsSuccessStatusCode => _response.IsSuccessStatusCode;

        public string ReasonPhrase => _response.ReasonPhrase;

        public IHttpContent Content { get; }

        public void EnsureSuccessStatusCode()
        {
            _response.EnsureSuccessStatusCode();
        }

        public IEnumerable<KeyValuePair<string, string>> Headers => _response.Headers.Select(h => new KeyValuePair<string, string>(h.Key, string.Join(",", h.Value)));

        public void Dispose()
        {
            _response.Dispose();
        }
    }
}
