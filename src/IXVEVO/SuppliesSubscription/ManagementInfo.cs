/*
 * Mirrors the reply that GetServiceManagementInfo deserializes: a loi string plus nested support
 * and service-settings blocks of texts, links and image.
 */
using Newtonsoft.Json;

namespace IXVEVO.SuppliesSubscription
{
    public class ServiceManagementInfo
    {
        public string loi { get; set; }
        public SupportInfo support { get; set; }
        public ServiceSettingsInfo serviceSettings { get; set; }
    }

    public class SupportInfo
    {
        public string longText { get; set; }
        public string shortText { get; set; }
        public string url { get; set; }
    }

    public class ServiceSettingsInfo
    {
        public string longText { get; set; }
        public string shortText { get; set; }
        public string image { get; set; }
        /// <summary>
        /// IsDeviceEnrolled treats a non-empty url here as proof that the device is enrolled.
        /// </summary>
        public string url { get; set; }
        public string copyright { get; set; }
    }
}
