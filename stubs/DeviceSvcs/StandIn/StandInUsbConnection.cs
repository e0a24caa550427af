// Stand-in for the printer protocol stack (IXVEVO.Jarvis.DeviceSvcs / Discovery): how a stand-in printer is attached by USB.
namespace IXVEVO.Jarvis.DeviceSvcs.StandIn
{
    public class StandInUsbConnection
    {
        /// <summary>
        /// The USB device address (a usb:// URI).
        /// </summary>
        public string Address { get; set; }

        /// <summary>
        /// Whether the printer speaks IPP over USB.
        /// </summary>
        public bool IppUsb { get; set; }
    }
}
