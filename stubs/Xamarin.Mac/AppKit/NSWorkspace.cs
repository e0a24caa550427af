// Stand-in for macOS AppKit: the workspace, which opens URLs in other applications. There are none here: an
// opened URL is recorded in OpenedUrls and written to standard error as "open <url>".
using System;
using System.Collections.Generic;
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
            lock (_lock)
            {
                _openedUrls.Add(url.AbsoluteString);
            }
            Console.Error.WriteLine("open " + url.AbsoluteString);
            return true;
        }
    }
}
