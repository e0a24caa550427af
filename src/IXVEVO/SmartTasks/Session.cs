namespace IXVEVO.SmartTasks
{
    /// <summary>
    /// The user's Smart Tasks synced to a printer, so they can be started from its control panel; a
    /// session without an Id is not kept yet.
    /// </summary>
    public class Session
    {
        public string Id { get; set; }

        public string DeviceId { get; set; }

        public string ModelName { get; set; }
    }
}
