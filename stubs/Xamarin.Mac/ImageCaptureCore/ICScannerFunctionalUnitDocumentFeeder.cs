// Stand-in for macOS ImageCaptureCore: a scanner's document feeder, holding sheets of paper (a picture of
// each side) that every scan goes through.
using System.Collections.Generic;
using CoreGraphics;
using Foundation;

namespace ImageCaptureCore
{
    public class ICScannerFunctionalUnitDocumentFeeder : ICScannerFunctionalUnit
    {
        internal ICScannerFunctionalUnitDocumentFeeder(CGSize physicalSize, NSIndexSet resolutions, NSIndexSet documentTypes, bool duplex, List<string[]> sheets)
            : base(ICScannerFunctionalUnitType.DocumentFeeder, physicalSize, resolutions)
        {
            SupportedDocumentTypes = documentTypes;
            SupportsDuplexScanning = duplex;
            Sheets = sheets;
        }

        public NSIndexSet SupportedDocumentTypes { get; }

        public ICScannerDocumentType DocumentType { get; set; }

        public bool SupportsDuplexScanning { get; }

        public bool DuplexScanningEnabled { get; set; }

        public bool DocumentLoaded => Sheets.Count > 0;

        /// <summary>
        /// The sheets in the feeder: the pictures of their front and, where printed, back.
        /// </summary>
        internal List<string[]> Sheets { get; }
    }
}
