using System;
using System.Threading.Tasks;

namespace IXVEVO.Jarvis.SysUtils
{
    /// <summary>
    /// Runs work that should go on while the program is in the background.
    /// </summary>
    public interface IBackgroundTaskHelper
    {
        Task<bool> Run(Func<Task> taskFunc, string description = "");
    }
}
