namespace IXVEVO.AppTracking.Abstractions
{
    /// <summary>
    /// Events reported by name, as the schema of their report.
    /// </summary>
    public enum EventTracking
    {
        SmartTasks_ManagerTrackData
    }
}
