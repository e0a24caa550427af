namespace IXVEVO.ExtensionsVm.SmartTasks.Utils
{
    /// <summary>
    /// Strings for UI
    /// </summary>
    public enum DefaultDocumentTypes
    {
        /// <summary>
        /// Default save formats when no OCR is done.
        /// </summary>
        [Display("SaveAsPDF")] Pdf,
        [Display("SaveAsJpeg")] Jpeg
    }
}
