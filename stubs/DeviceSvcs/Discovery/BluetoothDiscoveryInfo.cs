// Stand-in for the printer protocol stack (IXVEVO.Jarvis.DeviceSvcs / Discovery): the Bluetooth LE beacon of a printer in setup mode.
using System;

namespace IXVEVO.Jarvis.Discovery
{
    public class BluetoothDiscoveryInfo
    {
        /// <summary>
        /// Guid.Empty when no beacon was heard.
        /// </summary>
        public Guid DeviceId { get; set; }
    }
}
