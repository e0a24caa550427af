// Stand-in for macOS ImageCaptureCore: a device the device browser found. A session opens and closes at
// once, telling the delegate.
using Foundation;

namespace ImageCaptureCore
{
    public class ICDevice : NSObject
    {
        internal ICDevice(string name, string uuid, ICBrowsedDeviceType location)
        {
            Name = name;
            Uuid = uuid;
            Location = location;
        }

        public string Name { get; }

        public string Uuid { get; }

        public ICDeviceDelegate Delegate { get; set; }

        public bool HasOpenSession { get; private set; }

        /// <summary>
        /// Where the device is (local, shared, Bonjour, Bluetooth).
        /// </summary>
        internal ICBrowsedDeviceType Location { get; }

        public virtual void RequestOpenSession()
        {
            HasOpenSession = true;
            Delegate?.DidOpenSession(this, null);
        }

        public virtual void RequestCloseSession()
        {
            HasOpenSession = false;
            Delegate?.DidCloseSession(this, null);
        }

        public override string ToString()
        {
            return Name;
        }
    }
}
