namespace IXVEVO.SmartTasks
{
    /// <summary>
    /// A Smart Task as the cloud keeps it: what to call the file and folder, and where it goes.
    /// </summary>
    public class SmartTask
    {
        public string Version { get; set; }

        public string JobName { get; set; }

        public string JobDescriptionId { get; set; }

        public string FileName { get; set; }

        public string ClientFolderName { get; set; }

        public string RelativeFolderName { get; set; }

        public SmartTaskFileType? FileType { get; set; }

        public SmartTaskConfig SmartTaskConfig { get; set; }
    }
}
