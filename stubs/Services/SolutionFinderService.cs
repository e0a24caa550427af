// Stand-in server for the vendor's web services: the solution finder's search (port 80, as the code sets it).
// A search names the product (number or name), the issue (the printer's status or a request) and the
// language; it is answered with the solutions of Data/Solutions.json for that product and issue, then the
// product's page where Data/Products.json knows the product.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using Newtonsoft.Json.Linq;

namespace StandInServices
{
    public class SolutionFinderService : StandInService
    {
        public override string Prefix => "/embed/sfs/";

        public override int Port => 80;

        /// <summary>
        /// The query of each search, in order.
        /// </summary>
        public ConcurrentQueue<string> Searches { get; } = new ConcurrentQueue<string>();

        public override void Handle(HttpListenerRequest request, HttpListenerResponse response, string path)
        {
            Searches.Enqueue(request.Url.Query);
            var query = request.QueryString;
            var product = Products.Product(query["ProductNumber"], query["ProductName"]);
            var number = (string)product?["productNumber"] ?? query["ProductNumber"];
            var issue = query["PrtrIssue"] == "DeviceStatus" ? query["PrtrSubIssue"] : query["PrtrIssue"];
            var answers = JObject.Parse(File.ReadAllText(DataFile("Solutions.json")))["solutions"]
                .Where(s => (string)s["issue"] == issue && ((string)s["product"] == "*" || (string)s["product"] == number))
                .Select(s => new JObject
                {
                    ["SolutionType"] = "SolutionFound",
                    ["Title"] = s["title"],
                    ["Description"] = s["description"],
                    ["Uri"] = $"{StandInServer.Address}support/document/{s["id"]}?lc={s["lc"]}",
                    ["UriType"] = "Document",
                    ["lc"] = s["lc"]
                }).ToList();
            if (product != null)
            {
                answers.Add(new JObject
                {
                    ["SolutionType"] = "PageOfLinks",
                    ["Uri"] = $"{StandInServer.Address}support/product/{number}?lc={query["lc"]}&cc={query["cc"]}",
                    ["UriType"] = "ProductPage",
                    ["lc"] = query["lc"]
                });
            }
            Write(response, 200, "application/json", new JArray(answers).ToString());
        }
    }
}
