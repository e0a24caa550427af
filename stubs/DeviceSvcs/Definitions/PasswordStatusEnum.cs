// Stand-in for the printer protocol stack (IXVEVO.Jarvis.DeviceSvcs / Discovery): whether a printer's administrator password is set.
namespace IXVEVO.Jarvis.DeviceSvcs.Definitions
{
    public enum PasswordStatusEnum
    {
        NotSet,
        Set
    }
}
