using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace IXVEVO.OwsCommunication
{
    /// <summary>
    /// The printer part of a setup session: its identity, how the computer reaches it, and the
    /// documents the actions read from it (Base64).
    /// </summary>
    public class OwsDeviceData
    {
        public string modelName { get; set; }

        public string serialNumber { get; set; }

        public string uuid { get; set; }

        public string productNumber { get; set; }

        [JsonConverter(typeof(StringEnumConverter))]
        public OwsConnectivityToDeviceEnum connectivity { get; set; }

        public string oobeStatus { get; set; }

        public string productStatus { get; set; }

        public string claimPostcard { get; set; }

        public string supportedLocales { get; set; }

        public string suppliesInfo { get; set; }
    }
}
