// Stand-in for the printer protocol stack (IXVEVO.Jarvis.DeviceSvcs / Discovery): the pages a printer prints by itself (reports, cleaning, calibration).
namespace IXVEVO.Jarvis.DeviceSvcs.Definitions
{
    public enum InternalPrintPageType
    {
        Unknown,
        Cleaning,
        PenCleaning,
        DeepCleaning,
        CleaningPage,
        CleaningVerificationPage,
        PrintQualityDiagnosticPage,
        DiagnosticPage,
        Calibration,
        LaserCalibration,

        /// <summary>
        /// The first cleaning level is the plain cleaning page.
        /// </summary>
        CleaningLevelOne = Cleaning
    }
}
