// Stand-in for the printer protocol stack (IXVEVO.Jarvis.DeviceSvcs / Discovery): what the cloud keeps of a claimed printer for
// printing to it: its cloud id and uuid, its make and model, whether it keeps a persistent connection to the cloud.
namespace IXVEVO.Jarvis.DeviceSvcs.HpConnected
{
    public partial class ClaimedPrinterInfo
    {
        public string printer_id { get; set; }

        public string printer_uuid { get; set; }

        public string make_and_model { get; set; }

        public bool optimizedConnectivity { get; set; }
    }
}
