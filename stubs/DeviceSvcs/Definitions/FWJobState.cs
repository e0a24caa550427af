// Stand-in for the printer protocol stack (IXVEVO.Jarvis.DeviceSvcs / Discovery): the state of a job on the printer.
namespace IXVEVO.Jarvis.DeviceSvcs.Definitions
{
    public enum FWJobState
    {
        PROCESSING,
        PROCESSING_STOPPED,
        ABORTED,
        COMPLETED,
        ExecutionInProgress,
        ResourceUnavailable,
        Error,
        Canceled,
        Completed
    }
}
