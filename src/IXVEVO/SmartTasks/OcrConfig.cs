namespace IXVEVO.SmartTasks
{
    /// <summary>
    /// Text recognition of the pages before they are sent.
    /// </summary>
    public class OcrConfig
    {
        public OcrConfigSmartName? SmartName { get; set; }

        public OcrConfigOcrOutputFileType OcrOutputFileType { get; set; }

        public OcrConfigOcrLanguage OcrLanguage { get; set; }
    }
}
