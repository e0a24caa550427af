// Stand-in for macOS Foundation: facts about the running process; the operating system version is the one .NET
// reports for this machine.
using System;

namespace Foundation
{
    public class NSProcessInfo : NSObject
    {
        private static readonly NSProcessInfo _processInfo = new NSProcessInfo();

        private NSProcessInfo()
        {
        }

        public static NSProcessInfo ProcessInfo => _processInfo;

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
