namespace IXVEVO.Jarvis.Definitions
{
    /// <summary>
    /// Outcome of configuring a printer's or this computer's Wi-Fi. Error comes first, so a result
    /// not set reads as a failure.
    /// </summary>
    public enum WifiConfigResult
    {
        Error,
        Success,
        Cancelled,
        BadCredentials,
        InternalAppError,
        OutOfBandSecurity,
        BusyState,
        BleQualityBad
    }
}
