// Stand-in for the printer protocol stack (IXVEVO.Jarvis.DeviceSvcs / Discovery): the user's answer to a printer's alert.
namespace IXVEVO.Jarvis.DeviceSvcs.Ledm
{
    public enum UserAction
    {
        Ok,
        Yes,
        No
    }
}
