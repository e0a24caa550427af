namespace IXVEVO.Jarvis.Definitions
{
    /// <summary>
    /// Whether a printer can join a Wi-Fi network; NotSet until it has been checked.
    /// </summary>
    public enum WifiCompatibility
    {
        NotSet
    }
}
