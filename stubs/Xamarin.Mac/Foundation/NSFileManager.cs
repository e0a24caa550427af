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
    

        /// <summary>
        /// The folder's URL (created when create is set); null, with the error, for a folder the
        /// stand-in does not have.
        /// </summary>
        public NSUrl GetUrl(NSSearchPathDirectory directory, NSSearchPathDomain domain, NSUrl appropriateForUrl, bool create, out NSError error)
        {
            var urls = GetUrls(directory, domain);
            error = urls.Length == 0 ? new NSError(new NSString("NSCocoaErrorDomain"), 4) : null;
            return urls.Length == 0 ? null : urls[0];
        }

        /// <summary>
        /// Deletes the file or the folder with what it holds; false, with the error, when it could not.
        /// </summary>
        public bool Remove(string path, out NSError error)
        {
            error = null;
            try
            {
                if (Directory.Exists(path))
                {
                    Directory.Delete(path, true);
                    return true;
                }
                if (File.Exists(path))
                {
                    File.Delete(path);
                    return true;
                }
            }
            catch (Exception)
            {
            }
            error = new NSError(new NSString("NSCocoaErrorDomain"), 4);
            return false;
        }
}
}
