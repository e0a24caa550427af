// Stand-in for the vendor's consent service client (IXVEVO.AlpacaService): one statement of a purpose.
namespace IXVEVO.AlpacaService
{
    public class Purpose
    {
        public string PurposeId { get; set; }

        public Verbiage Verbiage { get; set; }
    }
}
