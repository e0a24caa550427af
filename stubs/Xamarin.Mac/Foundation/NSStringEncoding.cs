// Stand-in for macOS Foundation: the text encodings NSString converts with.
namespace Foundation
{
    public enum NSStringEncoding : ulong
    {
        UTF8 = 4
    }
}
