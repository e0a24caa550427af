// Stand-in for the vendor's fax service client (HP.SoftFax): the printer a fax session is for.
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace HP.SoftFax
{
    [JsonObject(NamingStrategyType = typeof(SnakeCaseNamingStrategy))]
    public class Device_info
    {
        public string Product_number { get; set; }

        public Device_infoStatus Status { get; set; }

        public int Capabilities { get; set; }
    }
}
