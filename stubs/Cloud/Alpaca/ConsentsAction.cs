// Stand-in for the vendor's consent service client (IXVEVO.AlpacaService): what a consent says.
namespace IXVEVO.AlpacaService
{
    public enum ConsentsAction
    {
        Opt_in,
        Opt_out
    }
}
