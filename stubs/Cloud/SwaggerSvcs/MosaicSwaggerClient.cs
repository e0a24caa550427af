// Stand-in for the vendor's Mosaic web service client (swagger): made over the program's HTTP provider;
// describes the features of the vendor's services (the repositories Smart Tasks saves to) and of printer
// models from the catalogue in CloudServices.json (StandInSmartTasksCloud).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using IXVEVO.MosaicService;
using IXVEVO.SmartTasks;
using Newtonsoft.Json.Linq;

namespace IXVEVO.Jarvis.Http
{
    public class MosaicSwaggerClient
    {
        public MosaicSwaggerClient(IHttpProvider httpProvider)
        {
            HttpProvider = httpProvider;
        }

        public IHttpProvider HttpProvider { get; }

        public IHttpProvider Client => HttpProvider;

        public string BaseUrl { get; set; }

        public TimeSpan Timeout { get; set; }

        /// <summary>
        /// The service's features; the locale and client are not told apart by the stand-in.
        /// </summary>
        public Task<SwaggerResponse<List<ServiceFeature>>> ServiceFeaturesAsync(ServiceName serviceName, string locale, string clientId)
        {
            var features = StandInSmartTasksCloud.Catalogue["repositories"]
                .Select(r => new ServiceFeature { FeatureName = (string)r["type"], DisplayName = (string)r["displayName"] })
                .ToList();
            return Task.FromResult(new SwaggerResponse<List<ServiceFeature>>(200, features));
        }

        /// <summary>
        /// The cloud features of each model the catalogue knows; a model it does not know has none.
        /// </summary>
        public Task<SwaggerResponse<List<PrinterFeature>>> PrinterFeaturesAsync(List<string> models, string locale, string clientId)
        {
            var known = (JObject)StandInSmartTasksCloud.Catalogue["printerFeatures"];
            var features = models.Select(m => new PrinterFeature
            {
                ModelName = m,
                Features = (known[m]?.Values<string>() ?? Enumerable.Empty<string>()).Select(f => new PrinterFeatureItem { FeatureName = f }).ToList()
            }).ToList();
            return Task.FromResult(new SwaggerResponse<List<PrinterFeature>>(200, features));
        }
    }
}
