namespace IXVEVO.SmartTasks
{
    /// <summary>
    /// Named as DefaultDocumentTypes, which converts onto these by name; PDF is the default.
    /// </summary>
    public enum SmartTaskFileType
    {
        PDF,
        Jpeg
    }
}
