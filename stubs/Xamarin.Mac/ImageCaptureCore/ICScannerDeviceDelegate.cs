// Stand-in for macOS ImageCaptureCore: what a scanner tells its delegate (functional unit chosen, pages
// scanned, scans done); each does nothing unless overridden.
using Foundation;

namespace ImageCaptureCore
{
    public class ICScannerDeviceDelegate : ICDeviceDelegate
    {
        public virtual void DidBecomeAvailable(ICScannerDevice scanner)
        {
        }

        public virtual void DidSelectFunctionalUnit(ICScannerDevice scanner, ICScannerFunctionalUnit functionalUnit, NSError error)
        {
        }

        public virtual void DidCompleteOverviewScan(ICScannerDevice scanner, NSError error)
        {
        }

        public virtual void DidScanToBandData(ICScannerDevice scanner, ICScannerBandData data)
        {
        }

        public virtual void DidScanToUrl(ICScannerDevice scanner, NSUrl url)
        {
        }

        public virtual void DidScanToUrl(ICScannerDevice scanner, NSUrl url, NSData data)
        {
        }

        public virtual void DidCompleteScan(ICScannerDevice scanner, NSError error)
        {
        }
    }
}
