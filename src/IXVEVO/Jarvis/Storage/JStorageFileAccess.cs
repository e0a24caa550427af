/*
 * How a file is opened: read only, or read and write.
 */
namespace IXVEVO.Jarvis.Storage
{
    public enum JStorageFileAccess
    {
        Read,
        ReadWrite
    }
}
