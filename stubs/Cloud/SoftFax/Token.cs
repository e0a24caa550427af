// Stand-in for the vendor's fax service client (HP.SoftFax): the signed-in user's token an upload id is
// asked for with.
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace HP.SoftFax
{
    [JsonObject(NamingStrategyType = typeof(SnakeCaseNamingStrategy))]
    public class Token
    {
        public string Smart_token { get; set; }
    }
}
