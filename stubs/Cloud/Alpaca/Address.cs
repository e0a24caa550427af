// Stand-in for the vendor's consent service client (IXVEVO.AlpacaService): where a data subject is.
namespace IXVEVO.AlpacaService
{
    public class Address
    {
        public string Country { get; set; }
    }
}
