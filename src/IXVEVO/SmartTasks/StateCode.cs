namespace IXVEVO.SmartTasks
{
    /// <summary>
    /// The states of a Smart Task job, as its State names them.
    /// </summary>
    public enum StateCode
    {
        Created,
        Completed,
        Canceled
    }
}
