// Stand-in server for the vendor's web services: one service of the server, answering the requests
// under its path prefix on its port, from what it was sent and from its data files.
using System;
using System.IO;
using System.Net;
using System.Text;
using Newtonsoft.Json;

namespace StandInServices
{
    public abstract class StandInService
    {
        /// <summary>
        /// The path the service's requests start with, such as "/sfs/".
        /// </summary>
        public abstract string Prefix { get; }

        /// <summary>
        /// 8977 for the vendor's services, 80 for the printers' web pages.
        /// </summary>
        public virtual int Port => 8977;

        /// <summary>
        /// Answers the request; path is what follows the prefix.
        /// </summary>
        public abstract void Handle(HttpListenerRequest request, HttpListenerResponse response, string path);

        public static string ReadBody(HttpListenerRequest request)
        {
            using (var reader = new StreamReader(request.InputStream, request.ContentEncoding ?? Encoding.UTF8))
            {
                return reader.ReadToEnd();
            }
        }

        public static void Write(HttpListenerResponse response, int status, string contentType, string body)
        {
            var bytes = Encoding.UTF8.GetBytes(body ?? string.Empty);
            response.StatusCode = status;
            response.ContentType = contentType + "; charset=utf-8";
            response.ContentLength64 = bytes.Length;
            response.OutputStream.Write(bytes, 0, bytes.Length);
        }

        public static void WriteJson(HttpListenerResponse response, int status, object value)
        {
            Write(response, status, "application/json", JsonConvert.SerializeObject(value));
        }

        /// <summary>
        /// The path of a data file that ships beside the server.
        /// </summary>
        public static string DataFile(string name)
        {
            return Path.Combine(AppContext.BaseDirectory, "Data", name);
        }
    }
}
