using System;

namespace IXVEVO.OMP
{
    /// <summary>
    /// An object stored in the vault, with its id and when it was stored.
    /// </summary>
    public class VaultData
    {
        public string __id { get; set; }

        public string __class { get; set; }

        public DateTime? __created { get; set; }

        public object __item { get; set; }
    }
}
