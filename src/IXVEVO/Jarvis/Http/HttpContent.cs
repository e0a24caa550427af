using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;

namespace IXVEVO.Jarvis.Http
{
    /// <summary>
    /// IHttpContent over System.Net.Http's content.
    /// </summary>
    public class HttpContent : IHttpContent
    {
        public HttpContent(System.Net.Http.HttpContent content)
        {
            Content = content;
        }

        public System.Net.Http.HttpContent Content { get; }

        public string ContentTypeHeader
        {
            get { return Content.Headers.ContentType?.ToString(); }
            set { Content.Headers.ContentType = value == null ? null : MediaTypeHeaderValue.Parse(value); }
        }

        public HttpContentHeaderList Headers => new HttpContentHeaderList(Content.Headers);

        public Task<string> ReadAsStringAsync()
        {
            return Content.ReadAsStringAsync();
        }

        public Task<byte[]> ReadAsByteArrayAsync()
        {
            return Content.ReadAsByteArrayAsync();
        }

        public Task<Stream> ReadAsStreamAsync()
        {
            return Content.ReadAsStreamAsync();
        }

        public void Dispose()
        {
            Content.Dispose();
        }
    }
}
