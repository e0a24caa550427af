// Stand-in for the printer protocol stack (IXVEVO.Jarvis.DeviceSvcs / Discovery): what discovery learnt about a printer on USB.
namespace IXVEVO.Jarvis.Discovery
{
    public class UsbDiscoveryInfo
    {
        /// <summary>
        /// The USB device address (a usb:// URI).
        /// </summary>
        public string Address { get; set; }

        public bool IsConnected { get; set; }

        public bool IsOnline { get; set; }
    }
}
