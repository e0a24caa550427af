// Stand-in for the vendor's cloud printer service (IXVEVO.Jarvis.DeviceSvcs.HpConnected): a claimed printer as the cloud
// describes it: its cloud id (the printer's uuid), its cloud e-mail, model, serial number.
using IXVEVO.Jarvis.DeviceSvcs.StandIn;

namespace IXVEVO.Jarvis.DeviceSvcs.HpConnected
{
    public partial class StandInRemotePrinter : IConnectedRemotePrinter
    {
        public StandInRemotePrinter(StandInPrinter printer)
        {
            ModelName = printer.ModelName;
            SerialNumber = printer.SerialNumber;
            Uuid = printer.Uuid;
            claimedPrinter = printer.Uuid;
            claimedPrinterInfo = new ClaimedPrinterInfo
            {
                email_address = printer.PrinterEmail,
                printer_id = printer.Uuid,
                printer_uuid = printer.Uuid,
                make_and_model = printer.ModelName,
                optimizedConnectivity = true
            };
        }

        public string ModelName { get; }

        public string SerialNumber { get; }

        public string Uuid { get; }

        public string claimedPrinter { get; }

        public ClaimedPrinterInfo claimedPrinterInfo { get; }
    }
}
