// Stand-in server for the vendor's web services: the support site's pages (product, software, solution
// documents), each a plain page naming what was asked for.
using System.Net;

namespace StandInServices
{
    public class SupportPagesService : StandInService
    {
        public override string Prefix => "/support/";

        public override void Handle(HttpListenerRequest request, HttpListenerResponse response, string path)
        {
            Write(response, 200, "text/html", $"<html><body><h1>Support</h1><p>{WebUtility.HtmlEncode(path + request.Url.Query)}</p></body></html>");
        }
    }
}
