// Stand-in for macOS AppKit: a segue from one controller to another.
using Foundation;

namespace AppKit
{
    public class NSStoryboardSegue : NSObject
    {
        public NSStoryboardSegue(string identifier, NSObject sourceController, NSObject destinationController)
        {
            Identifier = identifier;
            SourceController = sourceController;
            DestinationController = destinationController;
        }

        public string Identifier { get; }

        public NSObject SourceController { get; }

        public NSObject DestinationController { get; }
    }
}
