using IXVEVO.SmartTasks;

namespace IXVEVO.ExtensionsVm.SmartTasks
{
    /// <summary>
    /// How a Smart Task makes its file: with text recognition (its output type, language and smart
    /// name) or as a plain file of NonOcrOutputFileType.
    /// </summary>
    public class DocumentFileHandling
    {
        public bool IsEnabledOcr { get; set; }

        public OcrConfigSmartName? SmartName { get; set; }

        public OcrConfigOcrOutputFileType OcrOutputFileType { get; set; }

        public OcrConfigOcrLanguage OcrLanguage { get; set; }

        public SmartTaskFileType? NonOcrOutputFileType { get; set; }
    }
}
