using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace IXVEVO.OwsCommunication
{
    /// <summary>
    /// The application part of a session: which app on which system sets the printer up.
    /// </summary>
    public class OwsAppData : ISetupAppBase
    {
        public string clientID { get; set; }

        public string version { get; set; }

        public string language { get; set; }

        public string country { get; set; }

        public int viewWidth { get; set; }

        public int viewHeight { get; set; }

        [JsonConverter(typeof(StringEnumConverter))]
        public OwsSetupHostOsTypeEnum os { get; set; }

        [JsonConverter(typeof(StringEnumConverter))]
        public OwsSetupOnboardingType onboardingType { get; set; }
    }
}
