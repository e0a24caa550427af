using System.Collections.Generic;
using Newtonsoft.Json;

namespace IXVEVO.OwsCommunication
{
    /// <summary>
    /// One setup action the OWS session hands out: the command to run, its parameters and the
    /// address its completion is reported to.
    /// </summary>
    public class OwsAction
    {
        public string command { get; set; }

        public string resultUrl { get; set; }

        [JsonProperty("params")]
        public Dictionary<string, object> Params { get; set; } = new Dictionary<string, object>();
    }
}
