// Stand-in for the printer protocol stack (IXVEVO.Jarvis.DeviceSvcs / Discovery): whether the printer's web pages have an administrator password.
namespace IXVEVO.Jarvis.DeviceSvcs.Definitions
{
    public enum PasswordStatusEnum
    {
        None,
        Set,
        Yes
    }
}
