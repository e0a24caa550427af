using System.Collections.ObjectModel;

namespace IXVEVO.SmartTasks
{
    /// <summary>
    /// The destinations of a Smart Task; a null part is not used.
    /// </summary>
    public class SmartTaskConfig
    {
        public ObservableCollection<PrintConfig> Prints { get; set; }

        public EmailConfig Email { get; set; }

        /// <summary>
        /// The fax numbers to send to.
        /// </summary>
        public ObservableCollection<string> Faxes { get; set; }

        public OcrConfig Ocr { get; set; }

        public ObservableCollection<RepositoryConfig> Repositories { get; set; }
    }
}
