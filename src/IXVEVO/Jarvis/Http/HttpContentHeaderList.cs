using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http.Headers;

namespace IXVEVO.Jarvis.Http
{
    /// <summary>
    /// The headers of a body, each once with one string (several values joined by commas); Add sets
    /// one on the body.
    /// </summary>
    public class HttpContentHeaderList : IEnumerable<KeyValuePair<string, string>>
    {
        private readonly HttpContentHeaders _headers;

        public HttpContentHeaderList(HttpContentHeaders headers)
        {
            _headers = headers;
        }

        public void Add(string name, string value)
        {
            _headers.Add(name, value);
        }

        public IEnumerator<KeyValuePair<string, string>> GetEnumerator()
        {
            return _headers.Select(h => new KeyValuePair<string, string>(h.Key, string.Join(",", h.Value))).GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
