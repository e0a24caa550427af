// Stand-in for the printer protocol stack (IXVEVO.Jarvis.DeviceSvcs / Discovery): the user's role on a claimed printer.
namespace IXVEVO.Jarvis.DeviceSvcs.HpConnected
{
    public enum AuthorizedRoles
    {
        Owner
    }
}
