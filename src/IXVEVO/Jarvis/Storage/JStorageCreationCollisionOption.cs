namespace IXVEVO.Jarvis.Storage
{
    /// <summary>
    /// What creating a file or folder does when the name is taken.
    /// </summary>
    public enum JStorageCreationCollisionOption
    {
        OpenIfExists,
        ReplaceExisting
    }
}
