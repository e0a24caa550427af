// Stand-in for the printer protocol stack (IXVEVO.Jarvis.DeviceSvcs / Discovery): a print job sent to a printer through the vendor's cloud (no members used yet).
namespace IXVEVO.Jarvis.DeviceSvcs.HpConnected
{
    public interface IConnectedRemoteJob
    {
    }
}
