using System;
using System.IO;
using System.Runtime.CompilerServices;
using System.Xml;
using System.Xml.Linq;
using IXVEVO.Jarvis.DevSettings;
using IXVEVO.Jarvis.Storage;

namespace IXVEVO.Jarvis.Logger
{
    /// <summary>
    /// Writes log entries, with their time, level and caller, to the file that LoggingData.xml in the
    /// program's folder names, keeping those at or above the level set there.
    /// </summary>
    public class LogHelper : ILogHelper
    {
        public const string SettingsFileName = "LoggingData.xml";

        // One name for each severity, in LogLevel's order.
        private static readonly string[] LevelNames = { "All", "Trace", "Verbose", "Debug", "Info", "Warning", "Error", "Always" };

        private readonly object _lock = new object();

        /// <exception cref="FileLoadException">LoggingData.xml is missing or malformed.</exception>
        public LogHelper(IDeveloperSettings developerSettings)
        {
            var settingsPath = Path.Combine(AppContext.BaseDirectory, SettingsFileName);
            try
            {
                var root = XDocument.Load(settingsPath).Root;
                var logFile = root.Element("LogFile").Value.Trim();
                Level = (LogLevel)Enum.Parse(typeof(LogLevel), root.Element("Level").Value.Trim());
                LogFilePath = Path.Combine(new HPFileSystem().GetLocalStorageFolderPath(), logFile);
                Directory.CreateDirectory(Path.GetDirectoryName(LogFilePath));
            }
            catch (Exception ex) when (ex is IOException || ex is XmlException || ex is NullReferenceException || ex is ArgumentException || ex is UnauthorizedAccessException)
            {
                throw new FileLoadException($"{SettingsFileName} is missing or malformed: {ex.Message}", settingsPath, ex);
            }
            Default = this;
        }

        /// <summary>
        /// The program's log, for code that is handed none: the last LogHelper made (the start makes
        /// one), or null before it.
        /// </summary>
        public static ILogHelper Default { get; private set; }

        public string LogFilePath { get; }

        public LogLevel Level { get; }

        public void LogInfo(string message, [CallerMemberName] string method = "")
        {
            Write(LogLevel.Info, message, false, method);
        }

        public void LogInfo(LogLevel level, string message, bool force = false, [CallerMemberName] string method = "")
        {
            Write(level, message, force, method);
        }

        public void LogEnter(string messagePrefix = null, bool force = false, [CallerMemberName] string method = "")
        {
            Write(LogLevel.Debug, "Enter " + messagePrefix, force, method);
        }

        public void LogExit(string messagePrefix = null, bool force = false, [CallerMemberName] string method = "")
        {
            Write(LogLevel.Debug, "Exit " + messagePrefix, force, method);
        }

        public void LogError(string message, [CallerMemberName] string method = "")
        {
            Write(LogLevel.Error, message, false, method);
        }

        public void LogError(string message, bool force, [CallerMemberName] string method = "")
        {
            Write(LogLevel.Error, message, force, method);
        }

        public void LogException(string message, Exception exception, bool force = false, [CallerMemberName] string method = "")
        {
            Write(LogLevel.Error, $"{message} {exception}", force, method);
        }

        public void LogException(string message, Exception exception, bool force, string module, string method)
        {
            Write(LogLevel.Error, $"{message} {exception}", force, module + "." + method);
        }

        public void LogTiming(string message, long startTicks, [CallerMemberName] string method = "")
        {
            var elapsed = TimeSpan.FromTicks(DateTime.Now.Ticks - startTicks);
            Write(LogLevel.Info, $"{message} {elapsed.TotalMilliseconds:0} ms", false, method);
        }

        private void Write(LogLevel level, string message, bool force, string method)
        {
            if (level < Level && !force)
            {
                return;
            }
            var entry = $"{DateTime.Now:yyyy-MM-dd HH:mm:ss.fff} [{LevelNames[(int)level]}] {method}: {message}{Environment.NewLine}";
            lock (_lock)
            {
                File.AppendAllText(LogFilePath, entry);
            }
        }
    }
}
