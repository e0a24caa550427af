using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using System.Xml.Serialization;

namespace IXVEVO.Jarvis.Storage
{
    /// <summary>
    /// Objects and lists serialized with XmlSerializer into files of the program's storage folder.
    /// </summary>
    public class AppStorage : IAppStorage
    {
        private static readonly object FileLock = new object();
        private readonly IHPFileSystem _fileSystem;

        public AppStorage(IHPFileSystem fileSystem)
        {
            _fileSystem = fileSystem;
        }

        public Task<bool> SaveObject<T>(string fileName, T value)
        {
            lock (FileLock)
            {
                using (var stream = File.Create(PathOf(fileName)))
                {
                    new XmlSerializer(value.GetType()).Serialize(stream, value);
                }
            }
            return Task.FromResult(true);
        }

        public Task<bool> SaveList<T>(string fileName, List<T> list)
        {
            return SaveObject(fileName, list);
        }

        public Task<List<T>> Restore<T>(string fileName)
        {
            lock (FileLock)
            {
                var path = PathOf(fileName);
                if (!File.Exists(path))
                {
                    return Task.FromResult<List<T>>(null);
                }
                using (var stream = File.OpenRead(path))
                {
                    return Task.FromResult((List<T>)new XmlSerializer(typeof(List<T>)).Deserialize(stream));
                }
            }
        }

        private string PathOf(string fileName)
        {
            return Path.Combine(_fileSystem.GetLocalStorageFolderPath(), fileName);
        }
    }
}
