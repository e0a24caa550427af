// Stand-in server for the vendor's web services: the product identification (port 80, as the code sets it).
// It is sent a product number with a language and a country, and answers the product's support and
// software pages, or nothing for a product it does not know.
using System.Collections.Concurrent;
using System.Net;
using Newtonsoft.Json.Linq;

namespace StandInServices
{
    public class ProductIdentificationService : StandInService
    {
        public override string Prefix => "/ediags/solutions/Productidentification";

        public override int Port => 80;

        /// <summary>
        /// The body of each request, in order.
        /// </summary>
        public ConcurrentQueue<string> Requests { get; } = new ConcurrentQueue<string>();

        public override void Handle(HttpListenerRequest request, HttpListenerResponse response, string path)
        {
            var body = ReadBody(request);
            Requests.Enqueue(body);
            var asked = JObject.Parse(body);
            var number = (string)asked["ProductNumber"];
            var answers = new JArray();
            if (Products.Product(number, null) != null)
            {
                var place = $"{number}?lc={asked["LanguageCode"]}&cc={asked["CountryCode"]}";
                answers.Add(new JObject
                {
                    ["SupportLink"] = new JObject { ["Uri"] = $"{StandInServer.Address}support/product/{place}" },
                    ["SoftwareLink"] = new JObject { ["Uri"] = $"{StandInServer.Address}support/software/{place}" }
                });
            }
            Write(response, 200, "application/json", answers.ToString());
        }
    }
}
