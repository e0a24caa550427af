using System.Collections.Generic;

namespace IXVEVO.OMP
{
    /// <summary>
    /// One page of vault objects, with the links to the pages around it.
    /// </summary>
    public class VaultDataList
    {
        public List<VaultData> __items { get; set; }

        public List<VaultLink> __links { get; set; }
    }
}
