// Stand-in for the printer protocol stack (IXVEVO.Jarvis.DeviceSvcs / Discovery): the printer state reasons a job's
// confirmation compares a printer's status with.
using IXVEVO.Jarvis.DeviceSvcs.Definitions;

namespace IXVEVO.Jarvis.DeviceSvcs.Ipp.Operations.ConfirmationJob
{
    public static class DeviceStateReasons
    {
        public const StatusType PrinterIsOffline = StatusType.StatusOffline;
    }
}
