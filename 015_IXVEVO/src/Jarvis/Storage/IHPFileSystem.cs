using System.Threading.Tasks;

namespace IXVEVO.Jarvis.Storage
{
    /// <summary>
    /// The program's files: its own storage folder, and files and folders by path.
    /// </summary>
    public interface IHPFileSystem
    {
        Task<IHPFolder> GetLocalStorageFolderAsync();

        string GetLocalStorageFolderPath();

        Task<IHPFile> GetFileFromPathAsync(string path);

        Task<IHPFolder> GetFolderFromPathAsync(string path);
    }
}
