// Stand-in for the printer protocol stack (IXVEVO.Jarvis.DeviceSvcs / Discovery): helpers over the
// printers the program has found.
using System.Threading.Tasks;

namespace IXVEVO.Jarvis.DeviceSvcs
{
    public static class PrintingDeviceDiscoveryHelpers
    {
        /// <summary>
        /// Reads again the status of the printer with the id, on the device objects the program
        /// holds for it.
        /// </summary>
        public static Task RefreshPrinterStatus(string deviceId)
        {
            return StandInDeviceManager.Current?.RefreshPrinterStatus(deviceId) ?? Task.CompletedTask;
        }
    }
}
