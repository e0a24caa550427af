// Stand-in server for the vendor's web services: the products the support services know (Data/Products.json).
using System;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace StandInServices
{
    public static class Products
    {
        /// <summary>
        /// The product of that number, else of that name; null for one the services do not know.
        /// </summary>
        public static JToken Product(string productNumber, string name)
        {
            return JObject.Parse(File.ReadAllText(StandInService.DataFile("Products.json")))["products"]
                .FirstOrDefault(p => (!string.IsNullOrEmpty(productNumber) && string.Equals((string)p["productNumber"], productNumber, StringComparison.OrdinalIgnoreCase))
                    || (!string.IsNullOrEmpty(name) && (string)p["name"] == name));
        }
    }
}
