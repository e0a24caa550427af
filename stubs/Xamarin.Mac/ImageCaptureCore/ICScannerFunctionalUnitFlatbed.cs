// Stand-in for macOS ImageCaptureCore: a scanner's glass. What lies on it is one picture of the whole
// glass.
using CoreGraphics;
using Foundation;

namespace ImageCaptureCore
{
    public class ICScannerFunctionalUnitFlatbed : ICScannerFunctionalUnit
    {
        internal ICScannerFunctionalUnitFlatbed(CGSize physicalSize, NSIndexSet resolutions, NSIndexSet documentTypes, string glass)
            : base(ICScannerFunctionalUnitType.Flatbed, physicalSize, resolutions)
        {
            SupportedDocumentTypes = documentTypes;
            Glass = glass;
        }

        public NSIndexSet SupportedDocumentTypes { get; }

        public override bool CanPerformOverviewScan => true;

        /// <summary>
        /// The picture of the glass, as wide and high as the glass.
        /// </summary>
        internal string Glass { get; }
    }
}
