// Stand-in for the vendor's consent service client (IXVEVO.AlpacaService): a search for the consents still in
// force, the ones no later consent of the same device and purpose has replaced.
namespace IXVEVO.AlpacaService
{
    public enum SearchActive
    {
        True
    }
}
