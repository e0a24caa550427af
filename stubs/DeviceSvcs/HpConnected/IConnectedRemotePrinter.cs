// Stand-in for the printer protocol stack (IXVEVO.Jarvis.DeviceSvcs / Discovery): a printer claimed in the user's cloud account.
namespace IXVEVO.Jarvis.DeviceSvcs.HpConnected
{
    public partial interface IConnectedRemotePrinter
    {
        /// <summary>
        /// The claimed printer's cloud id.
        /// </summary>
        string claimedPrinter { get; }

        ClaimedPrinterInfo claimedPrinterInfo { get; }
    }
}
