namespace IXVEVO.Jarvis.Storage
{
    /// <summary>
    /// The folder a file picker opens at.
    /// </summary>
    public enum FilePickerLocation
    {
        Default,
        Documents,
        Downloads
    }
}
