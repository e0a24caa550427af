// Stand-in for the printer protocol stack (IXVEVO.Jarvis.DeviceSvcs / Discovery): how serious a printer's alert is.
namespace IXVEVO.Jarvis.DeviceSvcs.Definitions
{
    public enum AlertSeverity
    {
        None,
        Info,
        Warning,
        Error
    }
}
