using System.Threading.Tasks;

namespace IXVEVO.Jarvis.Storage
{
    /// <summary>
    /// The program's files: its own storage folder, files and folders by path, and a picker for the
    /// user to choose files.
    /// </summary>
    public interface IHPFileSystem
    {
        Task<IHPFolder> GetLocalStorageFolderAsync();

        string GetLocalStorageFolderPath();

        Task<IHPFile> GetFileFromPathAsync(string path);

        Task<IHPFolder> GetFolderFromPathAsync(string path);

        SysUtils.IHPPicker CreateFilePicker(string title);
    }
}
