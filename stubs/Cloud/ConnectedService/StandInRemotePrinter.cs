// Stand-in for the vendor's cloud printer service (IXVEVO.Jarvis.DeviceSvcs.HpConnected): a claimed printer as the cloud
// describes it.
using IXVEVO.Jarvis.DeviceSvcs.StandIn;

namespace IXVEVO.Jarvis.DeviceSvcs.HpConnected
{
    public class StandInRemotePrinter : IConnectedRemotePrinter
    {
        public StandInRemotePrinter(StandInPrinter printer)
        {
            ModelName = printer.ModelName;
            SerialNumber = printer.SerialNumber;
            Uuid = printer.Uuid;
        }

        public string ModelName { get; }

        public string SerialNumber { get; }

        public string Uuid { get; }
    }
}
