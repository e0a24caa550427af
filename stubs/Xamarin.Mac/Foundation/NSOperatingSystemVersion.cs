// Stand-in for macOS Foundation: an operating system version, written "major.minor.patch".
using System;

namespace Foundation
{
    public struct NSOperatingSystemVersion
    {
        public nint Major;

        public nint Minor;

        public nint PatchVersion;

        public NSOperatingSystemVersion(nint major, nint minor, nint patchVersion)
        {
            Major = major;
            Minor = minor;
            PatchVersion = patchVersion;
        }

        public override string ToString()
        {
            return $"{Major}.{Minor}.{PatchVersion}";
        }
    }
}
