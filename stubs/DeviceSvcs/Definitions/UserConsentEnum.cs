// Stand-in for the printer protocol stack (IXVEVO.Jarvis.DeviceSvcs / Discovery): the user's answer to usage data collection on the printer.
namespace IXVEVO.Jarvis.DeviceSvcs.Definitions
{
    public enum UserConsentEnum
    {
        None,
        OptedIn,
        OptedOut
    }
}
