/*
 * How a scanned network operates: through an access point, or ad hoc.
 */
namespace IXVEVO.Jarvis.Definitions
{
    public enum WifiCommunicationMode
    {
        AccessPoint,
        AdHoc
    }
}
