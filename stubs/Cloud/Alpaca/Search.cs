// Stand-in for the vendor's consent service client (IXVEVO.AlpacaService): a consent search, by a filter
// ("deviceId eq <id>") and the consents' action, optionally only the latest, still active consent of each
// device and purpose.
namespace IXVEVO.AlpacaService
{
    public class Search
    {
        public SearchPurposeSearchType PurposeSearchType { get; set; }

        public SearchActive Active { get; set; }

        public bool Latest { get; set; }

        public SearchAction Action { get; set; }

        public string Filter { get; set; }
    }
}
