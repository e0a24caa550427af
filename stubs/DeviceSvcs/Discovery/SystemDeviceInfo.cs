// Stand-in for the printer protocol stack (IXVEVO.Jarvis.DeviceSvcs / Discovery): a print queue this computer has for a printer.
namespace IXVEVO.Jarvis.Discovery
{
    public class SystemDeviceInfo
    {
        public string Name { get; set; }

        /// <summary>
        /// The queue's device URI.
        /// </summary>
        public string PrinterPort { get; set; }
    }
}
