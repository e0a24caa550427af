// Stand-in for the vendor's consent service client (IXVEVO.AlpacaService): the action of the consents a search
// looks for.
namespace IXVEVO.AlpacaService
{
    public enum SearchAction
    {
        Opt_in
    }
}
