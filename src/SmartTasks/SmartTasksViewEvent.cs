namespace SmartTasks
{
    /// <summary>
    /// What one side of the Smart Tasks page tells the page.
    /// </summary>
    public enum SmartTasksViewEvent
    {
        Busy
    }
}
