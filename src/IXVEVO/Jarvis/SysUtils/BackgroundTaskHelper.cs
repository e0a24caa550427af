/*
 * Awaits the given async delegate on the caller's flow and returns true once it completes; any
 * exception it throws propagates to the caller.
 */
using System;
using System.Threading.Tasks;

namespace IXVEVO.Jarvis.SysUtils
{
    public class BackgroundTaskHelper : IBackgroundTaskHelper
    {
        public async Task<bool> Run(Func<Task> taskFunc, string description = "")
        {
            await taskFunc();
            return true;
        }
    }
}
