// Stand-in for the printer protocol stack (IXVEVO.Jarvis.DeviceSvcs / Discovery): whether the printer is registered with the web services.
namespace IXVEVO.Jarvis.DeviceSvcs.CdmBaseTypes.CloudServices
{
    public enum EPrintRegistrationState
    {
        NotRegistered,
        Registered
    }
}
