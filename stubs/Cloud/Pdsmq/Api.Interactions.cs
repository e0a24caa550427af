// Stand-in for the vendor's telemetry SDK (Pdsmq): the user's interactions (screens, buttons, links, ads,
// forms) and the system information, kept as events like the others, each with the names it was given and
// its custom fields.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Pdsmq
{
    public partial class Api
    {
        public enum AdType
        {
            Hensel,
            InstantInk,
            Promotion,
            VirtualAlert
        }

        public Task ScreenDisplayedAsync(string appFlow, string screenPath, string screenName, string screenMode = null, IDictionary<string, string> localContext = null)
        {
            return RecordInteraction("ScreenDisplayed", screenName, localContext, ("app_flow", appFlow), ("screen_path", screenPath), ("screen_mode", screenMode));
        }

        public Task ButtonClickedAsync(string appFlow, string screenPath, string screenName, string screenMode, string controlName, IDictionary<string, string> customParams = null, IDictionary<string, string> localContext = null)
        {
            return RecordInteraction("ButtonClicked", controlName, Merge(customParams, localContext), ("app_flow", appFlow), ("screen_path", screenPath), ("screen_name", screenName), ("screen_mode", screenMode));
        }

        public Task HyperlinkClickedAsync(string appFlow, string screenPath, string screenName, string screenMode, string linkName, IDictionary<string, string> customParams = null)
        {
            return RecordInteraction("HyperlinkClicked", linkName, customParams, ("app_flow", appFlow), ("screen_path", screenPath), ("screen_name", screenName), ("screen_mode", screenMode));
        }

        public Task AdDisplayedAsync(AdType adType, string adName, string adPlacement, string adCampaign, string appFlow, string screenPath = null, string pageImpressionName = null, string screenMode = null, string metricName = null, IDictionary<string, string> customParams = null)
        {
            return RecordInteraction("AdDisplayed", metricName, customParams, ("ad_type", adType.ToString()), ("ad_name", adName), ("ad_placement", adPlacement), ("ad_campaign", adCampaign), ("app_flow", appFlow), ("screen_path", screenPath), ("screen_name", pageImpressionName), ("screen_mode", screenMode));
        }

        public Task AdClickedAsync(AdType adType, string adName, string adPlacement, string adCampaign, string appFlow, string screenPath = null, string pageImpressionName = null, string screenMode = null, string metricName = null, IDictionary<string, string> customParams = null)
        {
            return RecordInteraction("AdClicked", metricName, customParams, ("ad_type", adType.ToString()), ("ad_name", adName), ("ad_placement", adPlacement), ("ad_campaign", adCampaign), ("app_flow", appFlow), ("screen_path", screenPath), ("screen_name", pageImpressionName), ("screen_mode", screenMode));
        }

        public Task FormSubmittedAsync(string category, string appId, string schemaName, string schemaVersion, IDictionary<string, string> fields, IDictionary<string, string> customParams, IDictionary<string, string> localContext)
        {
            return RecordInteraction("FormSubmitted", schemaName, Merge(Merge(customParams, localContext), fields), ("category", category), ("app_id", appId), ("schema_version", schemaVersion));
        }

        public Task TrackSystemInformationAsync()
        {
            return RecordInteraction("SystemInformation", "system_info", null, ("os", Environment.OSVersion.VersionString), ("processors", Environment.ProcessorCount.ToString()));
        }

        /// <summary>
        /// The later dictionary's fields win; a null field value is left out.
        /// </summary>
        private static IDictionary<string, string> Merge(IDictionary<string, string> first, IDictionary<string, string> second)
        {
            var all = first == null ? new Dictionary<string, string>() : new Dictionary<string, string>(first);
            foreach (var field in second ?? new Dictionary<string, string>())
            {
                if (field.Value != null)
                {
                    all[field.Key] = field.Value;
                }
            }
            return all;
        }

        private Task RecordInteraction(string kind, string name, IDictionary<string, string> custom, params (string Key, string Value)[] fields)
        {
            var named = new Dictionary<string, string>();
            foreach (var field in fields)
            {
                named[field.Key] = field.Value;
            }
            Record(kind, name, Merge(custom, named));
            return Task.CompletedTask;
        }
    }
}
