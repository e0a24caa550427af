// Stand-in for the vendor's telemetry SDK (Pdsmq): the ads shown to the user, kept as events like the others.
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Pdsmq
{
    public partial class Api
    {
        public enum AdType
        {
            InstantInk,
            VirtualAlert
        }

        public Task AdDisplayedAsync(AdType adType, string adName, string adSource, string adPosition, string appFlow, string screenName = null, string pageImpressionName = null, string adId = null, string metricName = null)
        {
            Record("AdDisplayed", adType.ToString(), new Dictionary<string, string>
            {
                { "ad_name", adName },
                { "ad_source", adSource },
                { "ad_position", adPosition },
                { "app_flow", appFlow },
                { "screen_name", screenName },
                { "page_impression", pageImpressionName },
                { "ad_id", adId },
                { "metric_name", metricName }
            });
            return Task.CompletedTask;
        }
    }
}
