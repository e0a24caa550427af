// Stand-in for the vendor's crash-reporting cloud (IXVEVO.CrashTracker): instead of sending a crash to
// the cloud, it writes the report (time, exception type, message, stack) to a file in the program's data
// folder, Crashes/.
using System;
using System.IO;
using System.Threading.Tasks;
using IXVEVO.Jarvis.Storage;

namespace IXVEVO.CrashTracker
{
    public class SmartCrashTracker
    {
        public static SmartCrashTracker Instance { get; } = new SmartCrashTracker();

        public string CrashFolder => Path.Combine(new HPFileSystem().GetLocalStorageFolderPath(), "Crashes");

        /// <summary>Writes the report and returns its path.</summary>
        public async Task<string> SendCrashAsync(Exception exception)
        {
            var now = DateTime.Now;
            Directory.CreateDirectory(CrashFolder);
            var path = Path.Combine(CrashFolder, $"crash-{now:yyyyMMdd-HHmmss-fff}-{Guid.NewGuid():N}.txt");
            var report = $"Time: {now:O}{Environment.NewLine}Type: {exception.GetType().FullName}{Environment.NewLine}" +
                $"Message: {exception.Message}{Environment.NewLine}Stack:{Environment.NewLine}{exception.StackTrace}{Environment.NewLine}";
            await File.WriteAllTextAsync(path, report);
            return path;
        }
    }
}
