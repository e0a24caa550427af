// Stand-in for macOS AppKit: a storyboard. There are no storyboard files here: the program names, for
// each segue identifier, how its destination controller is made, as the storyboard file would.
using System;
using System.Collections.Generic;
using Foundation;

namespace AppKit
{
    public class NSStoryboard : NSObject
    {
        private static readonly Dictionary<string, Func<NSViewController>> _segues = new Dictionary<string, Func<NSViewController>>();

        public static void RegisterSegue(string identifier, Func<NSViewController> destination)
        {
            _segues[identifier] = destination;
        }

        internal static NSStoryboardSegue CreateSegue(string identifier, NSViewController source)
        {
            if (!_segues.TryGetValue(identifier, out var destination))
            {
                throw new InvalidOperationException($"The storyboard has no segue '{identifier}'");
            }
            return new NSStoryboardSegue(identifier, source, destination());
        }
    }
}
