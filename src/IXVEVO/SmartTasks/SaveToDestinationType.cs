namespace IXVEVO.SmartTasks
{
    /// <summary>
    /// The cloud repositories a Smart Task saves to, as their types are named in lower case.
    /// </summary>
    public enum SaveToDestinationType
    {
        Unknown,
        Dropbox,
        GoogleDrive,
        OneDrive,
        Box
    }
}
