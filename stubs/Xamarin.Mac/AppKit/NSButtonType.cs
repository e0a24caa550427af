// Stand-in for macOS AppKit.
namespace AppKit
{
    public enum NSButtonType
    {
        MomentaryLightButton = 0,
        Switch = 3,
        Radio = 4,
        MomentaryPushIn = 7
    }
}
