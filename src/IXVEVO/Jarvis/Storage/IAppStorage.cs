using System.Collections.Generic;
using System.Threading.Tasks;

namespace IXVEVO.Jarvis.Storage
{
    /// <summary>
    /// Objects and lists kept as XML files in the program's storage folder.
    /// </summary>
    public interface IAppStorage
    {
        Task<bool> SaveObject<T>(string fileName, T value);

        Task<bool> SaveList<T>(string fileName, List<T> list);

        /// <summary>
        /// The list saved under the name, or an empty one where there is none.
        /// </summary>
        Task<List<T>> Restore<T>(string fileName);
    }
}
