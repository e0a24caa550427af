// Stand-in server for the vendor's automatic supply replenishment service (ARS): POST
// /ars/api/v1/servicemanagement with the x-api-key header answers, for a printer enrolled in
// Data/ArsEnrollments.json (by serial number), its management information; 404 for one that is not,
// 401 for a key the data file does not hold. Manage pages of the enrolled printers are plain HTML.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using Newtonsoft.Json.Linq;

namespace StandInServices
{
    public class AutoReplenishmentStandInService : StandInService
    {
        private readonly JObject _data = JObject.Parse(File.ReadAllText(DataFile("ArsEnrollments.json")));
        private readonly List<JObject> _requests = new List<JObject>();

        public override string Prefix => "/ars/";

        /// <summary>
        /// The requests' bodies, as they were sent.
        /// </summary>
        public IReadOnlyList<JObject> Requests
        {
            get
            {
                lock (_requests)
                {
                    return _requests.ToList();
                }
            }
        }

        public override void Handle(HttpListenerRequest request, HttpListenerResponse response, string path)
        {
            if (path.StartsWith("manage/"))
            {
                Write(response, 200, "text/html", $"<html><body><h1>Supply replenishment</h1><p>Printer {WebUtility.HtmlEncode(path.Substring("manage/".Length))}</p></body></html>");
                return;
            }
            if (path != "api/v1/servicemanagement" || request.HttpMethod != "POST")
            {
                Write(response, 404, "text/plain", "No such ARS call: " + request.HttpMethod + " " + path);
                return;
            }
            if (!_data["apiKeys"].Values<string>().Contains(request.Headers["x-api-key"]))
            {
                Write(response, 401, "text/plain", "The API key is not valid.");
                return;
            }
            var body = JObject.Parse(ReadBody(request));
            lock (_requests)
            {
                _requests.Add(body);
            }
            var serial = (string)body["printer"]?["printerSerialNumber"];
            var enrolled = _data["enrollments"].FirstOrDefault(e => (string)e["printerSerialNumber"] == serial);
            if (enrolled == null)
            {
                Write(response, 404, "text/plain", $"Printer {serial} is not enrolled.");
                return;
            }
            Write(response, 200, "application/json", enrolled["serviceManagement"].ToString());
        }
    }
}
