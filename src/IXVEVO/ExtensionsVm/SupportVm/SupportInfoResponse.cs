using System.Collections.Generic;

namespace IXVEVO.ExtensionsVm.SupportVm
{
    /// <summary>
    /// One product the identification found, with its links (each under "Uri").
    /// </summary>
    public class SupportInfoResponse
    {
        public Dictionary<string, string> SupportLink { get; set; }

        public Dictionary<string, string> SoftwareLink { get; set; }
    }
}
