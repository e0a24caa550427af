namespace IXVEVO.Jarvis.Definitions
{
    /// <summary>
    /// Outcome of configuring a printer's or this computer's Wi-Fi.
    /// </summary>
    public enum WifiConfigResult
    {
        Success,
        Cancelled,
        BadCredentials,
        InternalAppError,
        OutOfBandSecurity,
        Error,
        BusyState,
        BleQualityBad
    }
}
