// Stand-in for the printer protocol stack (IXVEVO.Jarvis.DeviceSvcs / Discovery): the CDM service of a printer that takes
// the program's remote authentication (no members used; it names the service).
namespace IXVEVO.Jarvis.DeviceSvcs.Cdm
{
    public interface IRemoteAuthHelper
    {
    }
}
