using System;
using System.IO;
using System.Threading.Tasks;

namespace IXVEVO.Jarvis.Storage
{
    /// <summary>
    /// The program's files over System.IO. Its own storage folder is Gotham_Mac in the user's
    /// local application data.
    /// </summary>
    public class HPFileSystem : IHPFileSystem
    {
        public string GetLocalStorageFolderPath()
        {
            var path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "Gotham_Mac");
            Directory.CreateDirectory(path);
            return path;
        }

        public Task<IHPFolder> GetLocalStorageFolderAsync()
        {
            return Task.FromResult<IHPFolder>(new HPFolder(GetLocalStorageFolderPath()));
        }

        /// <exception cref="FileNotFoundException">No file has the path.</exception>
        public Task<IHPFile> GetFileFromPathAsync(string path)
        {
            return HPFile.FromPathAsync(path);
        }

        /// <exception cref="DirectoryNotFoundException">No folder has the path.</exception>
        public Task<IHPFolder> GetFolderFromPathAsync(string path)
        {
            if (!Directory.Exists(path))
            {
                throw new DirectoryNotFoundException("No folder at " + path);
            }
            return Task.FromResult<IHPFolder>(new HPFolder(path));
        }

        public SysUtils.IHPPicker CreateFilePicker(string title)
        {
            return new SysUtils.HPPicker();
        }
    }
}
