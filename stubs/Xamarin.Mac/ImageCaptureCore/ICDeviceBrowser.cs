// Stand-in for macOS ImageCaptureCore: finds the scanners of Scanners.json (in the program folder) whose
// place its mask names, telling its delegate of each as it starts.
using System.Collections.Generic;
using System.Linq;
using Foundation;

namespace ImageCaptureCore
{
    public class ICDeviceBrowser : NSObject
    {
        public IICDeviceBrowserDelegate Delegate { get; set; }

        public ICBrowsedDeviceType BrowsedDeviceTypeMask { get; set; }

        public bool Browsing { get; private set; }

        public void Start()
        {
            Browsing = true;
            var found = BrowsedDeviceTypeMask.HasFlag(ICBrowsedDeviceType.Scanner)
                ? ICScannerDevice.All.Where(s => (BrowsedDeviceTypeMask & s.Location) != 0).ToList()
                : new List<ICScannerDevice>();
            for (var i = 0; i < found.Count; i++)
            {
                Delegate?.DidAddDevice(this, found[i], i < found.Count - 1);
            }
        }

        public void Stop()
        {
            Browsing = false;
        }
    }
}
