// Stand-in for the vendor's consent service client (IXVEVO.AlpacaService): a purpose's statements, oldest
// version first.
using System.Collections.Generic;

namespace IXVEVO.AlpacaService
{
    public class PurposeIdResponse
    {
        public List<Purpose> Records { get; set; }
    }
}
