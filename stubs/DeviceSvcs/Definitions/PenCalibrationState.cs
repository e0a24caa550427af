// Stand-in for the printer protocol stack (IXVEVO.Jarvis.DeviceSvcs / Discovery): where a printer is in aligning its print heads.
namespace IXVEVO.Jarvis.DeviceSvcs.Definitions
{
    public enum PenCalibrationState
    {
        Unknown,
        Idle,
        IDLE,
        CLEAN,
        COMMAND_IN_PROGRESS,
        PRINTING_PEN_ALIGNMENT_PAGE,
        PRINTHEAD_ALIGNMENT_AUTO,
        PRINTHEAD_ALIGNMENT_MANUAL,
        CALIBRATION_COMPLETED,
        Off,
        PenInProgress,
        PenCalibratedReadyToScan,
        ScanReady,
        ScanInProgress,
        Paused,
        WaitingOnReinsertAfterPrint,
        Absent,
        Done,

        /// <summary>
        /// Printing the page is the first level of a semi-automatic alignment.
        /// </summary>
        Level1Print = PenInProgress
    }
}
