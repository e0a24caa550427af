// Stand-in server for the vendor's web services: the virtual agent (chatbot), a plain page naming the
// printer and the status it was opened for.
using System.Net;

namespace StandInServices
{
    public class VirtualAgentService : StandInService
    {
        public override string Prefix => "/chatbot/";

        public override void Handle(HttpListenerRequest request, HttpListenerResponse response, string path)
        {
            var query = request.QueryString;
            Write(response, 200, "text/html", $"<html><body><h1>Virtual agent</h1><p>{WebUtility.HtmlEncode(query["ProductNumber"] + " " + query["statusCategory"] + " " + query["LaunchPoint"])}</p></body></html>");
        }
    }
}
