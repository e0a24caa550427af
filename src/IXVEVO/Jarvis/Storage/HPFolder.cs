/*
 * Wraps a local directory as an IHPFolder that finds, creates, lists and deletes child items by
 * combining a child name with the folder's full path. Every method works synchronously and returns
 * a completed task, building HPFile or HPFolder objects on the combined path. The collision option
 * decides whether existing items are replaced or kept. Lookups of missing items throw instead of
 * returning null.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace IXVEVO.Jarvis.Storage
{
    public class HPFolder : IHPFolder
    {
        public HPFolder(string path)
        {
            Path = System.IO.Path.GetFullPath(path);
        }

        public string Name => System.IO.Path.GetFileName(Path);

        public string Path { get; }

        public string FullPath => Path;

        public Task<IHPFile> CreateFileAsync(string desiredName, JStorageCreationCollisionOption option = JStorageCreationCollisionOption.ReplaceExisting, CancellationToken cancellationToken = default(CancellationToken))
        {
            var path = System.IO.Path.Combine(Path, desiredName);
            // ReplaceExisting writes an empty file over whatever is there. Any other option writes
            // only when no file exists, so an existing file is kept with its content.
            if (option == JStorageCreationCollisionOption.ReplaceExisting || !File.Exists(path))
            {
                File.WriteAllBytes(path, new byte[0]);
            }
            return Task.FromResult<IHPFile>(new HPFile(path));
        }

        public Task<IHPFolder> CreateFolderAsync(string desiredName, JStorageCreationCollisionOption option, CancellationToken cancellationToken = default(CancellationToken))
        {
            var path = System.IO.Path.Combine(Path, desiredName);
            // With ReplaceExisting, an existing folder is deleted with all its contents first.
            // Otherwise CreateDirectory leaves an existing folder as it is.
            if (option == JStorageCreationCollisionOption.ReplaceExisting && Directory.Exists(path))
            {
                Directory.Delete(path, true);
            }
            Directory.CreateDirectory(path);
            return Task.FromResult<IHPFolder>(new HPFolder(path));
        }

        /// <exception cref="FileNotFoundException">The folder has no such file.</exception>
        public Task<IHPFile> GetFileAsync(string name, CancellationToken cancellationToken = default(CancellationToken))
        {
            // HPFile.FromPathAsync does the check and throws; no logger is passed, so nothing is
            // logged.
            return HPFile.FromPathAsync(System.IO.Path.Combine(Path, name));
        }

        /// <exception cref="DirectoryNotFoundException">The folder has no such folder.</exception>
        public Task<IHPFolder> GetFolderAsync(string name, CancellationToken cancellationToken = default(CancellationToken))
        {
            var path = System.IO.Path.Combine(Path, name);
            if (!Directory.Exists(path))
            {
                throw new DirectoryNotFoundException("No folder at " + path);
            }
            return Task.FromResult<IHPFolder>(new HPFolder(path));
        }

        public Task<IList<IHPFile>> GetFilesAsync(CancellationToken cancellationToken = default(CancellationToken))
        {
            // Only files are listed, not subfolders. They are sorted by full path, so repeated
            // calls give the same order.
            IList<IHPFile> files = Directory.GetFiles(Path).OrderBy(f => f).Select(f => (IHPFile)new HPFile(f)).ToList();
            return Task.FromResult(files);
        }

        public Task<JStorageExistenceCheckResult> CheckExistsAsync(string name, CancellationToken cancellationToken = default(CancellationToken))
        {
            var path = System.IO.Path.Combine(Path, name);
            // Files are checked first, so FolderExists is reported only when no file has that
            // name.
            var result = File.Exists(path) ? JStorageExistenceCheckResult.FileExists
                : Directory.Exists(path) ? JStorageExistenceCheckResult.FolderExists
                : JStorageExistenceCheckResult.NotFound;
            return Task.FromResult(result);
        }

        public Task DeleteAsync(CancellationToken cancellationToken = default(CancellationToken))
        {
            // The delete is recursive, so everything inside the folder goes too.
            Directory.Delete(Path, true);
            return Task.CompletedTask;
        }
    }
}
