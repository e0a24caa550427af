// Stand-in for macOS Foundation: the archive a nib or storyboard object is decoded from; it holds
// nothing here, since the stand-in builds those objects in code.
namespace Foundation
{
    public class NSCoder : NSObject
    {
    }
}
