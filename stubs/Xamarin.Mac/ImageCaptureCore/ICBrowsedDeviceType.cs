// Stand-in for macOS ImageCaptureCore: the kinds (camera, scanner) and places (local, shared, Bonjour,
// Bluetooth) of devices a device browser looks for.
using System;

namespace ImageCaptureCore
{
    [Flags]
    public enum ICBrowsedDeviceType : uint
    {
        Scanner = 2,
        Local = 0x100,
        Shared = 0x200,
        Bonjour = 0x400,
        Bluetooth = 0x800
    }
}
