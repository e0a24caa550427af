/*
 * Plain data holders: HelpCenterJsonObject groups three links, each a JsonObjectHref carrying one
 * href string, and JsonObjectButtonLink holds a single buttonLink string.
 */
namespace IXVEVO.ExtensionsVm.SupportVm
{
    public class HelpCenterJsonObject
    {
        public JsonObjectHref chatbotLink { get; set; }
        public JsonObjectHref psdrLink { get; set; }
        public JsonObjectHref printerSupport { get; set; }
    }

    public class JsonObjectButtonLink
    {
        public string buttonLink;
    }

    public class JsonObjectHref
    {
        public string href;
    }
}
