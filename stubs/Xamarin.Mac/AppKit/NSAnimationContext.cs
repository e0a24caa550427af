// Stand-in for macOS AppKit: a group of animations; there is no animation here, so changes take effect
// at once and the context keeps its settings.
using Foundation;

namespace AppKit
{
    public class NSAnimationContext : NSObject
    {
        public static NSAnimationContext CurrentContext { get; } = new NSAnimationContext();

        public double Duration { get; set; }

        public static void BeginGrouping()
        {
        }

        public static void EndGrouping()
        {
        }
    }
}
