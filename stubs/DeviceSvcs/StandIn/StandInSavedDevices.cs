// Stand-in for the printer protocol stack (IXVEVO.Jarvis.DeviceSvcs / Discovery): the user's printers and the selected one as kept in the program's storage folder.
using System.Collections.Generic;

namespace IXVEVO.Jarvis.DeviceSvcs.StandIn
{
    public class StandInSavedDevices
    {
        public List<DeviceDataContract> Devices { get; set; }

        /// <summary>
        /// The place of the selected printer in Devices, or -1.
        /// </summary>
        public int SelectedIndex { get; set; }

        /// <summary>
        /// The selected printer when it is not one of Devices.
        /// </summary>
        public DeviceDataContract Selected { get; set; }
    }
}
