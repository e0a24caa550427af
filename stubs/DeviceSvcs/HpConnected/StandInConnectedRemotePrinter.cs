// Stand-in for the printer protocol stack (IXVEVO.Jarvis.DeviceSvcs / Discovery): a stand-in printer as the signed-in user's cloud account holds it.
namespace IXVEVO.Jarvis.DeviceSvcs.HpConnected
{
    public class StandInConnectedRemotePrinter : IConnectedRemotePrinter
    {
        public string claimedPrinter { get; set; }

        public ClaimedPrinterInfo claimedPrinterInfo { get; set; }
    }
}
