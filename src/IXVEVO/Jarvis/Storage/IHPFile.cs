using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace IXVEVO.Jarvis.Storage
{
    public interface IHPFile
    {
        string Name { get; }

        /// <summary>
        /// The file's full path.
        /// </summary>
        string Path { get; }

        string FullPath { get; }

        Task<Stream> OpenAsync(JStorageFileAccess fileAccess = JStorageFileAccess.ReadWrite, CancellationToken cancellationToken = default(CancellationToken));

        /// <summary>
        /// Copies this file's content over the destination file.
        /// </summary>
        Task CopyAsync(IHPFile destination, CancellationToken cancellationToken = default(CancellationToken));

        Task DeleteAsync(CancellationToken cancellationToken = default(CancellationToken));

        /// <summary>
        /// Done with the file: what was written through its streams is in it once they are closed.
        /// </summary>
        Task CloseAsync();
    }
}
