// Stand-in for the vendor's consent service client (IXVEVO.AlpacaService): the consents a search found.
using System.Collections.Generic;

namespace IXVEVO.AlpacaService
{
    public class SearchResponse
    {
        public List<Consents> Records { get; set; }
    }
}
