// Stand-in server for the vendor's web services: Instant Ink, the ink subscription. For a request with a
// Bearer authorization, api/users/dashboard answers the address of the user's dashboard page (naming the
// requester and the session of the token) and api/offers the region's plans from Data/InstantInkOffers.json;
// without one both are refused with 401. Its other addresses (the learn-more page, the dashboard) are plain
// HTML pages naming what their address asked for.
using System;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json.Linq;

namespace StandInServices
{
    public class InstantInkService : StandInService
    {
        public override string Prefix => "/instantink/";

        public override void Handle(HttpListenerRequest request, HttpListenerResponse response, string path)
        {
            var authorization = request.Headers["Authorization"] ?? string.Empty;
            var isApi = path.StartsWith("api/", StringComparison.Ordinal);
            if (isApi && !authorization.StartsWith("Bearer ", StringComparison.Ordinal))
            {
                Write(response, 401, "text/plain", "Not signed in");
            }
            else if (path == "api/users/dashboard")
            {
                var session = Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(authorization))).Substring(0, 12).ToLowerInvariant();
                var requester = WebUtility.UrlEncode(request.QueryString["requester"] ?? string.Empty);
                Write(response, 200, "text/plain", $"http://{request.Url.Authority}{Prefix}dashboard?requester={requester}&session={session}");
            }
            else if (path == "api/offers")
            {
                var offers = JObject.Parse(File.ReadAllText(DataFile("InstantInkOffers.json")))[request.QueryString["region"] ?? "US"];
                Write(response, offers == null ? 404 : 200, "application/json", offers?.ToString() ?? "No offers for the region");
            }
            else if (isApi)
            {
                Write(response, 404, "text/plain", "No Instant Ink service " + path);
            }
            else
            {
                var query = WebUtility.UrlDecode(request.Url.Query.TrimStart('?'));
                var title = WebUtility.HtmlEncode($"Instant Ink {path.TrimEnd('/')} {query}".Replace("  ", " ").Trim());
                Write(response, 200, "text/html", $"<html><head><title>{title}</title></head><body><h1>{title}</h1></body></html>");
            }
        }
    }
}
