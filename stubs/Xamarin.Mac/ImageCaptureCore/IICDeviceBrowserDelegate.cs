// Stand-in for macOS ImageCaptureCore: what a device browser tells as devices come and go.
namespace ImageCaptureCore
{
    public interface IICDeviceBrowserDelegate
    {
        void DidAddDevice(ICDeviceBrowser browser, ICDevice device, bool moreComing);

        void DidRemoveDevice(ICDeviceBrowser browser, ICDevice device, bool moreGoing);
    }
}
