// Stand-in for the printer protocol stack (IXVEVO.Jarvis.DeviceSvcs / Discovery): a printer's country or region, language and auto-off, with the choices it offers (an empty list for one it does not).
using System.Collections.Generic;

namespace IXVEVO.Jarvis.DeviceSvcs.Definitions
{
    public class SystemSettingsContainer
    {
        public string CountryRegion { get; set; }

        public List<string> SupportedCountriesAndRegions { get; set; }

        public string Language { get; set; }

        public List<string> SupportedLanguages { get; set; }

        public int AutoOffMinutes { get; set; }

        public List<int> SupportedAutoOffMinutes { get; set; }
    }
}
