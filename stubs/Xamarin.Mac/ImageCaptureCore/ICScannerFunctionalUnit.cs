// Stand-in for macOS ImageCaptureCore: a part of a scanner that scans (flatbed, document feeder), with
// its settings for the next scan. Sizes and the scan area are in inches, the area's origin at the top
// left.
using CoreGraphics;
using Foundation;

namespace ImageCaptureCore
{
    public class ICScannerFunctionalUnit : NSObject
    {
        internal ICScannerFunctionalUnit(ICScannerFunctionalUnitType type, CGSize physicalSize, NSIndexSet resolutions)
        {
            Type = type;
            PhysicalSize = physicalSize;
            ScanArea = new CGRect(0, 0, physicalSize.Width, physicalSize.Height);
            SupportedResolutions = resolutions;
            Resolution = resolutions.IndexGreaterThanOrEqual(0);
            OverviewResolution = Resolution;
            PixelDataType = ICScannerPixelDataType.Rgb;
            BitDepth = ICScannerBitDepth.Bits8;
        }

        public ICScannerFunctionalUnitType Type { get; }

        public CGSize PhysicalSize { get; }

        public CGRect ScanArea { get; set; }

        public ICScannerMeasurementUnit MeasurementUnit { get; set; }

        public NSIndexSet SupportedResolutions { get; }

        public nuint Resolution { get; set; }

        public nuint OverviewResolution { get; set; }

        public ICScannerBitDepth BitDepth { get; set; }

        public ICScannerPixelDataType PixelDataType { get; set; }

        public virtual bool CanPerformOverviewScan => false;

        public bool ScanInProgress { get; internal set; }

        public bool OverviewScanInProgress { get; internal set; }

        /// <summary>
        /// What the last overview scan saw.
        /// </summary>
        public CGImage OverviewImage { get; internal set; }
    }
}
