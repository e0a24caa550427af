// Stand-in for macOS Foundation: the file manager, over the real file system. The user's Application
// Support folder is this computer's local data folder ($XDG_DATA_HOME or ~/.local/share).
using System;
using System.IO;

namespace Foundation
{
    public class NSFileManager : NSObject
    {
        public static NSFileManager DefaultManager { get; } = new NSFileManager();

        public NSUrl[] GetUrls(NSSearchPathDirectory directory, NSSearchPathDomain domains)
        {
            if (directory != NSSearchPathDirectory.ApplicationSupportDirectory || !domains.HasFlag(NSSearchPathDomain.User))
            {
                return new NSUrl[0];
            }
            return new[] { new NSUrl(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), true) };
        }

        /// <summary>
        /// Makes the folder; without createIntermediates its parent must exist. True when the folder
        /// is there afterwards.
        /// </summary>
        public bool CreateDirectory(string path, bool createIntermediates, NSDictionary attributes)
        {
            if (!createIntermediates && !Directory.Exists(Path.GetDirectoryName(Path.GetFullPath(path))))
            {
                return false;
            }
            Directory.CreateDirectory(path);
            return true;
        }
    }
}
