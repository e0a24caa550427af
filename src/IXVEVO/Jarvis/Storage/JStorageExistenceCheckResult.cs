/*
 * Which kind of item, if any, a name refers to inside a folder.
 */
namespace IXVEVO.Jarvis.Storage
{
    public enum JStorageExistenceCheckResult
    {
        NotFound,
        FileExists,
        FolderExists
    }
}
