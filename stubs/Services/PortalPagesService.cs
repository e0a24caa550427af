// Stand-in server for the vendor's web services: the portal's pages (account, notifications, privacy and
// security settings, Print Anywhere, Smart Security) as plain HTML pages that name the page and what its
// address asked for; the pages are those of Data/PortalPages.json, any other path is not found.
using System.Collections.Generic;
using System.IO;
using System.Net;
using Newtonsoft.Json;

namespace StandInServices
{
    public class PortalPagesService : StandInService
    {
        private static readonly Dictionary<string, string> Pages = JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(DataFile("PortalPages.json")));

        public override string Prefix => "/portal/";

        public override void Handle(HttpListenerRequest request, HttpListenerResponse response, string path)
        {
            WritePage(request, response, path);
        }

        /// <summary>
        /// The page of Data/PortalPages.json at the path, titled with its name and the address's query.
        /// </summary>
        public static void WritePage(HttpListenerRequest request, HttpListenerResponse response, string path)
        {
            if (!Pages.TryGetValue(path.TrimEnd('/'), out var name))
            {
                Write(response, 404, "text/plain", "No page " + path);
                return;
            }
            var query = request.Url.Query.TrimStart('?');
            var title = WebUtility.HtmlEncode(query.Length == 0 ? name : $"{name} for {WebUtility.UrlDecode(query)}");
            Write(response, 200, "text/html", $"<html><head><title>{title}</title></head><body><h1>{title}</h1></body></html>");
        }
    }
}
