using System;
using System.IO;
using System.Threading.Tasks;

namespace IXVEVO.Jarvis.Http
{
    /// <summary>
    /// The body of a request or a response.
    /// </summary>
    public interface IHttpContent : IDisposable
    {
        string ContentTypeHeader { get; set; }

        HttpContentHeaderList Headers { get; }

        Task<string> ReadAsStringAsync();

        Task<byte[]> ReadAsByteArrayAsync();

        Task<Stream> ReadAsStreamAsync();
    }
}
