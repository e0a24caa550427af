namespace IXVEVO.SmartTasks
{
    /// <summary>
    /// A saved Smart Task as the vault keeps it; SmartTask holds the task as written, or its JSON
    /// when read back.
    /// </summary>
    public class Shortcut
    {
        public string Version { get; set; }

        public string ApplicationId { get; set; }

        public string Id { get; set; }

        public string Title { get; set; }

        public object SmartTask { get; set; }
    }
}
