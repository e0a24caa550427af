// Stand-in for the vendor's consent service client (IXVEVO.AlpacaService): how a search matches purposes.
namespace IXVEVO.AlpacaService
{
    public enum SearchPurposeSearchType
    {
        Equal
    }
}
