using System.Collections.Generic;

namespace Chimera.Discovery.DataModel
{
    /// <summary>
    /// What a scanner offers: its flatbed and document feeder and the resolutions of each.
    /// </summary>
    public class ScannerCapabilities
    {
        public bool hasFlatbed { get; set; }

        public bool hasAdf { get; set; }

        public List<Res> supportedFlatbedResolutions { get; set; }

        public List<Res> supportedAdfResolutions { get; set; }
    }
}
