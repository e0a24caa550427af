// Stand-in for the printer protocol stack (IXVEVO.Jarvis.DeviceSvcs / Discovery): a stand-in printer's country or region, language and auto-off, with the choices it offers.
using System.Collections.Generic;

namespace IXVEVO.Jarvis.DeviceSvcs.StandIn
{
    public class StandInSystemSettings
    {
        /// <summary>
        /// A two-letter region code, such as US; empty while it is not set.
        /// </summary>
        public string CountryRegion { get; set; }

        public List<string> CountriesAndRegions { get; set; } = new List<string>();

        /// <summary>
        /// A language code, such as en.
        /// </summary>
        public string Language { get; set; }

        public List<string> Languages { get; set; } = new List<string>();

        /// <summary>
        /// Minutes of idleness after which the printer turns off.
        /// </summary>
        public int AutoOffMinutes { get; set; }

        public List<int> AutoOffChoices { get; set; } = new List<int>();
    }
}
