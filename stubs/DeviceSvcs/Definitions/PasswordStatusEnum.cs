// Stand-in for the printer protocol stack (IXVEVO.Jarvis.DeviceSvcs / Discovery): whether a printer's administrator password is set; Yes
// and Set are one value.
namespace IXVEVO.Jarvis.DeviceSvcs.Definitions
{
    public enum PasswordStatusEnum
    {
        NotSet,
        Set,
        Yes = Set
    }
}
