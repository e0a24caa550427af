// Stand-in for the vendor's consent service client (IXVEVO.AlpacaService): one consent, a data subject's opt-in
// or opt-out of a purpose under a statement's version; the service fills in the client that sent it.
namespace IXVEVO.AlpacaService
{
    public class Consents
    {
        public string ClientId { get; set; }

        public ConsentsAction Action { get; set; }

        public string PurposeId { get; set; }

        public DataSubject DataSubject { get; set; }

        public Verbiage Verbiage { get; set; }
    }
}
