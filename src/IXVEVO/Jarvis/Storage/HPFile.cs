/*
 * Wraps one local path as an IHPFile whose open, copy and delete work synchronously and return
 * completed tasks. The path is made absolute at construction, and Name, Path and FullPath all come
 * from it. FromPathAsync is the checked entry point and throws when no file exists; the
 * constructor accepts any path.
 */
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using IXVEVO.Jarvis.Logger;

namespace IXVEVO.Jarvis.Storage
{
    public class HPFile : IHPFile
    {
        public HPFile(string path)
        {
            Path = System.IO.Path.GetFullPath(path);
        }

        public string Name => System.IO.Path.GetFileName(Path);

        public string Path { get; }

        public string FullPath => Path;

        /// <exception cref="FileNotFoundException">No file has the path.</exception>
        public static Task<IHPFile> FromPathAsync(string path, ILogHelper logger = null)
        {
            if (!File.Exists(path))
            {
                logger?.LogError("No file at " + path);
                throw new FileNotFoundException("No file at " + path, path);
            }
            return Task.FromResult<IHPFile>(new HPFile(path));
        }

        public Task<Stream> OpenAsync(JStorageFileAccess fileAccess = JStorageFileAccess.ReadWrite, CancellationToken cancellationToken = default(CancellationToken))
        {
            // Read access needs the file to exist and lets others read it too. Any other access
            // opens read-write and creates a missing file without truncating an existing one.
            Stream stream = fileAccess == JStorageFileAccess.Read
                ? new FileStream(Path, FileMode.Open, FileAccess.Read, FileShare.Read)
                : new FileStream(Path, FileMode.OpenOrCreate, FileAccess.ReadWrite);
            return Task.FromResult(stream);
        }

        public Task CopyAsync(IHPFile destination, CancellationToken cancellationToken = default(CancellationToken))
        {
            // Overwrite is true, so an existing destination file is replaced.
            File.Copy(Path, destination.Path, true);
            return Task.CompletedTask;
        }

        public Task DeleteAsync(CancellationToken cancellationToken = default(CancellationToken))
        {
            File.Delete(Path);
            return Task.CompletedTask;
        }

        /// <summary>
        /// The file holds nothing open of its own: its streams close themselves.
        /// </summary>
        public Task CloseAsync()
        {
            return Task.CompletedTask;
        }
    }
}
