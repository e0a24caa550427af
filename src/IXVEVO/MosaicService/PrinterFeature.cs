using System.Collections.Generic;

namespace IXVEVO.MosaicService
{
    /// <summary>
    /// The cloud features of a printer model.
    /// </summary>
    public class PrinterFeature
    {
        public string ModelName { get; set; }

        public List<PrinterFeatureItem> Features { get; set; }
    }
}
