// Stand-in server for a network printer's own web pages (its embedded web server on port 80, which the printer's web page
// in the program reaches through the EWS proxy): a plain page for each address, naming the printer's address and the page
// asked for, its style sheet, and a form whose POST is answered with what it was sent.
using System.Net;

namespace StandInServices
{
    public class PrinterPagesService : StandInService
    {
        public override string Prefix => "/";

        public override int Port => 80;

        public override void Handle(HttpListenerRequest request, HttpListenerResponse response, string path)
        {
            if (path.EndsWith(".css"))
            {
                Write(response, 200, "text/css", "body { font-family: sans-serif; }");
                return;
            }
            var page = path.Length == 0 ? "home" : WebUtility.HtmlEncode(path);
            var body = request.HttpMethod == "POST" ? $"<p>Saved: {WebUtility.HtmlEncode(ReadBody(request))}</p>" : string.Empty;
            Write(response, 200, "text/html", $"<html><head><title>Printer web page {page}</title><link rel=\"stylesheet\" href=\"/style.css\"></head>"
                + $"<body><h1>Printer at {WebUtility.HtmlEncode(request.Url.Host)}: {page}</h1>{body}<a href=\"/\">Home</a> <a href=\"/info.htm\">Information</a> <a href=\"/supplies.htm\">Supplies</a></body></html>");
        }
    }
}
