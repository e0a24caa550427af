// Stand-in for the vendor's consent service client (IXVEVO.AlpacaService): the access token the service issued.
namespace IXVEVO.AlpacaService
{
    public class TokenResponse
    {
        public string Access_token { get; set; }
    }
}
