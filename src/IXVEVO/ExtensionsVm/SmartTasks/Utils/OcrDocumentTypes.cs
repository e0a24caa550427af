namespace IXVEVO.ExtensionsVm.SmartTasks.Utils
{
    /// <summary>
    /// Strings for UI
    /// </summary>
    public enum OcrDocumentTypes
    {
        /// <summary>
        /// File formats offered when OCR is done, which are separate from DefaultDocumentTypes.
        /// </summary>
        [Display("SaveAsPDFOcr")] Pdf,
        [Display("SaveAsDocx")] Docx,
        [Display("SaveAsTxt")] Txt
    }

}
