// Stand-in for the vendor's consent service client (IXVEVO.AlpacaService): what an access token is asked for.
namespace IXVEVO.AlpacaService
{
    public enum Scope
    {
        Profile_email_address_consent_country
    }
}
