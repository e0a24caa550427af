// Stand-in for the printer protocol stack (IXVEVO.Jarvis.DeviceSvcs / Discovery): where the printer's print-head calibration stands.
namespace IXVEVO.Jarvis.DeviceSvcs.Definitions
{
    public enum PenCalibrationState
    {
        Unknown,
        Absent,
        Idle,
        Done,
        Level,
        Off,
        Paused,
        PenInProgress,
        ScanInProgress,
        ScanReady,
        PenCalibratedReadyToScan,
        WaitingOnReinsertAfterPrint,
        CLEAN,
        PRINTHEAD,
        CALIBRATION,
        IDLE,
        COMMAND,
        PRINTING
    }
}
