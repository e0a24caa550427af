// Stand-in for the vendor's consent service client (IXVEVO.AlpacaService): a purpose's statement in one locale
// and version, and the lowest statement version a consent must have been given to still count.
namespace IXVEVO.AlpacaService
{
    public class Verbiage
    {
        public string Locale { get; set; }

        public string Version { get; set; }

        public string MinVersion { get; set; }

        public string Statement { get; set; }
    }
}
