// Stand-in for macOS Foundation: an unordered set of objects, as key-value observing passes it.
namespace Foundation
{
    public class NSSet : NSObject
    {
    }
}
