namespace IXVEVO.SmartTasks
{
    /// <summary>
    /// A cloud repository to save to, and the folder in it.
    /// </summary>
    public class RepositoryConfig
    {
        public string Type { get; set; }

        public string RelativeFolderName { get; set; }
    }
}
