namespace IXVEVO.AppTracking.Abstractions
{
    /// <summary>
    /// Member names serve as keys in the installDetails dictionary passed to TrackDriverInstall.
    /// </summary>
    public enum InstallDetails
    {
        duration,
        launch_from,
        network_category,
        message,
        result,
        action, // for reinstall successful
        cumulative_state // for cumulative tracking eg. pdsmq payload
    }
}
