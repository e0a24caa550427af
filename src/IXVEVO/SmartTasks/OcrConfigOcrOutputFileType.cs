namespace IXVEVO.SmartTasks
{
    /// <summary>
    /// Named as OcrDocumentTypes, which converts onto these by name; PDF is the default.
    /// </summary>
    public enum OcrConfigOcrOutputFileType
    {
        PDF,
        Docx,
        Txt
    }
}
