using System;
using System.Runtime.CompilerServices;

namespace IXVEVO.Jarvis.Logger
{
    /// <summary>
    /// Writes the program's log. The caller's name is filled in by the compiler. An entry written
    /// with force set is kept whatever level the log is set to.
    /// </summary>
    public interface ILogHelper
    {
        void LogInfo(string message, [CallerMemberName] string method = "");

        void LogInfo(LogLevel level, string message, bool force = false, [CallerMemberName] string method = "");

        void LogEnter(string messagePrefix = null, bool force = false, [CallerMemberName] string method = "");

        void LogExit(string messagePrefix = null, bool force = false, [CallerMemberName] string method = "");

        void LogError(string message, [CallerMemberName] string method = "");

        void LogError(string message, bool force, [CallerMemberName] string method = "");

        void LogException(string message, Exception exception, bool force = false, [CallerMemberName] string method = "");

        /// <summary>
        /// As above, naming the module the method is in.
        /// </summary>
        void LogException(string message, Exception exception, bool force, string module, string method);

        /// <summary>
        /// Logs the time elapsed since startTicks (DateTime.Now.Ticks when the work began).
        /// </summary>
        void LogTiming(string message, long startTicks, [CallerMemberName] string method = "");
    }
}
