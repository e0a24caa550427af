// Stand-in for the printer protocol stack (IXVEVO.Jarvis.DeviceSvcs / Discovery): a printer claimed in the user's cloud account (no members used yet).
namespace IXVEVO.Jarvis.DeviceSvcs.HpConnected
{
    public interface IConnectedRemotePrinter
    {
    }
}
