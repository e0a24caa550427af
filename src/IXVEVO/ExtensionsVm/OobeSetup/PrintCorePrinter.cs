using System;
using System.Linq;
using IXVEVO.Jarvis.Discovery;

namespace IXVEVO.ExtensionsVm.OobeSetup
{
    /// <summary>
    /// What the Mac's print system tells of a printer's print queue.
    /// </summary>
    public static class PrintCorePrinter
    {
        /// <summary>
        /// The location the Mac gives the print queue of a printer attached by USB: the Mac's own
        /// name; null for a printer with no USB queue.
        /// </summary>
        public static string GetUsbLocation(DiscoveredDevice device)
        {
            var usbAddress = device?.Usb?.Address;
            var usbQueue = !string.IsNullOrEmpty(usbAddress) && device.SystemDevices.Any(q => q.PrinterPort == usbAddress);
            return usbQueue ? Environment.MachineName : null;
        }
    }
}
