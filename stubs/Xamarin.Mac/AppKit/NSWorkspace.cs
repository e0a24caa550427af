// Stand-in for macOS AppKit: the workspace, which opens URLs and files in other applications. There are none
// here: an opened URL, or a file that exists, is recorded in OpenedUrls and written to standard error as
// "open <url>"; a file that does not exist is not opened.
using System;
using System.Collections.Generic;
using System.IO;
using Foundation;

namespace AppKit
{
    public class NSWorkspace : NSObject
    {
        private static readonly NSWorkspace _sharedWorkspace = new NSWorkspace();

        private readonly object _lock = new object();
        private readonly List<string> _openedUrls = new List<string>();

        private NSWorkspace()
        {
        }

        public static NSWorkspace SharedWorkspace => _sharedWorkspace;

        /// <summary>
        /// The addresses opened so far, oldest first.
        /// </summary>
        public IReadOnlyList<string> OpenedUrls
        {
            get
            {
                lock (_lock)
                {
                    return _openedUrls.ToArray();
                }
            }
        }

        public bool OpenUrl(NSUrl url)
        {
            Open(url.AbsoluteString);
            return true;
        }

        public bool OpenFile(string fullPath)
        {
            if (!File.Exists(fullPath) && !Directory.Exists(fullPath))
            {
                return false;
            }
            Open(fullPath);
            return true;
        }

        private void Open(string address)
        {
            lock (_lock)
            {
                _openedUrls.Add(address);
            }
            Console.Error.WriteLine("open " + address);
        }
    }
}
