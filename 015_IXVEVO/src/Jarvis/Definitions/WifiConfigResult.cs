namespace IXVEVO.Jarvis.Definitions
{
    /// <summary>
    /// How giving a printer its Wi-Fi network went.
    /// </summary>
    public enum WifiConfigResult
    {
        Error,
        Success,
        BadCredentials,
        Cancelled,
        InternalAppError,
        OutOfBandSecurity,
        BusyState,
        BleQualityBad
    }
}
