// Stand-in for the vendor's in-app pages (under /hpc3/in-app/): the Mac welcome page (mac/welcome), plain HTML
// naming what was asked for: a new or a returning user, the app instance and the purpose whose consent it
// tells of.
using System.Net;

namespace StandInServices
{
    public class WelcomeService : StandInService
    {
        public override string Prefix => "/hpc3/in-app/";

        public override void Handle(HttpListenerRequest request, HttpListenerResponse response, string path)
        {
            if (path != "mac/welcome" || request.HttpMethod != "GET")
            {
                Write(response, 404, "text/plain", "No in-app page " + path);
                return;
            }
            var query = request.QueryString;
            var greeting = query["newUser"] == "true" ? "Welcome" : "Welcome back";
            Write(response, 200, "text/html", $"<html><body><h1>{greeting}</h1><p>App instance {WebUtility.HtmlEncode(query["appInstanceId"])}</p>"
                + $"<p>Purpose {WebUtility.HtmlEncode(query["purposeId"])}</p></body></html>");
        }
    }
}
