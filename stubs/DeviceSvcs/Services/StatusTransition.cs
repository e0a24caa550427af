// Stand-in for the printer protocol stack (IXVEVO.Jarvis.DeviceSvcs / Discovery): what a status monitor waits for: the job done, or the printer's command sequence (an alignment) completed.
namespace IXVEVO.Jarvis.DeviceSvcs.Services
{
    public enum StatusTransition
    {
        JobDone,
        COMMAND_SEQUENCE_COMPLETED
    }
}
