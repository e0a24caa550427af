using Chimera.Discovery.DataModel;

namespace Chimera.Scan
{
    /// <summary>
    /// What the next scan is to be: a colour document, 300 dpi, the whole flatbed, unless set otherwise.
    /// </summary>
    public class ScanSettings
    {
        public ScanCompression Compression { get; set; }

        public ScanPageSize PageSize { get; set; }

        public int Resolution { get; set; } = 300;

        public InputPaperSource PaperSource { get; set; } = InputPaperSource.Flatbed;

        public PageContent Content { get; set; }

        public ColorMode ScanColorMode { get; set; }
    }
}
