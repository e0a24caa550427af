/*
 * States a timer activity can be in; WaitingToStart is the default value.
 */
namespace IXVEVO.Jarvis.SysUtils
{
    public enum TimerActivityState
    {
        WaitingToStart,
        Executing,
        WaitingForNextExecution,
        WaitingForEnd,
        Completed,
        Suspended
    }
}
