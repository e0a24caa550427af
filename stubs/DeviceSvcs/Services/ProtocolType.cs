// Stand-in for the printer protocol stack (IXVEVO.Jarvis.DeviceSvcs / Discovery): the protocol a status read goes through.
namespace IXVEVO.Jarvis.DeviceSvcs.Services
{
    public enum ProtocolType
    {
        DiscoveryProtocol
    }
}
