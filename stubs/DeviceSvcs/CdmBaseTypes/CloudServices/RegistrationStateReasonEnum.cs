// Stand-in for the printer protocol stack (IXVEVO.Jarvis.DeviceSvcs / Discovery): why the printer's web services registration stopped.
namespace IXVEVO.Jarvis.DeviceSvcs.CdmBaseTypes.CloudServices
{
    public enum RegistrationStateReasonEnum
    {
        None,
        ServerError,
        Forbidden
    }
}
