// Stand-in for the vendor's cloud service for connected printers (IXVEVO.Jarvis.DeviceSvcs.HpConnected): a printer as a user's cloud account holds it.
using IXVEVO.Jarvis.DeviceSvcs.StandIn;

namespace IXVEVO.Jarvis.DeviceSvcs.HpConnected
{
    public class StandInRemotePrinter : IConnectedRemotePrinter
    {
        public StandInRemotePrinter(StandInPrinter printer)
        {
            CloudId = printer.CloudId;
            SerialNumber = printer.SerialNumber;
            Uuid = printer.Uuid;
            ModelName = printer.ModelName;
        }

        public string CloudId { get; }

        public string SerialNumber { get; }

        public string Uuid { get; }

        public string ModelName { get; }
    }
}
