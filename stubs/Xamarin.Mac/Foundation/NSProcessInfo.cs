// Stand-in for macOS Foundation: facts about the running process; the operating system version is the one .NET
// reports for this machine, the arguments are the program's path and those the program was started with.
using System;
using System.Linq;

namespace Foundation
{
    public class NSProcessInfo : NSObject
    {
        private static readonly NSProcessInfo _processInfo = new NSProcessInfo();

        public NSProcessInfo()
        {
        }

        public static NSProcessInfo ProcessInfo => _processInfo;

        public string[] Arguments => new[] { Environment.ProcessPath }.Concat(AppKit.NSApplication.Arguments).ToArray();

        public NSOperatingSystemVersion OperatingSystemVersion
        {
            get
            {
                var version = Environment.OSVersion.Version;
                return new NSOperatingSystemVersion(version.Major, Math.Max(version.Minor, 0), Math.Max(version.Build, 0));
            }
        }
    }
}
