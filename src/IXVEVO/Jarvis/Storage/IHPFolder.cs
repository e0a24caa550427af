/*
 * Describes a storage folder: its name and paths, creating and finding child files and folders by
 * name, listing files, checking whether a name exists, and deleting itself. Every operation
 * returns a Task and accepts an optional cancellation token.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace IXVEVO.Jarvis.Storage
{
    public interface IHPFolder
    {
        string Name { get; }

        string Path { get; }

        string FullPath { get; }

        /// <summary>
        /// File creation defaults to ReplaceExisting, while folder creation has no default and
        /// needs the option passed.
        /// </summary>
        Task<IHPFile> CreateFileAsync(string desiredName, JStorageCreationCollisionOption option = JStorageCreationCollisionOption.ReplaceExisting, CancellationToken cancellationToken = default(CancellationToken));

        Task<IHPFolder> CreateFolderAsync(string desiredName, JStorageCreationCollisionOption option, CancellationToken cancellationToken = default(CancellationToken));

        Task<IHPFile> GetFileAsync(string name, CancellationToken cancellationToken = default(CancellationToken));

        Task<IHPFolder> GetFolderAsync(string name, CancellationToken cancellationToken = default(CancellationToken));

        Task<IList<IHPFile>> GetFilesAsync(CancellationToken cancellationToken = default(CancellationToken));

        Task<JStorageExistenceCheckResult> CheckExistsAsync(string name, CancellationToken cancellationToken = default(CancellationToken));

        Task DeleteAsync(CancellationToken cancellationToken = default(CancellationToken));
    }
}
