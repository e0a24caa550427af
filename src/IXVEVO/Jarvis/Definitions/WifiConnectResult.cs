namespace IXVEVO.Jarvis.Definitions
{
    /// <summary>
    /// Outcome of joining or leaving a Wi-Fi network.
    /// </summary>
    public enum WifiConnectResult
    {
        NotSet,
        Success,
        NotSuccess,
        AccessPointDisabled,
        AdapterNotFound
    }
}
