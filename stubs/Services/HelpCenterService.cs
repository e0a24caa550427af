// Stand-in server for the vendor's web services: the help center. The program posts the address of the page
// it wants with its client id and the address's hash signed with the client's secret (Data/HelpCenter.json);
// a signed address is answered with a redirect to it, any other is refused. The pages name the links the
// program put in them (hpSmartCustom); the redirect address is where the pages' own links call back.
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json.Linq;

namespace StandInServices
{
    public class HelpCenterService : StandInService
    {
        public override string Prefix => "/helpcenter/";

        /// <summary>
        /// The page addresses signed for, in order.
        /// </summary>
        public ConcurrentQueue<string> Pages { get; } = new ConcurrentQueue<string>();

        public override void Handle(HttpListenerRequest request, HttpListenerResponse response, string path)
        {
            if (path == "integrate" && request.HttpMethod == "POST")
            {
                var payload = JObject.Parse(ReadBody(request));
                var secret = (string)JObject.Parse(File.ReadAllText(DataFile("HelpCenter.json")))["clients"][(string)payload["clientId"] ?? string.Empty];
                var url = (string)payload["url"];
                if (secret == null || url == null || (string)payload["urlHash"] != Convert.ToBase64String(SHA256.HashData(Encoding.UTF8.GetBytes(url + secret))))
                {
                    Write(response, 403, "text/plain", "Not signed by a known client");
                    return;
                }
                Pages.Enqueue(url);
                response.RedirectLocation = url;
                Write(response, 302, "text/plain", url);
                return;
            }
            var links = new StringBuilder();
            var custom = request.QueryString["hpSmartCustom"];
            foreach (var link in custom == null ? new JObject() : JObject.Parse(custom))
            {
                links.Append($"<li>{WebUtility.HtmlEncode(link.Key)}: {WebUtility.HtmlEncode((string)link.Value["href"])}</li>");
            }
            Write(response, 200, "text/html", $"<html><body><h1>Help center {WebUtility.HtmlEncode(path)}</h1><ul>{links}</ul></body></html>");
        }
    }
}
