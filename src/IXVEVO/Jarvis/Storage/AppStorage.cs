/*
 * Persists values by serializing them with XmlSerializer as a List<T> into a file named fileName,
 * inside the folder the injected file system reports as local storage. All reads and writes share
 * one static lock, so saves and restores from any instance never interleave. The returned tasks
 * are already complete, because the work is synchronous.
 */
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
        /// <summary>
        /// This is static, so every AppStorage instance shares it. It is held for the whole open,
        /// serialize and close span.
        /// </summary>
        private static readonly object FileLock = new object();
        private readonly IHPFileSystem _fileSystem;

        public AppStorage(IHPFileSystem fileSystem)
        {
            _fileSystem = fileSystem;
        }

        /// <summary>
        /// Saved as a list of one, so that Restore gives it back.
        /// </summary>
        public Task<bool> SaveObject<T>(string fileName, T value)
        {
            return SaveList(fileName, new List<T> { value });
        }

        public Task<bool> SaveList<T>(string fileName, List<T> list)
        {
            lock (FileLock)
            {
                // File.Create truncates an existing file, so a save replaces the earlier content.
                // Failures surface as exceptions, never as a false result.
                using (var stream = File.Create(PathOf(fileName)))
                {
                    new XmlSerializer(typeof(List<T>)).Serialize(stream, list);
                }
            }
            return Task.FromResult(true);
        }

        public Task<List<T>> Restore<T>(string fileName)
        {
            lock (FileLock)
            {
                var path = PathOf(fileName);
                // A missing file reads as an empty list, so a first run restores nothing.
                if (!File.Exists(path))
                {
                    return Task.FromResult(new List<T>());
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
