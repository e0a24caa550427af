// Stand-in for macOS Foundation: a notification with its name and sender.
namespace Foundation
{
    public class NSNotification : NSObject
    {
        public NSNotification(string name, NSObject obj = null)
        {
            Name = name;
            Object = obj;
        }

        public string Name { get; }

        public NSObject Object { get; }
    }
}
