// Stand-in for the printer protocol stack (IXVEVO.Jarvis.DeviceSvcs / Discovery): the answers a user may give a printer alert.
namespace IXVEVO.Jarvis.DeviceSvcs.Ledm
{
    public enum UserAction
    {
        Ok,
        OkContinue,
        Yes,
        No
    }
}
