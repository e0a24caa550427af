/*
 * Signal bands in ascending order, so comparing values follows strength.
 */
namespace IXVEVO.Jarvis.Definitions
{
    public enum WifiSignalStrength
    {
        NoSignal,
        VeryLow,
        Low,
        Good,
        VeryGood,
        Excellent
    }
}
